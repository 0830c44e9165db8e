/*
 * An exception that wraps an inner exception with a message and prints its stack trace under a
 * "Stack trace" heading.
 */
using System;
using UnityEngine;

namespace Extensions
{
    internal class CoroutineException : Exception
    {
        public CoroutineException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public override string StackTrace => "Stack trace" + Environment.NewLine
                                                             + Environment.NewLine
                                                             + base.StackTrace;

        public override string ToString()
        {
            // Prints the message, a blank line, then the headed trace; the inner exception is not
            // part of this text.
            return Message + Environment.NewLine + Environment.NewLine
                   + StackTrace;
        }
    }
}
