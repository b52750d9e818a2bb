using System;
using System.Runtime.Serialization;

namespace Telbeno.Lmo.ExceptionHandler
{
    /// <summary>
    /// A rule of the add-in was broken
    /// </summary>
    [Serializable]
    public class TelbenoBusinessException : Exception
    {
        public TelbenoBusinessException()
            : base("The operation is not allowed.")
        {
        }

        public TelbenoBusinessException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TelbenoBusinessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
