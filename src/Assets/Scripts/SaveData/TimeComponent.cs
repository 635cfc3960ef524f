/*
 * Holds a calendar timestamp as six integer fields, filled from the local clock or parsed from
 * text, and prints it back in the same dash-and-colon form that the string constructor reads.
 */
using System;
using System.Text;

public class TimeComponent {
    public int seconds;
    public int minutes;
    public int hours;
    public int days;
    public int months;
    public int years;

    /// <summary>
    /// With notSetCurrent true, every field stays 0.
    /// </summary>
    public TimeComponent(bool notSetCurrent = false) {
        if(!notSetCurrent) {
            DateTime t = DateTime.Now;
            this.years = t.Year;
            this.months = t.Month;
            this.days = t.Day;
            this.hours = t.Hour;
            this.minutes = t.Minute;
            this.seconds = t.Second;
        }
    }

    /// <summary>
    /// Splitting on '-' gives year, month and day, and the last piece split on ':' gives the time,
    /// e.g. "1-2-3-4:5:6" yields years 1, months 2, days 3, hours 4, minutes 5, seconds 6.
    /// </summary>
    public TimeComponent(string hour) {
        string[] complete = hour.Split('-');
        string[] times = complete[complete.Length - 1].Split(':');
        this.years = int.Parse(complete[0]);
        this.months = int.Parse(complete[1]);
        this.days = int.Parse(complete[2]);
        this.hours = int.Parse(times[0]);
        this.minutes = int.Parse(times[1]);
        this.seconds = int.Parse(times[2]);
    }

    public void refreshToCurrentTime() {
        DateTime t = DateTime.Now;
        this.years = t.Year;
        this.months = t.Month;
        this.days = t.Day;
        this.hours = t.Hour;
        this.minutes = t.Minute;
        this.seconds = t.Second;
    }

    /// <summary>
    /// There is no zero padding, so minutes 7 prints as "7".
    /// </summary>
    public override string ToString() {
        StringBuilder builder = new StringBuilder();
        builder.Append(years);
        builder.Append("-");
        builder.Append(months);
        builder.Append("-");
        builder.Append(days);
        builder.Append("-");
        builder.Append(hours);
        builder.Append(":");
        builder.Append(minutes);
        builder.Append(":");
        builder.Append(seconds);
        return builder.ToString();
    }
}
