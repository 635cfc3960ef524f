/*
 * Immediate-mode GUI harness for TimeComponent and TimeController. Start creates the first time
 * and keeps its text form. OnGUI shows both times, plus buttons that create a second time and log
 * the span between the two, or rebuild either time from its string field. Each rebuild writes the
 * result's ToString back into the string field, so the text and the object stay paired.
 */
using System;
using UnityEngine;

public class TimeTeste : MonoBehaviour
{
    public TimeComponent time1;
    public TimeComponent time2;
    public string timeComponent1;
    public string timeComponent2;

    public string outputLog;
    // Use this for initialization
    void Start()
    {
        time1 = new TimeComponent(false);
        timeComponent1 = time1.ToString();

    }

    void OnGUI()
    {
        if (time1 != null)
        GUILayout.Label("Main Time is " + time1.ToString());
        if (time2 != null)
            GUILayout.Label("Second Time is " + time2.ToString());
        if (!String.IsNullOrEmpty(outputLog))
        GUILayout.Label("Output Log: " + outputLog);

        if (GUILayout.Button("Generete new DateTime and compare with first"))
        {
            // time2 is only created on the first press; later presses recompute the span against
            // that same time2.
            if (time2 == null)
            {
                time2 = new TimeComponent(false);
                timeComponent2 = time2.ToString();
            }

            outputLog = TimeController.getInstance().timeSpan(time1, time2).ToString();
        }

        if (GUILayout.Button("Reload Time 1 by string"))
        {
            // An empty string throws before any parsing, which leaves time1 unchanged.
            if (String.IsNullOrEmpty(timeComponent1))
                throw new ArgumentNullException("The string of time 1 is null and i can generate the time based on null argument");

            // Before time1 exists it is built by the string constructor; afterwards TimeController
            // parses the string.
            if (time1 == null)
            {
                time1 = new TimeComponent(timeComponent1);
                timeComponent1 = time1.ToString();
            }
            else
            {
                time1 = TimeController.getInstance().stringToTimeComponent(timeComponent1);
                timeComponent1 = time1.ToString();
            }
        }
        if (GUILayout.Button("Reload Time 2 by string"))
        {

            if (String.IsNullOrEmpty(timeComponent2))
                throw new ArgumentNullException("The string of time 2 is null and i can generate the time based on null argument");

            if (time2 == null)
            {

                time2 = new TimeComponent(timeComponent2);
                timeComponent2 = time2.ToString();
            }
            else
            {
                time2 = TimeController.getInstance().stringToTimeComponent(timeComponent2);
                timeComponent2 = time2.ToString();
            }
        }
    }
}
