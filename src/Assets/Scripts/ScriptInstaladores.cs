/*
 * Fills an installer's five-slot photo gallery and offers scheduling and calling. Start finds the
 * scene's photo manager and notifier, and sizes both the texture buffer and the link array to
 * five. Callers then set EnlacesFotos and request downloads, and the manager's static completion
 * event copies the textures into the RawImages by index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PluginImagenes;
using System.Diagnostics;

public class ScriptInstaladores : MonoBehaviour {

    private ManagerFotos ManejadorFotos;
    private Notificador ScriptNotificaciones;

    public string[] EnlacesFotos; //Descargar fotos del instalador

    public RawImage[] ImagenesFotos; //Siempre son 5
    public Text NombreUsuario;
    public Text LabelNombreInstalador;
    public Text LabelCalificacion;

    public string NumeroContacto;

    // Use this for initialization
    void Start () {

        ManejadorFotos = FindObjectOfType<ManagerFotos>();
        ScriptNotificaciones = FindObjectOfType<Notificador>();

        ManejadorFotos.CrearArregloTexturas(5);
        // Replaces any links assigned in the inspector, so links must be set after Start runs.
        EnlacesFotos = new string[5];

    }

    void OnEnable()
    {
        ManagerFotos.ImagenesDescargadas += PoblarGaleriaInstalador;
    }

    void OnDisable()
    {
        // The event is static, so unsubscribing stops a disabled object from still receiving
        // gallery updates.
        ManagerFotos.ImagenesDescargadas -= PoblarGaleriaInstalador;
    }

    public void DescargarFotosInstalador()
    {
        ManejadorFotos.LimpiarArregloTexturas();
        for (int i = 0; i < EnlacesFotos.Length; i++)
        {
            ManejadorFotos.DescargarFotos(EnlacesFotos[i]);
        }
    }

    public void PoblarGaleriaInstalador() {
        UnityEngine.Debug.Log("Termino de descargar imagenes");
        for(int i = 0; i < EnlacesFotos.Length; i++)
        {
            // Indexes by link count, so ImagenesFotos needs at least as many entries as
            // EnlacesFotos.
            ImagenesFotos[i].texture = ManejadorFotos.TexturasBase[i];
        }
    }

    public void AgendarInstalador(string ClaveInstalador, string IdDispositivo) {
        ScriptNotificaciones.EnviarNotificacion(IdDispositivo, NombreUsuario.text+" te ha enviado una solicitud de instalacion", String.Empty);
    }

    public void LlamarInstalador() {
        // The tel: scheme asks the platform to open its dialer.
        Application.OpenURL("tel:"+NumeroContacto);
    }
}
