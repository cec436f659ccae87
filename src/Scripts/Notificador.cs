using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Notificaciones push con OneSignal: conoce el id de este dispositivo, manda mensajes con datos adicionales
/// a otro dispositivo y entrega la notificación abierta al RecibirNotificacion de la escena.
/// </summary>
public class Notificador : MonoBehaviour
{
    public string Id_dispositivo;

    void Awake()
    {
        OneSignal.StartInit("ONESIGNAL_APP_ID_PLACEHOLDER")
            .HandleNotificationOpened(NotificacionAbierta)
            .EndInit();
        OneSignal.IdsAvailable((idJugador, tokenPush) => Id_dispositivo = idJugador);
    }

    /// <summary>
    /// Manda el mensaje al dispositivo; datosAdicionales son los campos JSON de los datos ("id": …, "tipo": …).
    /// </summary>
    public void EnviarNotificacion(string idDispositivo, string mensaje, string datosAdicionales)
    {
        Dictionary<string, object> notificacion = new Dictionary<string, object>();
        notificacion["contents"] = new Dictionary<string, object> { { "en", mensaje } };
        notificacion["include_player_ids"] = new List<object> { idDispositivo };
        notificacion["data"] = OneSignalPush.MiniJSON.Json.Deserialize("{" + datosAdicionales + "}");
        OneSignal.PostNotification(notificacion,
            respuesta => Debug.Log("Notificación enviada a " + idDispositivo),
            respuesta => Debug.Log("No se pudo enviar la notificación a " + idDispositivo));
    }

    void NotificacionAbierta(OSNotificationOpenedResult resultado)
    {
        GestorInstalaciones gestor = FindObjectOfType<GestorInstalaciones>();
        AdminInstalador admin = FindObjectOfType<AdminInstalador>();
        if (admin != null)
            admin.RecibirNotificacion(resultado);
        else if (gestor != null)
            gestor.RecibirNotificacion(resultado);
    }
}
