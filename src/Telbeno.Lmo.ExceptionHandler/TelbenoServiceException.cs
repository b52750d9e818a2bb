using System;

namespace Telbeno.Lmo.ExceptionHandler
{
    /// <summary>
    /// A call to the research service failed
    /// </summary>
    [Serializable]
    public class TelbenoServiceException : Exception
    {
        public TelbenoServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
