/*
 * Pairs one key with an untyped value and gives typed access to it. getData<T> throws
 * InvalidCastException unless the value is a T, and a null value always fails that check.
 */
using System;

public class GenericSavePrefs
{
    public string key;
    public object value;

    public GenericSavePrefs()
    {
    }

    public GenericSavePrefs(string key, object value)
    {
        this.key = key;
        this.value = value;
    }

    public string getKey()
    {
        return key;
    }

    public void setData(object value)
    {
        this.value = value;
    }

    public T getData<T>()
    {
        if (!(value is T))
        {
            throw new InvalidCastException("[GenericSavePrefs] Value of key " + key + " is not a " + typeof(T).Name + ".");
        }

        return (T)value;
    }

    /// <summary>
    /// Needs the exact runtime type, so a derived type fails here even when getData for its base
    /// type would succeed.
    /// </summary>
    public bool isTypeOf(Type type)
    {
        return value != null && value.GetType() == type;
    }
}
