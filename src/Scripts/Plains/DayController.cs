/*
 * Runs an in-game clock and calendar and uses the hour to set a light's angle and the scene's
 * ambient colour. Update turns scaled real time into whole minutes and carries them into hours,
 * days, months and years. Ambient colour blends over 120 counted minutes in the dawn, afternoon
 * and dusk windows, while the light sweeps 180 degrees across each four-hour morning and evening
 * window. setHour jumps straight to a given time and sets the angle and colour for it without
 * blending.
 */
using UnityEngine;

public class DayController : MonoBehaviour {

    public Color dayColor;
    public Color afternoonColor;
    public Color nightColor;

    public float dayFactor;
    public int hour;
    public int minutes;
    private int day = 1;
    private int month = 1;
    private int year;
    public Transform directionalLight;

    float timer;
    float amount;

    /// <summary>
    /// Days per month, indexed by month - 1; BissextCheck changes only February.
    /// </summary>
    private int[] finalMonths = new int[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

    private bool swapColor = true;
    private Color currentColor;

    /*
     *  Thirty days hath September,
        April, June, and November;
        All the rest have thirty-one,
        Save February alone,
        To which we twenty-eight assign
        Till leap year makes it twenty-nine.
    */
    private int dayBegin = 5;
    /// <summary>
    /// Hour bounds for getCurrentDayColor: night runs from nightBegin until dayBegin, and day runs
    /// until afternoonBegin.
    /// </summary>
    private int afternoonBegin = 18;
    private int nightBegin = 20;
    /// <summary>
    /// Minutes into the current rotation window; setLightRotation sets it.
    /// </summary>
    private int rotationAmount;

    private Light myLight;

    void Start () {
        myLight = GetComponent<Light>();
        // The light must be cached first, because setHour rotates it.
        setHour(hour, minutes);
	}
	
	void Update () {
        // Example: dayFactor 10 at 0.02 s per frame adds 0.2, so after six frames timer is 1.2,
        // one minute is added, and the reset below drops the 0.2.
        timer += dayFactor * Time.deltaTime;

        if (timer > 1) {
            minutes += (int)timer;
            amount += (int)timer;
            rotationAmount += (int) timer;
            // Minutes roll over by 60 once per step, which is enough while each step adds fewer
            // than 60 minutes.
            if (minutes >= 60) {
                minutes -= 60;
                hour += 1;
                if(hour >= 24) {
                    hour -= 24;
                    day += 1;
                    if (day > finalMonths[month - 1]) {
                        day = 1;
                        month += 1;
                        if (month > 12) {
                            month = 1;
                            year += 1;
                            // Runs when the year changes, so February gets its length for the new
                            // year.
                            BissextCheck();
                        }
                    }
                }
            }
            updateLight();
            timer = 0;
        }
	}

    private void updateLight() {
        if (hour >= 16 && hour < 18) {
            if(swapColor) {
                currentColor = afternoonColor;
                swapColor = false;
            }
            // amount / 120 is the blend fraction, e.g. 60 counted minutes is halfway.
            RenderSettings.ambientLight = Color.Lerp(dayColor, afternoonColor, amount / 120f);
        }

        if (hour >= 18 && hour < 20) {
            if (swapColor) {
                currentColor = nightColor;
                swapColor = false;
            }
            RenderSettings.ambientLight = Color.Lerp(afternoonColor, nightColor, amount / 120f);
        }
            

        if (hour >= 5 && hour < 7) {
            if (swapColor) {
                currentColor = dayColor;
                swapColor = false;
            }
            RenderSettings.ambientLight = Color.Lerp(nightColor, dayColor, amount / 120f);
        }

        updateShadow();

        // After 120 minutes the blend ends on the window's target colour, and swapColor lets the
        // next window pick its own target.
        if (amount >= 120) {
            amount = 0;
            RenderSettings.ambientLight = currentColor;
            swapColor = true;
        }
    }

    private void updateShadow() {
        if (hour >= 16 && hour < 20) {
            // The evening sweep starts at 90 degrees at 16:00 and reaches 270 by 20:00.
            setLightRotation(hour, minutes, 16, 90);
        }

        if (hour >= 4 && hour < 8) {
            // The morning sweep starts at 270 degrees at 4:00 and passes 360, wrapping to 90 by
            // 8:00.
            setLightRotation(hour, minutes, 4, 270);
        }
    }

    public void setHour(int hour, int minutes) {
        this.hour = hour;
        this.minutes = minutes;

        if (hour >= 16 && hour < 20) {
            setLightRotation(hour, minutes, 16, 90);
        } else if (hour >= 5 && hour < 9) {
            setLightRotation(hour, minutes, 4, 270);
        } else {
            myLight.transform.rotation = Quaternion.Euler(new Vector3(getCurrentShadowRotation(),
                myLight.transform.rotation.eulerAngles.y,
                myLight.transform.rotation.eulerAngles.z));
        }

        if (hour >= 5 && hour < 7) {
            setColorLight(hour, minutes, 5);
        } else if (hour >= 16 && hour < 18) {
            setColorLight(hour, minutes, 16);
        } else if (hour >= 18 && hour < 20) {
            setColorLight(hour, minutes, 18);
        } else {
            RenderSettings.ambientLight = getCurrentDayColor();
        }
    }

    private void setLightRotation(int currentHour, int currentMinutes, int hourBegin, int rotationBegin) {
        int current = (currentHour - hourBegin) * 60 + currentMinutes;

        // Integer arithmetic: at 18:00 with hourBegin 16, current is 120 and 180 * 120 / 240 adds
        // 90, so a start of 90 becomes 180.
        float position = rotationBegin + 180 * current / 240;
        rotationAmount = current;
        if(position > 360) {
            position -= 360;
        }
        myLight.transform.rotation = Quaternion.Euler(new Vector3(position,
                myLight.transform.rotation.eulerAngles.y,
                myLight.transform.rotation.eulerAngles.z));
    }

    private void setColorLight(int currentHour, int currentMinutes, int hourBegin) {
        // Stores minutes since midnight as amount, e.g. 16:30 gives 990.
        int current = currentHour * 60 + currentMinutes;

        amount = current;

        swapColor = true;
    }

    /// <summary>
    /// Gregorian rule: a year divisible by 4, and either not by 100 or also by 400, gives February
    /// 29 days.
    /// </summary>
    private void BissextCheck() {
        if(year % 4 == 0) {
            if(year % 100 != 0 || year % 400 == 0) {
                finalMonths[1] = 29;
                return;
            }
        }
        finalMonths[1] = 28;
    }

    private Color getCurrentDayColor() {
        if (hour >= nightBegin || hour < dayBegin)
            return nightColor;
        else if (hour >= dayBegin && hour < afternoonBegin)
            return dayColor;
        else
            return afternoonColor;
    }

    private int getCurrentShadowRotation() {
        if (hour >= 9 && hour < 16)
            return 90;
        else if (hour >= 20 && hour < 5)
            return 270;
        else
            return 90;
    }

    public bool isDay() {
        // Hours 6 and 18 count as neither day nor night.
        if (hour > 6 && hour < 18)
            return true;
        return false;
    }

    public bool isNight() {
        if (hour > 18 || hour < 6)
            return true;
        return false;
    }
}
