using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

/// <summary>
/// Consulta a la API REST: manda sus cabeceras (nombre / valor) a DireccionAPI y, al llegar la respuesta,
/// la deja en Resultado y lanza el evento de éxito, el de error (con CasoDeError) o el de vacío.
/// </summary>
public class ConsultasAPI : MonoBehaviour
{
    [Header("Consulta")]
    public string DireccionAPI;
    public List<string> Cabeceras = new List<string>();
    public List<string> Valores = new List<string>();
    public ListaElementos[] Elementos;

    [Header("Respuesta")]
    public string Resultado;
    public int CasoDeError = -1;
    /// <summary>Los errores que puede responder la API, en el orden de los casos que leen los manejadores.</summary>
    public List<string> CasosDeError = new List<string>();
    public Texture2D texturaResultado;
    public UnityWebRequest wwwImagen;

    [Header("Eventos")]
    public UnityEvent EventoExito;
    public UnityEvent EventoError;
    public UnityEvent EventoVacio;

    public void AgregarCabecera(string nombre, string valor)
    {
        Cabeceras.Add(nombre);
        Valores.Add(valor);
    }

    /// <summary>
    /// Cambia el valor de una cabecera; si no existe la agrega.
    /// </summary>
    public void ReemplazarCabecera(string nombre, string valor)
    {
        // Cabeceras and Valores are matched by index.
        int indice = Cabeceras.IndexOf(nombre);
        if (indice < 0)
        {
            AgregarCabecera(nombre, valor);
            return;
        }
        // The lists can differ in length when edited in the inspector. Padding makes sure the
        // index exists before it is written.
        while (Valores.Count <= indice)
            Valores.Add(string.Empty);
        Valores[indice] = valor;
    }

    /// <summary>
    /// Consulta GET con las cabeceras.
    /// </summary>
    public void ConsultaConHeaders()
    {
        StartCoroutine(Consultar("GET", null, null));
    }

    /// <summary>
    /// Consulta POST con las cabeceras y un cuerpo JSON con un campo por cada elemento.
    /// </summary>
    public void ConsultaHeadersPost()
    {
        StartCoroutine(Consultar("POST", Encoding.UTF8.GetBytes(CuerpoElementos()), "application/json"));
    }

    /// <summary>
    /// Consulta POST con las cabeceras y el JSON dado como cuerpo.
    /// </summary>
    public void ConsultaHeadersYBody(string cuerpo)
    {
        StartCoroutine(Consultar("POST", Encoding.UTF8.GetBytes(cuerpo), "application/json"));
    }

    /// <summary>
    /// Consulta POST con las cabeceras y un cuerpo binario (una imagen).
    /// </summary>
    public void ConsultaHeadersYBody(byte[] cuerpo)
    {
        StartCoroutine(Consultar("POST", cuerpo, "application/octet-stream"));
    }

    /// <summary>
    /// Descarga la imagen de DireccionAPI en texturaResultado; wwwImagen guarda la petición (progreso y datos) hasta que la
    /// siguiente descarga la libera.
    /// </summary>
    public void ConsultaImagenHeadersPost()
    {
        texturaResultado = null;
        // A request that is still running is not disposed. Only the field stops pointing to it.
        if (wwwImagen != null && wwwImagen.isDone)
            wwwImagen.Dispose();
        // There is no using here because wwwImagen must outlive the coroutine so its progress and
        // data can be read.
        wwwImagen = new UnityWebRequest(DireccionAPI, "POST", new DownloadHandlerTexture(), null);
        PonerCabeceras(wwwImagen);
        StartCoroutine(Responder(wwwImagen, true));
    }

    IEnumerator Consultar(string metodo, byte[] cuerpo, string tipo)
    {
        UploadHandler subida = null;
        if (cuerpo != null)
        {
            subida = new UploadHandlerRaw(cuerpo);
            subida.contentType = tipo;
        }
        using UnityWebRequest www = new UnityWebRequest(DireccionAPI, metodo, new DownloadHandlerBuffer(), subida);
        PonerCabeceras(www);
        yield return Responder(www, false);
    }

    void PonerCabeceras(UnityWebRequest www)
    {
        for (int i = 0; i < Cabeceras.Count; i++)
        {
            // A header with a missing or null value is still sent, with an empty value.
            www.SetRequestHeader(Cabeceras[i], i < Valores.Count && Valores[i] != null ? Valores[i] : string.Empty);
        }
    }

    IEnumerator Responder(UnityWebRequest www, bool esImagen)
    {
        yield return www.SendWebRequest();
        // On a network error Resultado holds the error text. On an HTTP error it holds the
        // response body, which is what BuscarCasoDeError reads.
        Resultado = www.isNetworkError ? www.error : www.downloadHandler.text;
        if (www.isNetworkError || www.isHttpError)
        {
            CasoDeError = BuscarCasoDeError();
            EventoError.Invoke();
            yield break;
        }
        // The case is reset so a handler never sees the error from an earlier query.
        CasoDeError = -1;
        if (esImagen)
        {
            texturaResultado = ((DownloadHandlerTexture)www.downloadHandler).texture;
            EventoExito.Invoke();
            yield break;
        }
        string respuesta = Resultado.Trim();
        // An empty array, an empty object or a literal null counts as an empty answer rather than
        // a success.
        if (respuesta.Length == 0 || respuesta == "[]" || respuesta == "{}" || respuesta == "null")
            EventoVacio.Invoke();
        else
            EventoExito.Invoke();
    }

    /// <summary>
    /// El índice del error de CasosDeError que nombra la respuesta; -1 si no es ninguno.
    /// </summary>
    int BuscarCasoDeError()
    {
        string error = Resultado;
        try
        {
            // JsonUtility throws ArgumentException on text that is not JSON. In that case the raw
            // response is matched instead.
            Errores er = JsonUtility.FromJson<Errores>(Resultado);
            if (er != null && !string.IsNullOrEmpty(er.ERROR))
                error = er.ERROR;
        }
        catch (System.ArgumentException)
        {
        }
        // Matching is by substring and the first hit wins. If "ab" is listed after "a", it can
        // never match.
        for (int i = 0; i < CasosDeError.Count; i++)
        {
            // Empty cases are skipped because every string contains the empty string.
            if (!string.IsNullOrEmpty(CasosDeError[i]) && error.Contains(CasosDeError[i]))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// El cuerpo JSON de la consulta: un campo NombreCampo por elemento, con el valor que indica su tipo.
    /// </summary>
    string CuerpoElementos()
    {
        // With no elements the body is "{}".
        StringBuilder json = new StringBuilder("{");
        for (int i = 0; i < Elementos.Length; i++)
        {
            ListaElementos e = Elementos[i];
            if (i > 0)
                json.Append(",");
            json.Append(Cadena(e.NombreCampo)).Append(":");
            switch (e.TiposComparacion)
            {
                case ListaElementos.FormasComparacion.Int:
                    // The invariant culture keeps 1.5 as "1.5" under cultures that write "1,5", so
                    // the JSON stays valid.
                    json.Append(e.Entero.ToString(CultureInfo.InvariantCulture));
                    break;
                case ListaElementos.FormasComparacion.Float:
                    json.Append(e.Flotante.ToString(CultureInfo.InvariantCulture));
                    break;
                case ListaElementos.FormasComparacion.String:
                    json.Append(Cadena(e.Cadena));
                    break;
                case ListaElementos.FormasComparacion.InputField:
                    json.Append(Cadena(e.CadenaEntrada.text));
                    break;
                case ListaElementos.FormasComparacion.TextField:
                    json.Append(Cadena(e.TextoFijo.text));
                    break;
                case ListaElementos.FormasComparacion.Toggle:
                    // A toggle is sent as the number 1 or 0, not as true or false.
                    json.Append(e.Togleador.isOn ? "1" : "0");
                    break;
            }
        }
        return json.Append("}").ToString();
    }

    /// <summary>
    /// Wraps the text in quotes and escapes it as a JSON string. Null becomes "".
    /// </summary>
    static string Cadena(string texto)
    {
        StringBuilder s = new StringBuilder("\"");
        foreach (char c in texto ?? string.Empty)
        {
            switch (c)
            {
                case '"': s.Append("\\\""); break;
                case '\\': s.Append("\\\\"); break;
                case '\n': s.Append("\\n"); break;
                case '\r': s.Append("\\r"); break;
                case '\t': s.Append("\\t"); break;
                default:
                    if (c < ' ')
                        s.Append("\\u").Append(((int)c).ToString("x4"));
                    else
                        s.Append(c);
                    break;
            }
        }
        return s.Append("\"").ToString();
    }
}
