using UnityEngine;
using UnityEngine.UI;

public class ReferenciaProducto : MonoBehaviour
{
    public Text TextoTitulo,TextoTipo,TextoMedidaGrupo,TextoLinea,Descripcion,textoAgregadoPor;//Textos adicionales para descripción y las materias primas hijas.
    public Image Linea,ImagenFlecha,IconoAgregadoPor;
    public Toggle Togle;
    public LayoutElement elementoLayout;
    public Productos ProductoAsociado;
    public float TamanioInicialLayout;//Tamaño inicial del Layout

    public void ActivarDesactivarPanel(GameObject objetoPanel)
    {
        objetoPanel.SetActive(!objetoPanel.activeInHierarchy);
        var escala = ImagenFlecha.transform.localScale;
        // Negating y flips the arrow on every call, keeping it in step with the panel toggle.
        escala.y *= -1;
        ImagenFlecha.transform.localScale = escala;
        //consultar y cambiar altura del objeto
        elementoLayout.preferredHeight = elementoLayout.preferredHeight > 100 ? 100 : TamanioInicialLayout;//100 para desplegar y replegar
    }
    public void ActivarDesactivarPanelProducto(GameObject objetoPanel)
    {
        objetoPanel.SetActive(!objetoPanel.activeInHierarchy);
        var escala = ImagenFlecha.transform.localScale;
        escala.y *= -1;
        ImagenFlecha.transform.localScale = escala;
        //consultar y cambiar altura del objeto
        elementoLayout.preferredHeight = elementoLayout.preferredHeight > 150 ? 150 : TamanioInicialLayout;//150 para desplegar y replegar
    }
}
