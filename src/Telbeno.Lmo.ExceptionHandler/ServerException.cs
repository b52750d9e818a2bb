using System;

namespace Telbeno.Lmo.ExceptionHandler
{
    /// <summary>
    /// The back-end service failed on its side (an HTTP 5xx answer)
    /// </summary>
    [Serializable]
    public class ServerException : Exception
    {
        public ServerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
