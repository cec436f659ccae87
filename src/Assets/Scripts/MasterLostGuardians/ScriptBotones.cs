/*
 * Button handlers that forward UI clicks to a shared Administrador, passing this component with
 * its latitude, longitude and address fields, or to ScriptInstaladores for photo downloads.
 */
using UnityEngine;

public class ScriptBotones : MonoBehaviour
{
    [HideInInspector]
    public float Latitud;
    [HideInInspector]
    public float Longitud;
    [HideInInspector]
    public string Direccion;

    [HideInInspector]
    public Administrador Admin;
    ScriptInstaladores S_Instaladores;


    /// <summary>
    /// References are looked up in the scene only when not already set, so an Admin assigned by
    /// another script is kept; every handler needs this to have run first.
    /// </summary>
    void Start()
    {
        if(Admin == null)
            Admin = FindObjectOfType<Administrador>();
        if (S_Instaladores == null)
            S_Instaladores = FindObjectOfType<ScriptInstaladores>();
    }

    public void BuscarUbicacionEnMapa()
    {
        Admin.BuscarDireccion(Direccion);
    }

    public void VerInfoProducto()
    {
        Admin.MostrarInfoProducto(this);
    }

    public void VerListaInstaladores()
    {
        Admin.MostrarListaInstaladores(this);
    }

    public void VerInfoInstalador()
    {
        Admin.MostrarInfoInstalador(this);
    }

    public void VerPopUpInstalador()
    {
        Admin.ViewManager.showPopUp(3);
    }

    public void DescargarFotos()
    {
        S_Instaladores.DescargarFotosInstalador();
    }
}
