using System;

namespace Telbeno.Lmo.ExceptionHandler
{
    /// <summary>
    /// A rule of the add-in was broken
    /// </summary>
    [Serializable]
    public class TelbenoBusinessException : Exception
    {
        public TelbenoBusinessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
