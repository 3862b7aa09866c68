/*
 * Forwards trace messages over an IPC remoting channel to an ITaldarenTraceView object. A proxy is
 * requested at construction; a failed call drops it, and later writes wait out a one-minute
 * back-off before requesting a new one. While no proxy is held, messages are discarded, not
 * queued.
 */
using System;
using System.Diagnostics;
using System.Runtime.Remoting;

namespace MeltaZo.DalnoNo
{
    public class RemoteTraceListener : TraceListener
    {
        #region members

        /// <summary>
        /// MinValue means no wait is being timed; otherwise it holds the time the wait for
        /// reconnection began.
        /// </summary>
        private DateTime _lastErrorTimestamp = DateTime.MinValue;

        #endregion

        #region client setup

        public const string Channel = "TaldarenChannel";
        public const string Port = "TracePort";
        private ITaldarenTraceView _tracer;

        public RemoteTraceListener()
        {
            try
            {
                // The same URL is rebuilt in AttemptChannelRecover, so Channel, Port and both URL
                // expressions must change together.
                _tracer = (ITaldarenTraceView)Activator.GetObject(typeof(ITaldarenTraceView), "ipc://" + Channel + "/" + Port);
            }
            catch (RemotingException ex)
            {
                System.Console.WriteLine(ex.Message);
                _tracer = null;
            }
        }

        #endregion

        #region Overrides of TraceListener

        public override void Write(string message)
        {
            if (_tracer != null)
            {
                try
                {
                    _tracer.TraceStatus(message);
                }
                catch (Exception)
                {
                    // This message is lost; the next write finds no proxy and starts the recovery
                    // timer.
                    _tracer = null;
                }
            }
            else
            {
                AttemptChannelRecover();
            }
        }

        public override void WriteLine(string message)
        {
            if (_tracer != null)
            {
                try
                {
                    _tracer.TraceStatus(message);
                }
                catch (Exception)
                {
                    _tracer = null;
                }
            }
            else
            {
                AttemptChannelRecover();
            }
        }
        /// <summary>
        /// Example: a write with no proxy at 10:00:00 stores that time; writes up to 10:01:00 do
        /// nothing, since the delta must exceed one minute; the first later write requests a proxy
        /// and clears the timestamp, so another failure starts a new cycle.
        /// </summary>
        private void AttemptChannelRecover()
        {
            if (_tracer == null)
            {
                if (_lastErrorTimestamp == DateTime.MinValue)
                {
                    _lastErrorTimestamp = DateTime.Now;
                }
                else
                {
                    TimeSpan delta = new TimeSpan(DateTime.Now.Ticks - _lastErrorTimestamp.Ticks);
                    if (delta.TotalMinutes > 1.0)
                    {
                        try
                        {
                            _tracer = (ITaldarenTraceView)Activator.GetObject(typeof(ITaldarenTraceView), "ipc://" + Channel + "/" + Port);
                        }
                        catch (RemotingException ex)
                        {
                            System.Console.WriteLine(ex.Message);
                            _tracer = null;
                        }
                        _lastErrorTimestamp = DateTime.MinValue;
                    }
                }
            }
        }
        #endregion
    }
}
