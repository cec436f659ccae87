// Sustituto de Unity: servicios estáticos del motor (Time, Debug, Application, PlayerPrefs, Screen, SystemInfo,
// Input.location, Resources, JsonUtility) y las clases de Android, que fuera de Android nunca se alcanzan.
// Ajustes (variables de entorno): UNITY_CARPETA_DATOS (Application.persistentDataPath, donde vive también
// PlayerPrefs) y UNITY_UBICACION ("latitud,longitud": sin ella la ubicación del dispositivo está apagada).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Unlike Unity, where this is wall-clock time since startup, here it is only the sum of
        /// the steps passed to Avanzar.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;

        /// <summary>
        /// Time moves only when Avanzar is called, one frame per call, where Unity advances it
        /// every frame by itself; with timeScale 0.5, a 0.02-second step adds 0.01 to time and 0.02
        /// to unscaledTime.
        /// </summary>
        internal static void Avanzar(float segundos)
        {
            frameCount++;
            unscaledTime += segundos;
            deltaTime = segundos * timeScale;
            time += deltaTime;
        }
    }

    public static class Debug
    {
        /// <summary>Adónde va lo que registran los scripts (la consola de Unity).</summary>
        public static TextWriter Salida = Console.Out;

        /// <summary>Como la consola de Unity, pero un texto con datos binarios (p. ej. una imagen leída como texto) se resume.</summary>
        public static void Log(object message) =>
            Salida.WriteLine(message is string s && s.IndexOf('\0') >= 0 ? "(" + s.Length + " caracteres de datos binarios)" : message);
        public static void LogWarning(object message) => Salida.WriteLine("[Aviso] " + message);
        public static void LogError(object message) => Salida.WriteLine("[Error] " + message);
        public static void LogException(Exception exception) => Salida.WriteLine("[Excepción] " + exception);
    }

    public enum RuntimePlatform { WindowsEditor = 7, LinuxPlayer = 13, IPhonePlayer = 8, Android = 11 }
    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class Application
    {
        static string carpeta;

        /// <summary>La carpeta de datos de la app (ajuste UNITY_CARPETA_DATOS).</summary>
        public static string persistentDataPath
        {
            get
            {
                if (carpeta == null)
                    carpeta = Environment.GetEnvironmentVariable("UNITY_CARPETA_DATOS") ?? Path.Combine(Path.GetTempPath(), "syrorel-datos");
                Directory.CreateDirectory(carpeta);
                return carpeta;
            }
            set { carpeta = value; PlayerPrefs.Olvidar(); }
        }

        /// <summary>
        /// Fixed at LinuxPlayer whatever the host is.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool runInBackground { get; set; }

        /// <summary>Sin navegador, marcador ni mapas: imprime la dirección que abriría.</summary>
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> valores;
        static string Archivo => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        internal static void Olvidar() => valores = null;

        static Dictionary<string, string> Valores()
        {
            if (valores == null)
                valores = File.Exists(Archivo)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(Archivo))
                    : new Dictionary<string, string>();
            return valores;
        }

        /// <summary>
        /// Each Set writes the whole file at once, where Unity keeps changes in memory until Save
        /// or quit.
        /// </summary>
        static void Poner(string clave, string valor) { Valores()[clave] = valor; Save(); }

        public static void SetString(string key, string value) => Poner(key, value);
        public static string GetString(string key, string defaultValue = "") => Valores().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Poner(key, value.ToString(CultureInfo.InvariantCulture));
        public static int GetInt(string key, int defaultValue = 0) =>
            Valores().TryGetValue(key, out var v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : defaultValue;
        public static bool HasKey(string key) => Valores().ContainsKey(key);
        public static void DeleteKey(string key) { Valores().Remove(key); Save(); }
        public static void DeleteAll()
        {
            Valores().Clear();
            if (File.Exists(Archivo)) File.Delete(Archivo);
        }
        public static void Save() => File.WriteAllText(Archivo, JsonConvert.SerializeObject(Valores()));
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values, where Unity reports the real display.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
        public static float dpi => 420;
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType => DeviceType.Handheld;
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude, altitude, horizontalAccuracy;
        public double timestamp;
    }

    /// <summary>La ubicación del dispositivo: apagada salvo que el ajuste UNITY_UBICACION dé una posición.</summary>
    public class LocationService
    {
        static string[] Posicion => Environment.GetEnvironmentVariable("UNITY_UBICACION")?.Split(',');
        public bool isEnabledByUser => Posicion?.Length == 2;
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get; private set; }

        public void Start()
        {
            // The status goes straight to Running with no Initializing step, and lastData stays at
            // the UNITY_UBICACION position read at Start.
            if (!isEnabledByUser) { status = LocationServiceStatus.Failed; return; }
            lastData = new LocationInfo
            {
                latitude = float.Parse(Posicion[0], CultureInfo.InvariantCulture),
                longitude = float.Parse(Posicion[1], CultureInfo.InvariantCulture),
                timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            status = LocationServiceStatus.Running;
        }
        public void Stop() => status = LocationServiceStatus.Stopped;
    }

    public static class Input
    {
        public static LocationService location { get; } = new LocationService();
    }

    public static class Resources
    {
        /// <summary>
        /// Unloads nothing and returns a new operation.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    /// <summary>JsonUtility sobre Newtonsoft.Json: los campos públicos (o [SerializeField]) de clases [Serializable].</summary>
    public static class JsonUtility
    {
        class SoloCampos : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type tipo)
            {
                var campos = new List<MemberInfo>();
                for (var t = tipo; t != null && t != typeof(object); t = t.BaseType)
                    campos.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))));
                return campos;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }

        static readonly JsonSerializerSettings ajustes = new JsonSerializerSettings
        {
            ContractResolver = new SoloCampos(),
            Culture = CultureInfo.InvariantCulture,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        };

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            try { return JsonConvert.DeserializeObject<T>(json, ajustes); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, ajustes);
    }

    /// <summary>Clases de Java de Android: fuera de Android no existen.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) => throw new NotSupportedException("Android no está disponible: " + className);
        public T GetStatic<T>(string fieldName) => throw new NotSupportedException("Android no está disponible");
        public T Call<T>(string methodName, params object[] args) => throw new NotSupportedException("Android no está disponible");
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Los scripts solo importan el espacio de nombres; no cargan escenas.</summary>
    public static class SceneManager { }
}
