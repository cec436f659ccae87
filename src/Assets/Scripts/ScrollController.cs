using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Selector de hora o minuto: la opción que queda seleccionada según la posición del scroll. El contenido lleva
/// un espacio antes y otro después de las opciones, así que la opción i es el hijo i + 1.
/// </summary>
public class ScrollController : MonoBehaviour
{
    public ScrollRect EsteScroll;
    public int IndiceHijoActivo;

    void Update()
    {
        int opciones = EsteScroll.content.childCount - 2;
        if (opciones <= 0)
            return;
        IndiceHijoActivo = Mathf.Clamp((int)Mathf.Round((1 - EsteScroll.verticalNormalizedPosition) * (opciones - 1)), 0, opciones - 1);
    }
}
