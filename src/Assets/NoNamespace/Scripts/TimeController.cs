/*
 * Singleton that parses dash- and colon-separated strings into TimeComponent values and does date
 * arithmetic on them. timeSpan turns two components into DateTime values and splits the difference
 * into approximate years, months and days. addIntervalInTimeComponent adds an interval's hours,
 * minutes and seconds to a new TimeComponent and carries overflow up to years.
 */
using UnityEngine;
using System;

public class TimeController
{
	private readonly float monthsVariations;
	private TimeComponent currentTime;
	
	private static TimeController instance;
	private TimeController()
	{
		// Average days per month: 365.25 / 12.
		monthsVariations = 30.4375f;
	}
	
	public static TimeController getInstance()
	{
		if(instance == null)
		{
			instance = new TimeController();
		}
		
		return instance;
	}
	
	public void convertToTimeComponent(string timeComponent, out TimeComponent component)
	{
		component = stringToTimeComponent(timeComponent);
	}
	
	public TimeComponent stringToTimeComponent(string timeComponent)
	{
		// Expects year-month-day-hours:minutes:seconds, with the fourth dash part split on colons;
		// Int32.Parse throws FormatException on any part that is not a plain integer.
		string[] component = timeComponent.Split(new char[]{'-'});
		string[] component1 = component[component.Length-1].Split(new char[]{':'});
		TimeComponent ret = new TimeComponent(false);
		
		ret.years = Int32.Parse(component[0]);
		ret.months = Int32.Parse(component[1]);
		ret.days = Int32.Parse(component[2]);
		ret.hours = Int32.Parse(component1[0]);
		ret.minutes = Int32.Parse(component1[1]);
		ret.seconds = Int32.Parse(component1[2]);
		
		
		return ret;
	}
	
	
	
	
	public DateTime componentToDateTime(TimeComponent component)
	{
		// Throws ArgumentOutOfRangeException when a field is out of range, such as month 13 or day
		// 31 in a 30-day month.
		DateTime date = new DateTime(component.years, component.months, component.days, component.hours, component.minutes, component.seconds);

		return date;
	}
	
	public TimeComponent timeSpan(TimeComponent time1, TimeComponent time2)
	{
		DateTime date1 = componentToDateTime(time1);
		DateTime date2 = componentToDateTime(time2);
		
		TimeSpan span = date2 - date1;
		TimeComponent time = new TimeComponent(false);
		time.days = span.Days;
		time.hours = span.Hours;
		time.minutes = span.Minutes;
		time.seconds = span.Seconds;
		
		
		int days = span.Days;
		
		// Years use 365-day blocks and months the average length: a 400-day span gives 1 year with
		// 35 days left, then 1 month and 35 - 30 = 5 days.
		time.years = (int)(days/365f);
		days -= 365*time.years;
		
		time.months = (int)(days/monthsVariations);
		days -= (int)(monthsVariations*time.months);
		
		time.days = days;
		
		return time;
	}
	
	public TimeComponent getCurrentTime()
	{
		if(currentTime == null)
			currentTime = new TimeComponent(false);
		else
			currentTime.refreshToCurrentTime();

		return currentTime;
	}
	
	public TimeComponent addIntervalInTimeComponent(TimeComponent interval)
	{
		TimeComponent auxComponent = new TimeComponent(false);
		auxComponent.seconds+=interval.seconds;
		auxComponent.minutes+=interval.minutes;
		auxComponent.hours+=interval.hours;
		
		int residue = 0;
		
		if(auxComponent.seconds >= 60)
		{
			residue = auxComponent.seconds/60;
			auxComponent.seconds -= residue * 60;
			auxComponent.minutes += residue;
		}
		
		if(auxComponent.minutes >= 60)
		{
			residue = auxComponent.minutes/60;
			auxComponent.minutes -= residue * 60;
			auxComponent.hours += residue;
		}
		
		
		if(auxComponent.hours >= 24)
		{
			residue = auxComponent.hours/24;
			auxComponent.hours -= residue*24;
			auxComponent.days += residue;
			// Carries whole days into months by each month's actual length, rolling past December
			// into January of the next year.
			while(auxComponent.days > DateTime.DaysInMonth(auxComponent.years, auxComponent.months))
			{
				auxComponent.days -= DateTime.DaysInMonth(auxComponent.years, auxComponent.months);
				auxComponent.months += 1;
				if(auxComponent.months > 12)
				{
					auxComponent.months = 1;
					auxComponent.years += 1;
				}
			}
		}
		
		
		return auxComponent;
	}

}
