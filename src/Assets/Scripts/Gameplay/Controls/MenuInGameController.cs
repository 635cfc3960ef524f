/*
 * Pause menu handlers. show pauses the game through TimeScaleManager, fades the menu in and hides
 * the virtual joysticks if they are on. resumeButton unpauses and fades the menu out. The restart
 * and main menu buttons force an unpause before loading a scene by name, so the next scene does
 * not start paused.
 */
using UnityEngine;

public class MenuInGameController : MonoBehaviour
{
	[SerializeField] private TweenAlpha tweenAlpha;

    private void Start()
    {
        // Replaces the serialized reference with the TweenAlpha on this same GameObject.
        tweenAlpha = GetComponent<TweenAlpha>();
    }

    public void show()
    {
        TimeScaleManager.Instance.Pause(true);
        tweenAlpha.PlayForward();

        if (InputManager.Instance.VirtualJoysticksOn)
           InputManager.Instance.TurnVirtualJoysticksOn(false);
    }

    public void resumeButton()
    {
        TimeScaleManager.Instance.Pause(false);
        tweenAlpha.PlayReverse();

        if (InputManager.Instance.VirtualJoysticksOn)
            InputManager.Instance.TurnVirtualJoysticksOn(true);
    }

    public void restartButton()
    {
        TimeScaleManager.Instance.ForceUnpause();
        UnityEngine.SceneManagement.SceneManager.LoadScene("LoadingScreen");
    }

    public void mainMenuButton()
    {
        TimeScaleManager.Instance.ForceUnpause();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
    }
}
