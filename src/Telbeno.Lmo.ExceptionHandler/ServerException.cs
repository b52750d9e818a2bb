using System;
using System.Runtime.Serialization;

namespace Telbeno.Lmo.ExceptionHandler
{
    /// <summary>
    /// The back-end service failed on its side (an HTTP 5xx answer)
    /// </summary>
    [Serializable]
    public class ServerException : Exception
    {
        public ServerException()
            : base("The service failed.")
        {
        }

        public ServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ServerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
