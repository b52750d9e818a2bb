using System;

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
    }
}
