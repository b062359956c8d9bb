/*
 * Exception type with a parameterless constructor and a message-only constructor.
 */
using System;
namespace briraTix.Dalnodex.Exceptions
{
    public class NoOpenTabException : Exception
    {
        public NoOpenTabException()
        {
        }

        public NoOpenTabException(string message) : base(message)
        {
        }
    }
}
