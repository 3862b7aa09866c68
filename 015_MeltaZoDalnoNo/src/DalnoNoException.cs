using System;

namespace MeltaZo.DalnoNo
{
    /// <summary>
    /// An update step that cannot go on (an install step that failed, a package of an
    /// application that is not registered).
    /// </summary>
    public class DalnoNoException : Exception
    {
        public DalnoNoException(string message)
            : base(message)
        {
        }
    }
}
