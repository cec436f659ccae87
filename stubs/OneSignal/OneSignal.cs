// Sustituto del SDK de OneSignal para Unity (notificaciones push): una pequeña versión que funciona.
// Cada instalación de la app es un dispositivo con un id guardado en su carpeta de datos. PostNotification manda
// la notificación al servicio de push (la dirección de OneSignal, que UnityWebRequest dirige al reemplazo local
// de esta máquina); el dispositivo pregunta cada dos segundos por las suyas y, al llegar, la abre: llama al
// manejador de notificaciones abiertas de la app con sus datos adicionales.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class OSNotificationPayload
{
    public string notificationID;
    public string title;
    public string body;
    public Dictionary<string, object> additionalData = new Dictionary<string, object>();
}

public class OSNotification
{
    public bool isAppInFocus;
    public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action = new OSNotificationAction();
    public OSNotification notification = new OSNotification();
}

public class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public delegate void IdsAvailableCallback(string playerID, string pushToken);
    public delegate void OnPostNotificationSuccess(Dictionary<string, object> response);
    public delegate void OnPostNotificationFailure(Dictionary<string, object> response);

    const string Servicio = "https://onesignal.com/api/v1/";
    static NotificationOpened alAbrir;
    static Receptor receptor;

    public class UnityBuilder
    {
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate)
        {
            alAbrir = inNotificationOpenedDelegate;
            return this;
        }

        public void EndInit()
        {
            if (receptor) return;
            receptor = new GameObject("OneSignal").AddComponent<Receptor>();
        }
    }

    /// <summary>
    /// The app id is ignored, while OneSignal uses it to register the device with that app.
    /// </summary>
    public static UnityBuilder StartInit(string appID) => new UnityBuilder();

    /// <summary>El id de este dispositivo para el servicio de push.</summary>
    static string IdDispositivo
    {
        get
        {
            var archivo = Path.Combine(Application.persistentDataPath, "onesignal_id.txt");
            if (!File.Exists(archivo)) File.WriteAllText(archivo, Guid.NewGuid().ToString());
            return File.ReadAllText(archivo).Trim();
        }
    }

    /// <summary>
    /// The callback runs at once and gets the same locally stored id as both player id and push
    /// token, whereas OneSignal gives a player id from its servers and a push token from the
    /// platform's push service.
    /// </summary>
    public static void IdsAvailable(IdsAvailableCallback inIdsAvailableDelegate) => inIdsAvailableDelegate(IdDispositivo, IdDispositivo);

    public static void PostNotification(Dictionary<string, object> data, OnPostNotificationSuccess inOnPostNotificationSuccess, OnPostNotificationFailure inOnPostNotificationFailure)
    {
        if (!receptor) throw new InvalidOperationException("OneSignal no se ha iniciado (StartInit … EndInit)");
        receptor.StartCoroutine(receptor.Enviar(data, inOnPostNotificationSuccess, inOnPostNotificationFailure));
    }

    public static void PostNotification(Dictionary<string, object> data) => PostNotification(data, null, null);

    class Receptor : MonoBehaviour
    {
        IEnumerator Start()
        {
            while (true)
            {
                var www = UnityWebRequest.Get(Servicio + "players/" + IdDispositivo + "/notifications");
                yield return www.SendWebRequest();
                if (www.error == null)
                    foreach (var n in JArray.Parse(www.downloadHandler.text).OfType<JObject>())
                    {
                        var abierta = new OSNotificationOpenedResult();
                        abierta.notification.payload.notificationID = (string)n["id"];
                        abierta.notification.payload.body = (string)n["contents"]?["en"];
                        abierta.notification.payload.additionalData = n["data"] is JObject d ? OneSignalPush.MiniJSON.Json.Plano(d) as Dictionary<string, object> : new Dictionary<string, object>();
                        // Each notification fetched goes straight to the opened handler, with no
                        // title, action id or focus flag set, while OneSignal calls this handler
                        // only when the user opens a delivered notification.
                        alAbrir?.Invoke(abierta);
                    }
                yield return new WaitForSeconds(2);
            }
        }

        internal IEnumerator Enviar(Dictionary<string, object> data, OnPostNotificationSuccess exito, OnPostNotificationFailure fallo)
        {
            var www = new UnityWebRequest(Servicio + "notifications", "POST", new DownloadHandlerBuffer(),
                new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data))) { contentType = "application/json" });
            yield return www.SendWebRequest();
            var respuesta = www.downloadHandler.data == null ? new Dictionary<string, object>()
                : OneSignalPush.MiniJSON.Json.Deserialize(www.downloadHandler.text) as Dictionary<string, object> ?? new Dictionary<string, object>();
            if (www.error == null) exito?.Invoke(respuesta);
            else fallo?.Invoke(respuesta);
        }
    }
}

namespace OneSignalPush.MiniJSON
{
    /// <summary>El JSON del SDK: objetos como Dictionary&lt;string, object&gt;, arreglos como List&lt;object&gt;.</summary>
    public static class Json
    {
        public static object Deserialize(string json)
        {
            try { return Plano(JToken.Parse(json)); }
            catch (JsonException) { return null; }
        }

        public static string Serialize(object obj) => JsonConvert.SerializeObject(obj);

        internal static object Plano(JToken t) => t switch
        {
            JObject o => o.Properties().ToDictionary(p => p.Name, p => Plano(p.Value)),
            JArray a => a.Select(Plano).ToList(),
            JValue v => v.Value,
            _ => null
        };
    }
}
