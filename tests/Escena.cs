// Ayudas de las pruebas: cada prueba arma su escena sobre el motor sustituto y la descarga al terminar.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Ejemplo;
using ServidorAPI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests are not run in parallel because Motor, Debug.Salida, PlayerPrefs and environment variables
/// are shared by the whole process.
/// </summary>
public abstract class PruebaConEscena : IDisposable
{
    protected readonly StringWriter Registro = new StringWriter();

    protected PruebaConEscena()
    {
        // Any scene left by an earlier test is unloaded before the log is redirected to this
        // test's writer.
        Motor.DescargarEscena();
        Debug.Salida = Registro;
        // Each test gets a fresh data folder, so saved files such as usr.json never carry over.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("syrorel-prueba").FullName;
    }

    public virtual void Dispose()
    {
        Motor.DescargarEscena();
        Debug.Salida = Console.Out;
    }

    protected static T Objeto<T>(string nombre, Transform padre = null) where T : Component
    {
        var g = new GameObject(nombre);
        if (padre != null) g.transform.SetParent(padre, false);
        // GetComponent comes first, since a GameObject already has some components, such as
        // Transform.
        return g.GetComponent<T>() ?? g.AddComponent<T>();
    }
}

/// <summary>Una app armada por ejemplo/ contra el reemplazo de la API, que la prueba arranca en un puerto libre.</summary>
public abstract class PruebaDeApp : PruebaConEscena
{
    /// <summary>
    /// Derived field initializers run before the base constructor, so the server is started before
    /// the scene is reset.
    /// </summary>
    protected readonly Servidor Servidor = Servidor.Iniciar();
    readonly string carpeta = Directory.CreateTempSubdirectory("syrorel-app").FullName;
    protected Anfitrion App;

    protected PruebaDeApp()
    {
        // The app reads this variable to reach the replacement server.
        Environment.SetEnvironmentVariable("UNITY_RED_EXTERNA", Servidor.DireccionBase);
    }

    /// <summary>
    /// Each app gets its own folder under the test folder. The folder is created on first use.
    /// </summary>
    protected string Datos(string app) => Directory.CreateDirectory(Path.Combine(carpeta, app)).FullName;

    /// <summary>La fecha que muestra la celda Dia20 del calendario dado tras BotonAdelante (en el mes siguiente).</summary>
    protected static DateTime Dia20DelMesSiguiente(string calendario)
    {
        // The year and month come from today plus one month, and the day from the cell. Since the
        // day is 20, the date is always valid.
        var mes = DateTime.Today.AddMonths(1);
        return new DateTime(mes.Year, mes.Month, int.Parse(Anfitrion.Buscar(calendario + "/Contenedor/Dia20").GetComponent<UnityEngine.UI.Text>().text));
    }

    /// <summary>Abre la app (cliente o instalador) y corre las líneas dadas; devuelve lo que muestra al final.</summary>
    protected string Abrir(string app, params string[] lineas)
    {
        App = Anfitrion.Abrir(app, Servidor.DireccionBase, Datos(app));
        return Hacer(lineas);
    }

    protected string Hacer(params string[] lineas)
    {
        foreach (var l in lineas) App.Ejecutar(l);
        // Only the final "ver" output is returned. Results of the earlier lines are dropped.
        return App.Ejecutar("ver");
    }

    /// <summary>Manda al servicio de push del reemplazo un aviso para ese dispositivo con la instalación y el tipo dados.</summary>
    protected async Task Avisar(string dispositivo, string mensaje, string id, string tipo)
    {
        // Values are inserted without escaping, so they must not contain quotes or backslashes.
        var aviso = "{\"include_player_ids\":[\"" + dispositivo + "\"],\"contents\":{\"en\":\"" + mensaje + "\"},\"data\":{\"id\":\"" + id + "\",\"tipo\":\"" + tipo + "\"}}";
        using (var http = new HttpClient())
            (await http.PostAsync(Servidor.DireccionBase + "/api/v1/notifications", new StringContent(aviso, Encoding.UTF8, "application/json"))).EnsureSuccessStatusCode();
    }

    public override void Dispose()
    {
        base.Dispose();
        Servidor.Detener();
        // Cleared so a camera setting cannot leak into the next test.
        Environment.SetEnvironmentVariable("UNITY_CAMARA", null);
    }
}
