using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Un grupo de productos con los instaladores que pueden instalarlo.
/// </summary>
public class InstanciaElementosInstaladores : MonoBehaviour
{
    public InputField NombreInstalacion;
    public Text ProductosColumna1, ProductosColumna2;
    public LayoutElement ElementoLayout;
    public Button BotonVerProductos, BotonVerInstaladores;
    public bool Agendado;
    public List<PosibleInstalador> InstaladoresDeEstaInstalacion;
    public Productos[] ProductosDeEstaInstalacion;
    public Instalaciones ReferenciaInstalaciones;
}
