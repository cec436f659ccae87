using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Selector de hora o minuto: el hijo del contenido del scroll que queda seleccionado según su posición.
/// </summary>
public class ScrollController : MonoBehaviour
{
    public ScrollRect EsteScroll;
    public int IndiceHijoActivo;

    void Update()
    {
        int hijos = EsteScroll.content.childCount;
        if (hijos == 0)
            return;
        IndiceHijoActivo = Mathf.Clamp((int)Mathf.Round((1 - EsteScroll.verticalNormalizedPosition) * (hijos - 1)), 0, hijos - 1);
    }
}
