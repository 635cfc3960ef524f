using UnityEngine;
using Ui;

public class UIHudFps : MonoBehaviour
{
    [SerializeField]
    //How often should the number update
    private float updateInterval = 0.5f;

    //Accumulated FPS for duration
    private float accum = 0.0f;

    //Frames drawn over the duration
    private int frames = 0;

    private float timeleft;

    /// <summary>
    /// The fps label.
    /// </summary>
    private UILabel fpsLabel;

    // Use this for initialization
    void Start()
    {
        fpsLabel = GetComponent<UILabel>();

        if (fpsLabel != null)
        {
            timeleft = updateInterval;
        }
        else
        {
            Debug.Log("[UIHudFps] UtilityFramesPerSecond needs a GUIText component!");
            // Disabling stops Update, so Update never runs with a null label.
            enabled = false;
            timeleft = 0;
        }
    }

    // Update is called once per frame
    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds this frame's rate scaled by time scale, so a paused game (time scale 0) reads 0
        // FPS. At time scale 1, a 0.02 s frame adds 50.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // This is the mean of the per-frame rates, not frames divided by elapsed time. frames
            // is at least 1 here.
            float fps = accum / frames;
            string sFPS = string.Format("{0:F2} FPS", fps);
            fpsLabel.text = sFPS;

            // Color of label
            if (fps < 10)
            {
                fpsLabel.color = Color.red;
            }
            else if (fps < 30)
            {
                fpsLabel.color = Color.yellow;
            }
            else
            {
                fpsLabel.color = Color.green;
            }
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
