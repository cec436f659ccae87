using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Cámara para una etapa de la instalación (antes, durante o después): muestra la cámara, toma hasta cinco fotos,
/// las guarda como archivos en la carpeta de la app y las muestra por un atlas con un rectángulo UV por foto.
/// </summary>
public class ScriptFotosNativo : MonoBehaviour
{
    public const int MaximoFotos = 5;

    public string Etapa;
    public RawImage ImagenCamara;
    public Button BotonCaptura;
    public RawImage[] ImagenesAsignar;
    public Texture2D TexturaDefault;

    public List<Texture2D> FotosGuardadas = new List<Texture2D>();
    public List<string> RutasGuardadas = new List<string>();
    public Texture2D TexturaAtlas;
    public Rect[] CoordenadasAtlas;
    public Texture2D texturaAuxiliar;

    WebCamTexture camara;
    /// <summary>
    /// Maps each saved texture to its file, so a photo's path can still be found after list
    /// positions shift.
    /// </summary>
    readonly Dictionary<Texture2D, string> rutaDeFoto = new Dictionary<Texture2D, string>();

    void Awake()
    {
        camara = new WebCamTexture();
        texturaAuxiliar = new Texture2D(1, 1);
        TexturaAtlas = new Texture2D(1, 1);
        TexturaAtlas.name = "Atlas " + Etapa;
        CoordenadasAtlas = new Rect[0];
    }

    public void IniciarCamara()
    {
        ImagenCamara.texture = camara;
        camara.Play();
    }

    public void DetenerCamara()
    {
        camara.Stop();
    }

    /// <summary>
    /// Toma una foto de la cámara; si guardar, la escribe como archivo y la agrega a las fotos de la etapa.
    /// </summary>
    public void TomarFoto(bool guardar)
    {
        // Captures are ignored while the camera is stopped or once five photos are kept.
        if (!camara.isPlaying || FotosGuardadas.Count >= MaximoFotos)
            return;
        Texture2D foto = new Texture2D(camara.width, camara.height);
        foto.SetPixels32(camara.GetPixels32());
        foto.Apply();
        // A capture that is not kept is destroyed at once so its texture is not left allocated.
        if (!guardar)
        {
            Destroy(foto);
            return;
        }
        // The tick count in the file name keeps photos of the same stage from overwriting each
        // other.
        string ruta = Path.Combine(Application.persistentDataPath, "foto_" + Etapa + "_" + System.DateTime.Now.Ticks + ".jpg");
        File.WriteAllBytes(ruta, foto.EncodeToJPG());
        rutaDeFoto[foto] = ruta;
        FotosGuardadas.Add(foto);
        RecalcularAtlas();
        BotonCaptura.interactable = FotosGuardadas.Count < MaximoFotos;
    }

    /// <summary>
    /// Borra la foto, su textura y su archivo.
    /// </summary>
    public void BorrarFoto(int indice)
    {
        // The index is a position in FotosGuardadas, which is also the slot order shown in the
        // atlas.
        Texture2D foto = FotosGuardadas[indice];
        File.Delete(rutaDeFoto[foto]);
        rutaDeFoto.Remove(foto);
        FotosGuardadas.RemoveAt(indice);
        Destroy(foto);
        RecalcularAtlas();
    }

    /// <summary>
    /// Vuelve a empacar las fotos guardadas en el atlas, deja las rutas en el mismo orden y las muestra.
    /// </summary>
    public void RecalcularAtlas()
    {
        RutasGuardadas.Clear();
        foreach (Texture2D foto in FotosGuardadas)
        {
            RutasGuardadas.Add(rutaDeFoto[foto]);
        }
        // PackTextures returns one UV rect per input, in input order, so CoordenadasAtlas[i] and
        // RutasGuardadas[i] both describe FotosGuardadas[i]. Padding is 0 and the atlas side is
        // capped at 4096.
        CoordenadasAtlas = TexturaAtlas.PackTextures(FotosGuardadas.ToArray(), 0, 4096);
        for (int i = 0; i < ImagenesAsignar.Length; i++)
        {
            // Slots with no photo go back to the default texture, shown whole with the full UV
            // rect.
            ImagenesAsignar[i].texture = i < FotosGuardadas.Count ? TexturaAtlas : TexturaDefault;
            ImagenesAsignar[i].uvRect = i < FotosGuardadas.Count ? CoordenadasAtlas[i] : new Rect(0, 0, 1, 1);
        }
        BotonCaptura.interactable = FotosGuardadas.Count < MaximoFotos;
    }
}
