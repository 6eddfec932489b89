// Stand-in for Unity's WWW, WWWForm and UnityEngine.Networking.UnityWebRequest with its handlers:
// real reads of plain paths, file:// and http(s):// URLs (HttpClient on a background task).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The result of one transfer: the body, the HTTP status (0 for files) and an error, or null.</summary>
    internal sealed class Transfer
    {
        private static readonly HttpClient s_Http = new HttpClient();

        internal byte[] m_Data;
        internal long m_Code;
        internal string m_Error;

        /// <summary>Runs the transfer on a thread of its own, so a busy thread pool can't hold it up.</summary>
        internal static Task<Transfer> Start(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            return Task.Factory.StartNew(() => Run(url, method, body, headers), TaskCreationOptions.LongRunning);
        }

        private static Transfer Run(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            var t = new Transfer();
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    var request = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null) request.Content = new ByteArrayContent(body);
                    foreach (var h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage response = s_Http.Send(request))
                    {
                        t.m_Code = (long)response.StatusCode;
                        var data = new MemoryStream();
                        response.Content.ReadAsStream().CopyTo(data);
                        t.m_Data = data.ToArray();
                        if (!response.IsSuccessStatusCode) t.m_Error = t.m_Code + " " + response.ReasonPhrase;
                    }
                }
                else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(url) || !url.Contains("://"))
                {
                    string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                    t.m_Data = File.ReadAllBytes(path);
                }
                else
                {
                    t.m_Error = "Unsupported URL: " + url;
                }
            }
            catch (HttpRequestException e)
            {
                t.m_Error = "Cannot connect to destination host: " + e.Message;
            }
            catch (IOException e)
            {
                t.m_Error = "Cannot read file: " + e.Message;
            }
            catch (UnauthorizedAccessException e)
            {
                t.m_Error = "Cannot read file: " + e.Message;
            }
            return t;
        }
    }

    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Task<Transfer> m_Task;

        public WWW(string url)
        {
            this.url = url;
            m_Task = Transfer.Start(url, "GET", null, new Dictionary<string, string>());
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        private Transfer Result
        {
            get
            {
                if (!isDone) throw new UnityException("WWW is not ready downloading yet");
                return m_Task.Result;
            }
        }

        public string error { get { return isDone ? Result.m_Error : null; } }
        public byte[] bytes { get { return Result.m_Data ?? new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        public void Dispose() { }
    }

    public sealed class WWWForm
    {
        public WWWForm()
        {
            boundary = Encoding.ASCII.GetBytes("----UnityFormBoundary" + Guid.NewGuid().ToString("N"));
        }

        public byte[] boundary { get; private set; }

        /// <summary>The form's body: no fields are added here, so it holds only its boundary's end.</summary>
        public byte[] data
        {
            get { return Networking.UnityWebRequest.SerializeFormSections(new List<Networking.IMultipartFormSection>(), boundary); }
        }
    }
}

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest m_Request;
        public override bool isDone { get { return m_Request.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";

        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private Task<Transfer> m_Task;

        public UnityWebRequest(string url)
        {
            this.url = url;
            method = kHttpVerbGET;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return m_Task != null && m_Task.IsCompleted; } }
        public long responseCode { get { return isDone ? m_Task.Result.m_Code : 0; } }
        public string error { get { return isDone ? m_Task.Result.m_Error : null; } }
        public bool isNetworkError { get { return isDone && m_Task.Result.m_Error != null && m_Task.Result.m_Code == 0; } }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Unity runs the transfer itself and checks nothing; here the handler only gets the
            // raw bytes once the background task ends.
            m_Task = Transfer.Start(url, method, uploadHandler?.data, m_Headers).ContinueWith(t =>
            {
                if (downloadHandler != null) downloadHandler.Receive(t.Result.m_Data);
                return t.Result;
            });
            return new UnityWebRequestAsyncOperation { m_Request = this };
        }

        public AsyncOperation Send() { return SendWebRequest(); }

        public void Dispose() { }

        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAssetBundle(uri, 0) };
        }

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            byte[] boundary = Encoding.ASCII.GetBytes("----UnityFormBoundary" + Guid.NewGuid().ToString("N"));
            var request = new UnityWebRequest(uri)
            {
                method = kHttpVerbPOST,
                uploadHandler = new UploadHandlerRaw(SerializeFormSections(multipartFormSections, boundary)),
                downloadHandler = new DownloadHandlerBuffer()
            };
            request.SetRequestHeader("Content-Type", "multipart/form-data; boundary=" + Encoding.ASCII.GetString(boundary));
            return request;
        }

        public static byte[] SerializeFormSections(List<IMultipartFormSection> multipartFormSections, byte[] boundary)
        {
            var ms = new MemoryStream();
            string b = Encoding.ASCII.GetString(boundary);
            foreach (IMultipartFormSection s in multipartFormSections)
            {
                string disposition = "form-data; name=\"" + s.sectionName + "\"" + (s.fileName != null ? "; filename=\"" + s.fileName + "\"" : "");
                byte[] head = Encoding.UTF8.GetBytes("--" + b + "\r\nContent-Disposition: " + disposition + "\r\nContent-Type: " + s.contentType + "\r\n\r\n");
                ms.Write(head, 0, head.Length);
                ms.Write(s.sectionData, 0, s.sectionData.Length);
                ms.Write(Encoding.ASCII.GetBytes("\r\n"), 0, 2);
            }
            byte[] tail = Encoding.ASCII.GetBytes("--" + b + "--\r\n");
            ms.Write(tail, 0, tail.Length);
            return ms.ToArray();
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture(true) };
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }
        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }

        /// <summary>
        /// The stub keeps the bytes as they came; the subclasses below decode them only when their
        /// content is asked for.
        /// </summary>
        internal virtual void Receive(byte[] bytes) { data = bytes; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string m_Url;
        private AssetBundle m_Bundle;

        /// <summary>
        /// The crc argument is ignored here; Unity checks a nonzero CRC against the downloaded
        /// bundle.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { m_Url = url; }

        public static AssetBundle GetContent(UnityWebRequest www)
        {
            var handler = (DownloadHandlerAssetBundle)www.downloadHandler;
            if (handler.m_Bundle == null && handler.data != null)
                handler.m_Bundle = AssetBundle.LoadFromMemory(Path.GetFileName(new Uri(new Uri("file:///"), handler.m_Url).AbsolutePath), handler.data);
            return handler.m_Bundle;
        }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>
        /// The readable flag is ignored in this stub.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture
        {
            get
            {
                // Each access decodes a new Texture2D, whereas Unity hands back the same texture
                // from its handler every time.
                var t = new Texture2D(4, 4);
                t.LoadImage(data);
                return t;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }

        public static AudioClip GetContent(UnityWebRequest www)
        {
            // The audio type is ignored and the raw bytes are wrapped in a new clip on every call,
            // whereas Unity decodes the download into the clip.
            return new AudioClip { m_Data = www.downloadHandler.data };
        }
    }
}
