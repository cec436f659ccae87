using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace PluginImagenes
{
    /// <summary>
    /// Descarga fotos por su dirección en texturas, muestra el avance y las empaca en un atlas
    /// con un rectángulo UV por foto.
    /// </summary>
    public class ManagerFotos : MonoBehaviour
    {
        public delegate void EventoFotos();
        /// <summary>Se lanza cuando terminan todas las descargas pedidas con DescargarFotos.</summary>
        public static event EventoFotos ImagenesDescargadas;

        /// <summary>
        /// DescargarFotos fills these in order. A texture's index is the order its address was
        /// requested.
        /// </summary>
        public Texture2D[] TexturasBase;
        public Texture2D TexturaAtlas;
        public Rect[] CoordenadasUV;
        public Text progressText;

        int siguienteTextura;
        int descargasPendientes;

        /// <summary>
        /// Crea las texturas donde se cargan las fotos.
        /// </summary>
        public void CrearArregloTexturas(int cantidad)
        {
            TexturasBase = new Texture2D[cantidad];
            for (int i = 0; i < cantidad; i++)
            {
                // These 1x1 placeholders only hold a slot. LoadImage resizes each one to the
                // downloaded photo.
                TexturasBase[i] = new Texture2D(1, 1);
            }
            siguienteTextura = 0;
        }

        /// <summary>
        /// Deja las texturas vacías para una nueva descarga.
        /// </summary>
        public void LimpiarArregloTexturas()
        {
            for (int i = 0; i < TexturasBase.Length; i++)
            {
                TexturasBase[i].LoadImage(new byte[1]);
            }
            // Resetting the counters makes the next DescargarFotos start again at texture 0.
            siguienteTextura = 0;
            descargasPendientes = 0;
        }

        /// <summary>
        /// Descarga una foto en la siguiente textura; al terminar todas las pedidas lanza ImagenesDescargadas.
        /// </summary>
        public void DescargarFotos(string direccion)
        {
            // Once every texture is in use, further addresses are ignored without any notice.
            if (siguienteTextura >= TexturasBase.Length)
                return;
            // The count goes up before the coroutine starts, so ImagenesDescargadas fires once,
            // after the last pending download.
            descargasPendientes++;
            StartCoroutine(Descargar(direccion, TexturasBase[siguienteTextura++], true));
        }

        /// <summary>
        /// Descarga las fotos una por una; tras cada una las empaca todas en el TexturaAtlas de esta descarga y lanza el evento.
        /// </summary>
        public void DescargaFotosConAtlas(string[] direcciones, UnityEvent alTerminar)
        {
            StartCoroutine(DescargarAtlas(direcciones, alTerminar));
        }

        IEnumerator DescargarAtlas(string[] direcciones, UnityEvent alTerminar)
        {
            // A larger existing array is reused. Textures past direcciones.Length are left out of
            // the atlas.
            if (TexturasBase == null || TexturasBase.Length < direcciones.Length)
                CrearArregloTexturas(direcciones.Length);
            LimpiarArregloTexturas();
            List<Texture2D> descargadas = new List<Texture2D>();
            for (int i = 0; i < direcciones.Length; i++)
            {
                // All slots are listed from the start, so each pass also packs the textures not
                // yet downloaded. CoordenadasUV[i] always matches direcciones[i].
                descargadas.Add(TexturasBase[i]);
            }
            // Every call packs into a new atlas rather than the previous one.
            TexturaAtlas = new Texture2D(1, 1);
            TexturaAtlas.name = "Atlas";
            for (int i = 0; i < direcciones.Length; i++)
            {
                // With avisar false, this neither touches descargasPendientes nor raises
                // ImagenesDescargadas.
                yield return Descargar(direcciones[i], TexturasBase[i], false);
                // Padding is 0 and the size limit is 4096. Photos that do not fit are scaled down
                // in the atlas.
                CoordenadasUV = TexturaAtlas.PackTextures(descargadas.ToArray(), 0, 4096);
                // This runs once per photo, so three addresses mean three calls.
                alTerminar.Invoke();
            }
        }

        IEnumerator Descargar(string direccion, Texture2D destino, bool avisar)
        {
            using UnityWebRequest www = UnityWebRequest.Get(direccion);
            UnityWebRequestAsyncOperation operacion = www.SendWebRequest();
            while (!operacion.isDone)
            {
                if (progressText != null)
                    progressText.text = (int)(www.downloadProgress * 100) + "%";
                yield return null;
            }
            if (progressText != null)
                progressText.text = "100%";
            if (www.error == null)
                destino.LoadImage(www.downloadHandler.data);
            else
                Debug.Log("No se pudo descargar " + direccion + ": " + www.error);
            // Thanks to the short circuit, the counter only goes down for downloads started by
            // DescargarFotos.
            if (avisar && --descargasPendientes == 0 && ImagenesDescargadas != null)
                ImagenesDescargadas();
        }
    }
}
