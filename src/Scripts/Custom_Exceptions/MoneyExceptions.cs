/*
 * Exception for negative money values, built with a fixed default message or with a custom message
 * that wraps an inner exception.
 */
using System;

public class NegativeMoneyValueException : Exception
{
    public NegativeMoneyValueException()
        : base("No Negative Money Value is Alowed")
    {
		
    }

    public NegativeMoneyValueException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
