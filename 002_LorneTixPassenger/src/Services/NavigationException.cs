/*
 * Exception that wraps a causing exception with its own message.
 */
using System;



namespace LorneTix.Passenger.Services
{
    public class NavigationException : Exception
    {
        /// <summary>
        /// This is the only constructor, so every instance carries an inner exception.
        /// </summary>
        public NavigationException(string message, Exception innerException) : base(message, innerException) { }
    }
}
