// Ayudas de las pruebas: cada prueba arma su escena sobre el motor sustituto y la descarga al terminar.
using System;
using System.IO;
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

    public void Dispose()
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
