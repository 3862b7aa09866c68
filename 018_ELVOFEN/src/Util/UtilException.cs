/*
 * Defines the exception type for this namespace, carrying a message and, optionally, the exception
 * that caused it.
 */
using System;


namespace Util
{
    public class UtilException : ApplicationException
    {
        public UtilException(string msg) : base(msg)
        {
        }
        

        public UtilException(string msg, Exception innerException) : base(msg, innerException)
        {
        }
    }
}
