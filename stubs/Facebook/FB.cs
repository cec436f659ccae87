// Sustituto del SDK de Facebook para Unity (servicio de inicio de sesión): no hay Facebook en esta máquina.
// Init termina bien; un inicio de sesión termina sin sesión, como cuando el usuario lo cancela.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult { }

    class Resultado : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public AccessToken AccessToken => null;
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken => null;
        public string UserId { get; private set; }
        public string TokenString { get; private set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() { }

        /// <summary>
        /// Permissions are ignored, and the callback runs at once with a cancelled result and no
        /// token, whereas the Facebook SDK opens a login dialog and answers later.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) =>
            callback?.Invoke(new Resultado { Cancelled = true, RawResult = "{\"cancelled\":true}" });

        /// <summary>
        /// Every Graph call fails at once, without a request, whatever the query, method or form
        /// data.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null) =>
            callback?.Invoke(new Resultado { Error = "No hay sesión de Facebook" });
    }
}
