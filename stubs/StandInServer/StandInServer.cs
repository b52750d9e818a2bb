// Stand-in for the servers the pane calls and that cannot be had here: the Bing Web Search API,
// the Google Custom Search API, the research web site and the product's back-end service.
// It listens on loopback only and computes every answer from the request and Data/StandInData.xml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Telbeno.Lmo.Stubs
{
    /// <summary>
    /// An answer of the stand-in server
    /// </summary>
    public sealed class Answer
    {
        public int Status = 200;
        public string ContentType = "application/json; charset=utf-8";
        public string Body = string.Empty;
        public string FileName;

        public static Answer Json(object value, int status = 200)
        {
            return new Answer { Status = status, Body = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(value) };
        }

        public static Answer Error(int status, string message)
        {
            return Json(new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "code", status }, { "message", message } } } }, status);
        }
    }

    /// <summary>
    /// The stand-in server: plain HTTP on <see cref="HttpPort"/>, and HTTPS on <see cref="HttpsPort"/>
    /// (TLS with Data/loopback.pfx, relayed to the plain port), both on 127.0.0.1
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public const int HttpPort = 18080;
        public const int HttpsPort = 443;

        private readonly HttpListener m_listener = new HttpListener();
        private readonly Dictionary<string, Func<HttpListenerRequest, Answer>> m_routes = new Dictionary<string, Func<HttpListenerRequest, Answer>>(StringComparer.OrdinalIgnoreCase);
        private TcpListener m_tlsListener;

        public StandInServer()
        {
            string folder = Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandInServer).Assembly.CodeBase).LocalPath), "Data");
            Data = new StandInData(Path.Combine(folder, "StandInData.xml"));
            Certificate = new X509Certificate2(Path.Combine(folder, "loopback.pfx"), "loopback", X509KeyStorageFlags.Exportable);
            new SearchApis(Data).Register(m_routes);
            BackEnd = new BackEnd(Data);
            BackEnd.Register(m_routes);
            new LocalSearch(Data).Register(m_routes);
            new ResearchSite(Data).Register(m_routes);
        }

        public StandInData Data { get; private set; }

        public BackEnd BackEnd { get; private set; }

        /// <summary>
        /// The certificate of the HTTPS port: clients on this machine accept it for 127.0.0.1
        /// </summary>
        public X509Certificate2 Certificate { get; private set; }

        /// <summary>
        /// Lets the HTTPS clients of this process accept the certificate of the HTTPS port
        /// </summary>
        public void TrustCertificate()
        {
            string thumbprint = Certificate.Thumbprint;
            // The callback is process-wide and replaces any callback set before it; it accepts a
            // certificate with this thumbprint whatever host or chain errors it has.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) =>
                errors == SslPolicyErrors.None || new X509Certificate2(certificate).Thumbprint == thumbprint;
        }

        public void Start()
        {
            m_listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", HttpPort));
            m_listener.Start();
            Task.Run(() => Listen());
            m_tlsListener = new TcpListener(IPAddress.Loopback, HttpsPort);
            m_tlsListener.Start();
            Task.Run(() => RelayTls());
        }

        public void Stop()
        {
            if (m_tlsListener != null)
            {
                m_tlsListener.Stop();
                m_tlsListener = null;
            }
            if (m_listener.IsListening)
            {
                m_listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            m_listener.Close();
        }

        private void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // Each request is answered on the thread pool, so routes may run at the same time.
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            Answer answer;
            Func<HttpListenerRequest, Answer> route;
            try
            {
                // a path may carry parameters after ';' or '&' (as the site's delivery addresses do)
                answer = m_routes.TryGetValue(context.Request.Url.AbsolutePath.Split(';', '&')[0].TrimEnd('/'), out route)
                    ? route(context.Request)
                    : Stubs.Answer.Error(404, "No such resource: " + context.Request.Url.AbsolutePath);
            }
            catch (Exception ex)
            {
                // A route that throws gives a 500 whose message is the exception's message.
                answer = Stubs.Answer.Error(500, ex.Message);
            }
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(answer.Body);
                context.Response.StatusCode = answer.Status;
                context.Response.ContentType = answer.ContentType;
                if (answer.FileName != null)
                {
                    context.Response.AddHeader("Content-Disposition", "attachment; filename=" + answer.FileName);
                }
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }

        private void RelayTls()
        {
            while (m_tlsListener != null)
            {
                TcpClient client;
                try
                {
                    client = m_tlsListener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Task.Run(() => Relay(client));
            }
        }

        private void Relay(TcpClient client)
        {
            using (client)
            using (var tls = new SslStream(client.GetStream()))
            using (var plain = new TcpClient())
            {
                try
                {
                    tls.AuthenticateAsServer(Certificate, false, System.Security.Authentication.SslProtocols.Tls12, false);
                    plain.Connect(IPAddress.Loopback, HttpPort);
                    NetworkStream inner = plain.GetStream();
                    // WaitAny ends the relay when either direction finishes copying; leaving the
                    // using blocks then closes both connections, which stops the other copy.
                    Task.WaitAny(tls.CopyToAsync(inner), inner.CopyToAsync(tls));
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }
    }
}
