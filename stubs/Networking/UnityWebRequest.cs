// Stand-in for UnityEngine.Networking (UnityWebRequest and its handlers): a request goes to the
// in-process stand-in server registered for its host and finishes two frames later; a host with no
// stand-in answers a network error. Nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Text;
using GameServer;

namespace UnityEngine.Networking
{
    /// <summary>The in-process servers by host name. The game's own servers register on first use.</summary>
    public static class StandInServers
    {
        public delegate (int status, string body) Handler(string method, string pathAndQuery, string body);

        static readonly Dictionary<string, Handler> s_servers = new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);

        static StandInServers() { Host.Resetting += s_servers.Clear; }

        public static void Register(string host, Handler handler) { s_servers[host] = handler; }

        internal static Handler Find(string host)
        {
            Handler handler;
            if (s_servers.TryGetValue(host, out handler)) return handler;
            if (host == FunctionsServer.HostName) handler = FunctionsServer.Handle;
            else if (host == PaymentLogServer.HostName) handler = PaymentLogServer.Handle;
            if (handler != null) s_servers[host] = handler;
            return handler;
        }
    }

    public class UploadHandler
    {
        internal byte[] m_data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_data = data; }
    }

    public class DownloadHandler
    {
        internal string m_text;
        public string text { get { return m_text; } }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) : base(2, request.Finish) { }
    }

    public class UnityWebRequest
    {
        readonly string m_url, m_method;

        public UnityWebRequest(string url, string method) { m_url = url; m_method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() }; }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// Stored only: no request ever times out here, unlike UnityWebRequest, which aborts a
        /// request still running after this many seconds (0 means none).
        /// </summary>
        public int timeout { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        /// <summary>Headers are accepted and not sent anywhere: the stand-in servers read only method, path and body.</summary>
        public void SetRequestHeader(string name, string value) { }

        public UnityWebRequestAsyncOperation SendWebRequest() { return new UnityWebRequestAsyncOperation(this); }

        internal void Finish()
        {
            Uri uri;
            var server = Uri.TryCreate(m_url, UriKind.Absolute, out uri) ? StandInServers.Find(uri.Host) : null;
            if (server == null)
            {
                isNetworkError = true;
                error = "Cannot resolve destination host";
                return;
            }
            string body = uploadHandler == null || uploadHandler.m_data == null ? null : Encoding.UTF8.GetString(uploadHandler.m_data);
            (int status, string body) reply;
            try { reply = server(m_method, uri.PathAndQuery, body); }
            catch (Exception e) { Debug.LogException(e); reply = (500, e.Message); }
            responseCode = reply.status;
            if (isHttpError) error = "HTTP/1.1 " + reply.status;
            if (downloadHandler != null) downloadHandler.m_text = reply.body;
        }
    }
}
