/*
 * Looks up a typed address with Google's geocoding service. BuscarDireccion starts a coroutine
 * that sends the escaped text, parses the JSON into Direcciones and clears earlier ScriptBotones
 * under PadreResultados. The result count then decides the outcome: zero shows a message, one is
 * stored at once, and several become buttons.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Pantalla de la dirección del cliente: busca la dirección escrita con el servicio de geocodificación,
/// lista los resultados como botones (ScriptBotones) y guarda las coordenadas y la dirección del elegido.
/// </summary>
public class Administrador : MonoBehaviour
{
    const string ServicioGeocodificacion = "https://maps.googleapis.com/maps/api/geocode/json?address=";

    public ViewsManager ViewManager;
    public InputField BusquedaDirecciones;
    public float LatitudObjetivo;
    public float LongitudObjetivo;
    public string direccionEncontrada;

    [Header("Resultados de la búsqueda")]
    public GameObject PrefabResultado;
    public Transform PadreResultados;
    public Text TextoInformacion;

    /// <summary>
    /// Busca la dirección; con un solo resultado lo elige, con varios los lista para elegir.
    /// </summary>
    public void BuscarDireccion(string direccion)
    {
        // Whitespace-only text returns before any request, so earlier results stay on screen.
        if (string.IsNullOrEmpty(direccion.Trim()))
            return;
        StartCoroutine(RutinaBuscarDireccion(direccion));
    }

    IEnumerator RutinaBuscarDireccion(string direccion)
    {
        using UnityWebRequest www = UnityWebRequest.Get(ServicioGeocodificacion + System.Uri.EscapeDataString(direccion));
        yield return www.SendWebRequest();
        // On an error only a log is written. The previous buttons and target values stay as they
        // were, because clearing happens later.
        if (www.error != null)
        {
            Debug.Log(www.error);
            yield break;
        }
        Direcciones resultado = JsonUtility.FromJson<Direcciones>(www.downloadHandler.text);
        // Passing true also removes inactive result buttons; Destroy takes effect at the end of
        // the frame.
        foreach (ScriptBotones boton in PadreResultados.GetComponentsInChildren<ScriptBotones>(true))
        {
            Destroy(boton.gameObject);
        }
        if (resultado.results == null || resultado.results.Length == 0)
        {
            TextoInformacion.text = "No se encontró la dirección";
            yield break;
        }
        // A single match is chosen directly: the search field is overwritten with the formatted
        // address and no button is made.
        if (resultado.results.Length == 1)
        {
            Location ubicacion = resultado.results[0].geometry.location;
            LatitudObjetivo = ubicacion.lat;
            LongitudObjetivo = ubicacion.lng;
            direccionEncontrada = resultado.results[0].formatted_address;
            BusquedaDirecciones.text = direccionEncontrada;
            TextoInformacion.text = direccionEncontrada;
            yield break;
        }
        // With several matches nothing is chosen yet; LatitudObjetivo and LongitudObjetivo keep
        // their old values.
        foreach (Results encontrado in resultado.results)
        {
            ScriptBotones boton = Instantiate(PrefabResultado, PadreResultados, false).GetComponent<ScriptBotones>();
            boton.Latitud = encontrado.geometry.location.lat;
            boton.Longitud = encontrado.geometry.location.lng;
            boton.Direccion = encontrado.formatted_address;
            boton.GetComponentInChildren<Text>().text = encontrado.formatted_address;
        }
        // For example, three matches give "3 direcciones encontradas".
        TextoInformacion.text = resultado.results.Length + " direcciones encontradas";
    }

    /// <summary>
    /// This and the next two methods do the same thing: they show the button's Direccion in
    /// TextoInformacion.
    /// </summary>
    public void MostrarInfoProducto(ScriptBotones boton)
    {
        TextoInformacion.text = boton.Direccion;
    }

    public void MostrarListaInstaladores(ScriptBotones boton)
    {
        TextoInformacion.text = boton.Direccion;
    }

    public void MostrarInfoInstalador(ScriptBotones boton)
    {
        TextoInformacion.text = boton.Direccion;
    }
}
