/*
 * Subclasses FileSystemWatcher only to carry four public fields, two ints and two strings, that
 * callers assign; the empty constructor configures nothing.
 */
using System.IO;
using System.Xml.Serialization;

namespace BBWatcherService
{
    /// <summary>
    /// Represents a FileSystemWatcher
    /// </summary>
    public class TALDARENWatcher : FileSystemWatcher
    {
        public int set;
        public string idset;
        public int item;
        public string iditem;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TALDARENWatcher()
        {

        }
    }
}
