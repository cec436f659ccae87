// Ayudas de las pruebas: cada prueba arma su escena sobre el motor sustituto y la descarga al terminar.
using System;
using System.IO;
using Ejemplo;
using ServidorAPI;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class PruebaConEscena : IDisposable
{
    protected readonly StringWriter Registro = new StringWriter();

    protected PruebaConEscena()
    {
        Motor.DescargarEscena();
        Debug.Salida = Registro;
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
        return g.GetComponent<T>() ?? g.AddComponent<T>();
    }
}

/// <summary>Una app armada por ejemplo/ contra el reemplazo de la API, que la prueba arranca en un puerto libre.</summary>
public abstract class PruebaDeApp : PruebaConEscena
{
    protected readonly Servidor Servidor = Servidor.Iniciar();
    readonly string carpeta = Directory.CreateTempSubdirectory("syrorel-app").FullName;
    protected Anfitrion App;

    protected PruebaDeApp()
    {
        Environment.SetEnvironmentVariable("UNITY_RED_EXTERNA", Servidor.DireccionBase);
    }

    protected string Datos(string app) => Directory.CreateDirectory(Path.Combine(carpeta, app)).FullName;

    /// <summary>Abre la app (cliente o instalador) y corre las líneas dadas; devuelve lo que muestra al final.</summary>
    protected string Abrir(string app, params string[] lineas)
    {
        App = Anfitrion.Abrir(app, Servidor.DireccionBase, Datos(app));
        return Hacer(lineas);
    }

    protected string Hacer(params string[] lineas)
    {
        foreach (var l in lineas) App.Ejecutar(l);
        return App.Ejecutar("ver");
    }

    public override void Dispose()
    {
        base.Dispose();
        Servidor.Detener();
        Environment.SetEnvironmentVariable("UNITY_CAMARA", null);
    }
}
