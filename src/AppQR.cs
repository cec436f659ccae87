using System;
using UnityEngine;
using ZXing;
using UnityEngine.UI;

/// <summary>
/// Clase que gestiona la aplicación QR
/// </summary>
public class AppQR : MonoBehaviour
{

    WebCamTexture camTexture;
    Rect screenRect;
    bool LeyendoQR;

    public RawImage ImagenRaw;

    /// <summary>
    /// Inicialización
    /// </summary>
    void Start()
    {
  
        screenRect = new Rect(0, 0, Screen.width, Screen.height);
        // The texture has no device name, so it uses the default camera.
        camTexture = new WebCamTexture();
        ImagenRaw.texture = camTexture;
        LeyendoQR = false;
    }


    /// <summary>
    /// Comienza la aplicación de lectura de qr
    /// </summary>
    public void ComenzarEscanerQR()
    {
        camTexture.Play();
        // The flag is set only after Play, so Update never reads before the camera starts.
        LeyendoQR = true;
    }

    /// <summary>
    /// Update está constantemente recogiendo datos de la lectura del qr de la cámara
    /// </summary>
    void Update()
    {
        // Si no se está leyendo el qr entonces no hagas nada
        if (!LeyendoQR)
            return;


        // A failed decode on one frame is only logged, so scanning carries on with the next frame.
        try
        {
            // Obtén el texto en un objeto Result
            IBarcodeReader barcodeReader = new BarcodeReader();
            // The pixel buffer is copied and decoded on every frame while reading, and a new
            // reader is built each time.
            var result = barcodeReader.Decode(camTexture.GetPixels32(), camTexture.width, camTexture.height);

            // Si no está vacío, mostrar el texto leído.
            if (result != null)
            {
                Debug.Log("DECODED TEXT FROM QR: " + result.Text);
            }
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }

    }
}
