using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Elemento del catálogo de los filtros de productos.
/// </summary>
public class ScriptTipoProducto : MonoBehaviour
{
    /// <summary>
    /// Product type this catalog filter entry stands for.
    /// </summary>
    public ConsultadorProductos.EnumTiposProductos TipoProducto;
    public string Id_Clave;
    public Text TextoToggle;
}
