// Sustituto de Unity: UnityWebRequest hace HTTP de verdad con HttpClient. Los valores de las cabeceras van en
// UTF-8 (llevan texto del usuario). Ajuste UNITY_RED_EXTERNA: la dirección base (p. ej. http://127.0.0.1:5080)
// a la que van las peticiones a servidores de fuera de esta máquina (maps.googleapis.com), para que ninguna salga.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] datos;
        public byte[] data => datos;
        public string text => datos == null ? "" : Encoding.UTF8.GetString(datos);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D textura;
        public Texture2D texture
        {
            get
            {
                if (textura == null && datos != null)
                {
                    var t = new Texture2D(2, 2);
                    if (t.LoadImage(datos)) textura = t;
                }
                return textura;
            }
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] datos;
        public byte[] data => datos;
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { datos = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest peticion;
        public UnityWebRequest webRequest => peticion;
        public override bool isDone => peticion.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        internal static readonly List<UnityWebRequest> enCurso = new List<UnityWebRequest>();
        static readonly HttpClient cliente = new HttpClient(new SocketsHttpHandler
        {
            RequestHeaderEncodingSelector = (_, _) => Encoding.UTF8,
            ResponseHeaderEncodingSelector = (_, _) => Encoding.UTF8,
        }) { Timeout = TimeSpan.FromSeconds(60) };

        readonly Dictionary<string, string> cabeceras = new Dictionary<string, string>();
        internal Task<(long codigo, byte[] cuerpo)> tarea;
        bool procesada;
        string errorRed;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        /// <summary>
        /// Stored but never read: every request uses the shared client's fixed 60-second limit,
        /// whereas Unity aborts a request after timeout seconds when timeout is not zero.
        /// </summary>
        public int timeout { get; set; }

        public UnityWebRequest() : this(null, "GET") { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);

        public void SetRequestHeader(string name, string value) => cabeceras[name] = value;

        internal bool Terminada => tarea == null || tarea.IsCompleted;

        public bool isDone
        {
            get
            {
                if (tarea == null || !tarea.IsCompleted) return false;
                if (!procesada) Procesar();
                return true;
            }
        }

        /// <summary>
        /// Jumps from 0 straight to 1 once the request is done, while Unity reports partial
        /// progress as the body downloads.
        /// </summary>
        public float downloadProgress => isDone ? 1 : 0;
        public bool isNetworkError { get { _ = isDone; return errorRed != null; } }
        public bool isHttpError { get { _ = isDone; return errorRed == null && responseCode >= 400; } }
        /// <summary>El isError de Unity 5: solo errores de red, no códigos HTTP de error.</summary>
        public bool isError => isNetworkError;
        public string error
        {
            get
            {
                _ = isDone;
                if (errorRed != null) return errorRed;
                return responseCode >= 400 ? "HTTP/1.1 " + responseCode + " " + (System.Net.HttpStatusCode)responseCode : null;
            }
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (tarea != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            try { tarea = Enviar(Destino(url)); }
            catch (Exception e) when (e is UriFormatException || e is ArgumentNullException) { tarea = Task.FromException<(long, byte[])>(e); }
            enCurso.Add(this);
            return new UnityWebRequestAsyncOperation { peticion = this };
        }

        public UnityWebRequestAsyncOperation Send() => SendWebRequest();

        /// <summary>Los servidores de fuera de esta máquina se cambian por la dirección del ajuste UNITY_RED_EXTERNA.</summary>
        internal static string Destino(string direccion)
        {
            // Any URL that is not loopback goes to the UNITY_RED_EXTERNA base with only its path
            // and query kept, so its scheme, host and port are dropped, while Unity contacts the
            // real host; a URL that is not absolute makes new Uri throw, and SendWebRequest turns
            // that into a faulted task reported as "Malformed URL".
            var uri = new Uri(direccion);
            if (uri.IsLoopback) return direccion;
            var base_ = Environment.GetEnvironmentVariable("UNITY_RED_EXTERNA") ?? "http://127.0.0.1:5080";
            return base_.TrimEnd('/') + uri.PathAndQuery;
        }

        async Task<(long, byte[])> Enviar(string destino)
        {
            using var mensaje = new HttpRequestMessage(new HttpMethod(method), destino);
            if (uploadHandler != null)
            {
                mensaje.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                if (uploadHandler.contentType != null) mensaje.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var c in cabeceras)
                if (!mensaje.Headers.TryAddWithoutValidation(c.Key, c.Value) && mensaje.Content != null)
                    mensaje.Content.Headers.TryAddWithoutValidation(c.Key, c.Value);
            using var respuesta = await cliente.SendAsync(mensaje).ConfigureAwait(false);
            return ((long)respuesta.StatusCode, await respuesta.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
        }

        void Procesar()
        {
            procesada = true;
            if (tarea.IsFaulted || tarea.IsCanceled)
            {
                var e = tarea.Exception?.GetBaseException();
                errorRed = e is HttpRequestException ? "Cannot connect to destination host"
                    : e is UriFormatException || e is ArgumentNullException ? "Malformed URL" : (e?.Message ?? "Request timeout");
                return;
            }
            responseCode = tarea.Result.codigo;
            if (downloadHandler != null)
            {
                downloadHandler.datos = tarea.Result.cuerpo;
                downloadHandler.isDone = true;
            }
        }

        public void Dispose() { }
    }
}
