/*
 * Slides the top and bottom cinematic bars in by playing their position tweens forward, and out by
 * playing them in reverse.
 */
using UnityEngine;

public class UICinematicBarComponent : MonoBehaviour
{
    [SerializeField]
    private TweenPosition topCinematicBar = null;

    [SerializeField]
    private TweenPosition bottonCinematicBar = null;

    private UIPanel panel;

    public void ShowCinematicBars()
    {
        topCinematicBar.PlayForward();
        bottonCinematicBar.PlayForward();
    }

    public void CloseCinematicBars()
    {
        topCinematicBar.PlayReverse();
        bottonCinematicBar.PlayReverse();
    }
}
