/*
 * Shows a frames-per-second readout on the attached GUIText or UILabel, averaging per-frame rates
 * over each interval and colouring the text by speed.
 */
using UnityEngine;

public class HUDFPS_Bushido : MonoBehaviour 
{
    public float updateInterval = 1.0F;
    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval
    private UILabel uiLabel;
    private GUIText ownGUIText;

    void Start() {
        uiLabel = (UILabel)this.GetComponent (typeof (UILabel));
        ownGUIText = (GUIText)this.GetComponent (typeof (GUIText));

        // Disabling here keeps Update from ever running with neither target, so the else branches
        // can use uiLabel without a null check.
        if ( !ownGUIText && !uiLabel )
        {
            this.enabled = false;
            Debug.LogWarning ( "[HUDFPS_Bushido] No UILabel or GUIText component found.", this );
        }
        else
        {
            timeleft = updateInterval;
        }
    }

    void Update() 
    {
        timeleft -= Time.deltaTime;
        // Adds the rate of this frame, scaled by timeScale; at timeScale 1 a 0.02 s frame adds 50.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 ) {
            // Mean of the per-frame rates; 50 frames that each added 50 give 2500 / 50 = 50.
            float fpsValue = (float)accum / frames;

            // Display two fractional digits (f2 format)
            string format = System.String.Format("{0:F2} FPS",fpsValue);

            // When both components exist, only the GUIText is updated.
            if ( ownGUIText != null )
                ownGUIText.text = format;
            else
                uiLabel.text = format;

            // Below 10 is red, 10 up to 30 is yellow, and 30 or more is green.
            if(fpsValue < 10)
            {
                if ( ownGUIText != null )
                    ownGUIText.material.color = Color.red;
                else
                    uiLabel.color = Color.red;
            }
            else if(fpsValue < 30) 
            {
                if ( ownGUIText != null )
                    ownGUIText.material.color = Color.yellow;
                else
                    uiLabel.color = Color.yellow;
            }
            else
            {
                if ( ownGUIText != null )
                    ownGUIText.material.color = Color.green;
                else
                    uiLabel.color = Color.green;
            }
            
            // Any time overshoot past zero is dropped, so each interval restarts at the full
            // length.
            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }
}
