using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vista por páginas (galería de fotos, páginas de los filtros): muestra la página n y marca su círculo.
/// </summary>
public class GalleryController : MonoBehaviour
{
    public RawImage[] ImagenesRaw;
    public Image[] CirculosReferencia;
    public Text[] imagenesCargando;
    public int imageCount;
    public RectTransform Contenido;
    public float AnchoPagina = 1080;
    public int PaginaActual;
    public Color ColorCirculoActivo = Color.white;
    public Color ColorCirculoInactivo = new Color(1, 1, 1, 0.4f);

    public void updatePage(int pagina)
    {
        PaginaActual = pagina;
        if (Contenido != null)
            Contenido.anchoredPosition = new Vector2(-pagina * AnchoPagina, Contenido.anchoredPosition.y);
        for (int i = 0; i < CirculosReferencia.Length; i++)
        {
            CirculosReferencia[i].color = i == pagina ? ColorCirculoActivo : ColorCirculoInactivo;
        }
    }
}
