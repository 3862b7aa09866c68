using System;
using System.Diagnostics;
using System.Globalization;

namespace MeltaZo.DalnoNo
{
    /// <summary>
    /// Logger class
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Tracing switch
        /// </summary>
        private static TraceSwitch _traceSwitch =
            new TraceSwitch("TraceLevel", "Trace Level Switch");

        /// <summary>
        /// Timestamp Switch
        /// </summary>
        private static BooleanSwitch _timeStampSwitch = 
            new BooleanSwitch("TimeStamp", "Time Stamp");
        
        private static string FormatMessage(string message, params object[] args)
        {
            message = string.Format(CultureInfo.CurrentUICulture, message, args);
            if (_timeStampSwitch.Enabled)
            {
                return string.Format(
                    CultureInfo.InvariantCulture,
                    "[{0:g}] {1}",
                    DateTime.Now,
                    message);
            }
            return message;
        }

        /// <summary>
        /// Prints out the message preceding and area of 
        /// application information that might be useful in
        /// tracing.  
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        [DebuggerStepThrough]
        public static void Info(string message, params object[] args)
        {
            Trace.WriteLineIf(_traceSwitch.Level >= TraceLevel.Info,
                FormatMessage(message, args));
        }

        /// <summary>
        /// Print out a warning message. A program warning
        /// is something unexpected has happened, but we can continue on.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        [DebuggerStepThrough]
        public static void Warning(string message, params object[] args)
        {
            Trace.WriteLineIf(_traceSwitch.Level >= TraceLevel.Warning,
                FormatMessage(message, args));
        }

        /// <summary>
        /// Print out an error message. A program error
        /// is something unexpected has occurred and we cannot continue on.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="args"></param>
        [DebuggerStepThrough]
        public static void Error(string message, params object[] args)
        {
            Trace.WriteLineIf(_traceSwitch.Level >= TraceLevel.Error,
                FormatMessage(message, args));
        }

        /// <exception cref="ArgumentNullException">Thrown if exception arg is null.</exception>
        [DebuggerStepThrough]
        public static void Error(Exception exception)
        {
            if (exception == null)
            {
                throw new ArgumentNullException("exception");
            }

            Trace.WriteLineIf(_traceSwitch.Level >= TraceLevel.Error,
                FormatMessage("{0}", exception.Message));
            Trace.WriteLineIf(_traceSwitch.Level >= TraceLevel.Error,
                exception.StackTrace);
        }
    }
}
