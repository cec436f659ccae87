using UnityEngine;

/// <summary>
/// Partida de una factura en la lista de productos.
/// </summary>
public class InstanciasProductos : MonoBehaviour
{
    /// <summary>
    /// Position of this entry within the product list it belongs to.
    /// </summary>
    public int IndiceLista;
    public PartidasProductosFactura PPF;
}
