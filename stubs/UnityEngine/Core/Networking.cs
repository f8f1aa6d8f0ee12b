// Stand-in for UnityEngine.Networking (Unity engine core): UnityWebRequest GET over file:// URLs and plain paths.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    /// <summary>The body of a finished request.</summary>
    public class DownloadHandler
    {
        internal byte[] m_Data;

        public string text { get { return m_Data != null ? Engine.DecodeText(m_Data) : null; } }
    }

    /// <summary>
    /// A web request against the local folder the settings point at: a file:// URL (or plain path)
    /// that exists answers 200 with its content, a missing file 404; other URLs fail as an
    /// unreachable host (isError). Send finishes after a couple of frames.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private sealed class SendOperation : AsyncOperation
        {
            private readonly UnityWebRequest m_Request;
            private int m_Frames;

            public SendOperation(UnityWebRequest request)
            {
                m_Request = request;
            }

            internal override void Tick()
            {
                m_Progress = 0.5f;
                if (++m_Frames >= 2)
                {
                    m_Request.Complete();
                    m_Progress = 1f;
                    m_IsDone = true;
                }
            }
        }

        private bool m_Sent;

        private string m_Url;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest { m_Url = uri, downloadHandler = new DownloadHandler() };
        }

        public DownloadHandler downloadHandler { get; private set; }

        /// <summary>A system error (host unreachable); HTTP errors show in responseCode instead.</summary>
        public bool isError { get; private set; }

        public string error { get; private set; }

        public long responseCode { get; private set; }

        /// <summary>Starts the request; yield the operation to wait for it.</summary>
        public AsyncOperation Send()
        {
            if (m_Sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin a request more than once.");
            }
            m_Sent = true;
            return new SendOperation(this);
        }

        private void Complete()
        {
            string path = m_Url;
            if (m_Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(m_Url.Substring(7));
            }
            else if (m_Url.Contains("://"))
            {
                isError = true;
                error = "Cannot resolve destination host";
            }
            if (!isError)
            {
                responseCode = File.Exists(path) ? 200 : 404;
                if (responseCode == 200 && downloadHandler != null)
                {
                    downloadHandler.m_Data = File.ReadAllBytes(path);
                }
            }
        }

        public void Dispose()
        {
            downloadHandler = null;
        }
    }
}
