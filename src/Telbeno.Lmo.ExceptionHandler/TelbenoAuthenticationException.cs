using System;
using System.Runtime.Serialization;

namespace Telbeno.Lmo.ExceptionHandler
{
    /// <summary>
    /// The user is not signed in to the research service
    /// </summary>
    [Serializable]
    public class TelbenoAuthenticationException : Exception
    {
        public TelbenoAuthenticationException()
            : base("You are not signed in to the research service.")
        {
        }

        public TelbenoAuthenticationException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected TelbenoAuthenticationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
