/*
 * Reads dictionary values as another type with default fallbacks, and copies dictionaries by
 * cloning their values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public static class DictionaryUtils
{
    public static TOut SafeCastSelectValue<TOut, TVal>(Dictionary<string, TVal> data, string key)
    {
        TVal value;

        // A null dictionary, a missing key or a null value all give default(TOut) rather than
        // throwing.
        if (data == null || !data.TryGetValue(key, out value) || value == null)
        {
            return default(TOut);
        }

        if (value is TOut)
        {
            return (TOut)(object)value;
        }

        // Other values go through their invariant string form, so an int 5 read as float becomes
        // "5" and then 5f. Unparsable text still throws from the conversion.
        string text = Convert.ToString(value, CultureInfo.InvariantCulture);

        return string.IsNullOrEmpty(text) ? default(TOut) : ConvertUtils.StringTo<TOut>(text);
    }

    public static Dictionary<TKey, TValue> CloneDictionaryCloningValues<TKey, TValue>(Dictionary<TKey, TValue> original) where TValue : ICloneable
    {
        // Keeps the original's comparer, so a case-insensitive dictionary stays case-insensitive,
        // and a null original throws.
        var clone = new Dictionary<TKey, TValue>(original.Count, original.Comparer);

        foreach (KeyValuePair<TKey, TValue> entry in original)
        {
            // Null values are copied as null. Every other value is replaced by its own Clone().
            clone.Add(entry.Key, entry.Value == null ? entry.Value : (TValue)entry.Value.Clone());
        }

        return clone;
    }
}
