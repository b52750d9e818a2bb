using System;
using System.Runtime.Serialization;

namespace Telbeno.Lmo.ExceptionHandler
{
    /// <summary>
    /// A call to the research service failed
    /// </summary>
    [Serializable]
    public class TelbenoServiceException : Exception
    {
        public TelbenoServiceException()
            : base("The research service failed.")
        {
        }

        public TelbenoServiceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TelbenoServiceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
