/*
 * Exception for failures during initialization, built with a fixed default message, a custom
 * message, or a message plus a wrapped inner exception.
 */
using System;

public class InitializationException : Exception
{
	public InitializationException()
		: base("Error During initilization")
	{ }

	public InitializationException(string message)
		: base(message) 
	{ }
	
   	public InitializationException(string message, Exception innerException)
		: base(message, innerException) 
	{ }
}
