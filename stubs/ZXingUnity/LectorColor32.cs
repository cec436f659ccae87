// Adaptador del enlace de ZXing para Unity (no está en el paquete ZXing.Net): un BarcodeReader que lee los
// píxeles Color32 de una textura de Unity y se los pasa a ZXing.Net.
using UnityEngine;

namespace ZXing
{
    public class BarcodeReader : BarcodeReaderGeneric, IBarcodeReader { }

    public static class LectorColor32
    {
        /// <summary>Decodifica los píxeles de una textura de Unity (la primera fila es la de abajo).</summary>
        public static Result Decode(this IBarcodeReader lector, Color32[] pixeles, int ancho, int alto)
        {
            var rgba = new byte[ancho * alto * 4];
            for (int y = 0; y < alto; y++)
                for (int x = 0; x < ancho; x++)
                {
                    var c = pixeles[(alto - 1 - y) * ancho + x];
                    int i = (y * ancho + x) * 4;
                    rgba[i] = c.r; rgba[i + 1] = c.g; rgba[i + 2] = c.b; rgba[i + 3] = c.a;
                }
            return lector.Decode(new RGBLuminanceSource(rgba, ancho, alto, RGBLuminanceSource.BitmapFormat.RGBA32));
        }
    }
}
