// The part the web-service stand-ins on this machine share (stubs/LanmeFenService,
// stubs/UpdateManager and stubs/WcdService, which link this file): an HTTP listener whose requests
// a background thread answers one after another; a request whose answer throws gets status 500
// and the service's fault reply.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace NorleNo.StandIns
{
    internal sealed class CyHttpStandIn : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();
        private readonly string m_name;
        private readonly Action<HttpListenerContext> m_answer;
        private readonly Action<HttpListenerContext, Exception> m_fault;

        /// <summary>Answers the requests to the prefixes (URLs ending in '/'); fault replies to a failed answer.</summary>
        public CyHttpStandIn(string name, Action<HttpListenerContext> answer, Action<HttpListenerContext, Exception> fault,
            params string[] prefixes)
        {
            m_name = name;
            m_answer = answer;
            m_fault = fault;
            foreach (string prefix in prefixes)
                m_listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(Serve) { IsBackground = true, Name = m_name }.Start();
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (HttpListenerException) { return; }
                catch (ObjectDisposedException) { return; }
                try { m_answer(context); }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    m_fault(context, e);
                }
            }
        }

        /// <summary>The fault reply of a plain service: the error's message as text.</summary>
        public static void ReplyText(HttpListenerContext context, Exception e)
        {
            Reply(context, "text/plain", Encoding.UTF8.GetBytes(e.Message));
        }

        public static void Reply(HttpListenerContext context, string type, byte[] bytes)
        {
            context.Response.ContentType = type;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
