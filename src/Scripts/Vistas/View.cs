using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Navegación entre pantallas: activeView es la pantalla hija a la vista (las demás siguen activas, fuera de la vista,
/// salvo las que se quitan con RemoveIndex), una pila de pantallas anteriores y una pantalla de bloqueo con mensaje
/// mientras se espera una respuesta.
/// </summary>
public class View : MonoBehaviour
{
    public delegate void EventoNavegacion();
    /// <summary>Se lanza al avanzar a otra pantalla.</summary>
    public static event EventoNavegacion InicioTransicion;
    /// <summary>Se lanza al regresar a la pantalla anterior.</summary>
    public static event EventoNavegacion InicioRegreso;

    public GameObject[] childrenViews;
    public int activeView;
    public List<int> PantallasAtras = new List<int>();
    public Button BotonAtras;
    public bool EnTransicion;
    public float DuracionTransicion = 0.3f;

    [Header("Pantalla de bloqueo")]
    public GameObject PantallaBloqueo;
    public Text TextoBloqueo;

    /// <summary>
    /// Avanza a la pantalla con transición.
    /// </summary>
    public void goToIndex(int indice)
    {
        Avanzar(indice, true);
    }

    /// <summary>
    /// Avanza a la pantalla sin transición.
    /// </summary>
    public void goToIndexNoMov(int indice)
    {
        Avanzar(indice, false);
    }

    /// <summary>
    /// Muestra la pantalla encima de la actual, que sigue visible debajo.
    /// </summary>
    public void goToIndexOverlay(int indice)
    {
        Avanzar(indice, false);
    }

    /// <summary>
    /// Avanza a la pantalla moviendo las dos pantallas (la que sale y la que entra).
    /// </summary>
    public void goToIndex2Screens(int indice)
    {
        Avanzar(indice, true);
    }

    void Avanzar(int indice, bool conTransicion)
    {
        if (indice == activeView)
            return;
        PantallasAtras.Add(activeView);
        childrenViews[indice].SetActive(true);
        activeView = indice;
        if (conTransicion)
        {
            EnTransicion = true;
            Invoke("TerminarTransicion", DuracionTransicion);
        }
        ActualizarBotonAtras();
        if (InicioTransicion != null)
            InicioTransicion();
    }

    void TerminarTransicion()
    {
        EnTransicion = false;
    }

    /// <summary>
    /// Regresa a la última pantalla de la pila.
    /// </summary>
    public void goBack()
    {
        if (PantallasAtras.Count == 0)
            return;
        Regresar(PantallasAtras[PantallasAtras.Count - 1]);
    }

    /// <summary>
    /// Regresa a la pantalla indicada, quitando de la pila las que estaban después de ella.
    /// </summary>
    public void goBackTo(int indice)
    {
        Regresar(indice);
    }

    void Regresar(int indice)
    {
        if (InicioRegreso != null)
            InicioRegreso();
        int posicion = PantallasAtras.LastIndexOf(indice);
        PantallasAtras.RemoveRange(posicion < 0 ? 0 : posicion, PantallasAtras.Count - (posicion < 0 ? 0 : posicion));
        childrenViews[indice].SetActive(true);
        activeView = indice;
        ActualizarBotonAtras();
    }

    /// <summary>
    /// Quita la pantalla de la pila y la oculta, para que regresar no pase por ella.
    /// </summary>
    public void RemoveIndex(int indice)
    {
        PantallasAtras.Remove(indice);
        if (indice != activeView)
            childrenViews[indice].SetActive(false);
        ActualizarBotonAtras();
    }

    /// <summary>
    /// Quita la pantalla de la pila y la oculta.
    /// </summary>
    public void RemoveScreen(int indice)
    {
        RemoveIndex(indice);
    }

    public void ActivarPantallaBloqueo(string mensaje)
    {
        TextoBloqueo.text = mensaje;
        PantallaBloqueo.SetActive(true);
    }

    public void DesactivarPantallaBloqueo()
    {
        PantallaBloqueo.SetActive(false);
    }

    void ActualizarBotonAtras()
    {
        if (BotonAtras != null)
            BotonAtras.gameObject.SetActive(PantallasAtras.Count > 0);
    }
}
