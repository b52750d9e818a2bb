// Stand-in for the product's back-end service: sign-in and sessions (more of its calls are added beside them).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;

namespace Telbeno.Lmo.Stubs
{
    public sealed class BackEnd
    {
        public const string ServicePath = "/lmo/";

        private readonly StandInData m_data;

        // session id -> user
        private readonly ConcurrentDictionary<string, string> m_sessions = new ConcurrentDictionary<string, string>();

        public BackEnd(StandInData data)
        {
            m_data = data;
        }

        public void Register(IDictionary<string, Func<HttpListenerRequest, Answer>> routes)
        {
            routes[ServicePath + "signin"] = SignIn;
            routes[ServicePath + "session"] = Session;
        }

        internal static string Form(HttpListenerRequest request, string name)
        {
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                return HttpUtility.ParseQueryString(reader.ReadToEnd())[name];
            }
        }

        /// <summary>
        /// The user of the request's session, or null when it has none
        /// </summary>
        internal string User(HttpListenerRequest request)
        {
            string user;
            string session = request.Headers["X-LN-Session"];
            return session != null && m_sessions.TryGetValue(session, out user) ? user : null;
        }

        /// <summary>
        /// Any user signs in; the answer is the sign-in cookie: request|application|session|user|version
        /// </summary>
        private Answer SignIn(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST")
            {
                return Answer.Error(405, "Sign in with POST.");
            }
            string user = Form(request, "user");
            if (string.IsNullOrWhiteSpace(user))
            {
                return Answer.Error(400, "No user.");
            }
            string session = Guid.NewGuid().ToString("N");
            m_sessions[session] = user;
            return new Answer { ContentType = "text/plain", Body = string.Join("|", "1000516", "LMO", session, user, m_data.Key("Version")) };
        }

        private Answer Session(HttpListenerRequest request)
        {
            string user = User(request);
            return user == null ? Answer.Error(401, "No session.") : new Answer { ContentType = "text/plain", Body = user };
        }
    }
}
