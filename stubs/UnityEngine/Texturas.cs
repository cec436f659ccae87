// Sustituto de Unity: texturas. Texture2D decodifica con StbImageSharp y codifica con StbImageWriteSharp;
// WebCamTexture reproduce como cámara el archivo de imagen (PNG/JPEG) que nombra el ajuste UNITY_CAMARA.
// Los píxeles se guardan como en Unity: la primera fila es la de abajo.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        internal Color32[] pixeles;

        public Texture2D(int width, int height) => Redimensionar(width, height, Color.white);
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        void Redimensionar(int ancho, int alto, Color32 color)
        {
            width = ancho; height = alto;
            pixeles = new Color32[ancho * alto];
            for (int i = 0; i < pixeles.Length; i++) pixeles[i] = color;
        }

        public static Texture2D whiteTexture => new Texture2D(4, 4);

        /// <summary>Carga un PNG o JPEG. Si los datos no son una imagen, la textura queda de 8x8 y devuelve false.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult imagen;
            try { imagen = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { imagen = null; }
            if (imagen == null)
            {
                Redimensionar(8, 8, new Color32(255, 0, 255, 255));
                return false;
            }
            width = imagen.Width; height = imagen.Height;
            pixeles = new Color32[width * height];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixeles[y * width + x] = new Color32(imagen.Data[i], imagen.Data[i + 1], imagen.Data[i + 2], imagen.Data[i + 3]);
                }
            return true;
        }

        public Color32[] GetPixels32() => (Color32[])pixeles.Clone();
        public void SetPixels32(Color32[] colors) => pixeles = (Color32[])colors.Clone();
        public Color GetPixel(int x, int y) => pixeles[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color color) => pixeles[y * width + x] = color;
        public void Apply() { }
        public bool Resize(int width, int height) { Redimensionar(width, height, Color.clear); return true; }

        byte[] Filas()
        {
            var datos = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = pixeles[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    datos[i] = c.r; datos[i + 1] = c.g; datos[i + 2] = c.b; datos[i + 3] = c.a;
                }
            return datos;
        }

        public byte[] EncodeToPNG()
        {
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(Filas(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            using var ms = new MemoryStream();
            new ImageWriter().WriteJpg(Filas(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }

        /// <summary>Empaca las texturas en esta, una junto a otra en una fila, y devuelve el rectángulo UV de cada una.</summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            int ancho = 0, alto = 1;
            foreach (var t in textures) { ancho += t.width + padding; alto = Math.Max(alto, t.height); }
            ancho = Math.Max(1, ancho - padding);
            Redimensionar(ancho, alto, Color.clear);
            var rects = new Rect[textures.Length];
            int x0 = 0;
            for (int k = 0; k < textures.Length; k++)
            {
                var t = textures[k];
                for (int y = 0; y < t.height; y++)
                    for (int x = 0; x < t.width; x++)
                        pixeles[y * ancho + x0 + x] = t.pixeles[y * t.width + x];
                rects[k] = new Rect((float)x0 / ancho, 0, (float)t.width / ancho, (float)t.height / alto);
                x0 += t.width + padding;
            }
            return rects;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    /// <summary>La cámara del dispositivo: reproduce el archivo de imagen que nombra el ajuste UNITY_CAMARA.
    /// Sin imagen no hay cámara: la textura se queda en 16x16, como una cámara que no arranca.</summary>
    public class WebCamTexture : Texture
    {
        readonly Texture2D cuadro = new Texture2D(16, 16);

        public bool isPlaying { get; private set; }
        public bool videoVerticallyMirrored => false;
        public string deviceName { get; set; } = "Camara";
        public override int width => cuadro.width;
        public override int height => cuadro.height;

        public void Play()
        {
            var archivo = Environment.GetEnvironmentVariable("UNITY_CAMARA");
            if (!string.IsNullOrEmpty(archivo) && File.Exists(archivo)) cuadro.LoadImage(File.ReadAllBytes(archivo));
            isPlaying = true;
        }
        public void Stop() => isPlaying = false;
        public void Pause() => isPlaying = false;
        public Color32[] GetPixels32() => cuadro.GetPixels32();
    }
}
