/*
 * Generic enum helpers: case-insensitive parsing, a default when the exact-case name isn't
 * defined, and a value-to-name conversion.
 */
using System;

public static class EnumUtils
{
	public static T ParseEnum<T>(string value)
	{
		return (T)Enum.Parse(typeof(T), value, true);
	}

	public static T ParseEnum<T>(string value, T defaultValueIfNotDefined)
	{
		if (!Enum.IsDefined(typeof(T), value))
		{
			return defaultValueIfNotDefined;
		}

		return (T)Enum.Parse(typeof(T), value, true);
	}

	public static string ParseToString<T>(T value)
	{
		return Enum.GetName(typeof(T), value);
	}
}
