// Arranca una de las dos apps (cliente o instalador) y lee un comando por línea de la entrada estándar.
// Ajustes: SYROREL_API (dirección base de la API; por omisión http://127.0.0.1:<SYROREL_PUERTO o 5080>) y
// SYROREL_DATOS (carpeta de datos; cada app usa su subcarpeta).
using System;
using System.IO;

namespace Ejemplo
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string app = args.Length > 0 ? args[0] : "cliente";
            string puerto = Environment.GetEnvironmentVariable("SYROREL_PUERTO") ?? "5080";
            string api = Environment.GetEnvironmentVariable("SYROREL_API") ?? "http://127.0.0.1:" + puerto;
            string datos = Path.Combine(Environment.GetEnvironmentVariable("SYROREL_DATOS") ?? Path.Combine(Path.GetTempPath(), "syrorel"), app);
            Directory.CreateDirectory(datos);
            Anfitrion anfitrion;
            try { anfitrion = Anfitrion.Abrir(app, api, datos); }
            catch (ArgumentException e) { Console.Error.WriteLine(e.Message); return 2; }
            Console.WriteLine("App " + app + " lista (datos en " + datos + "). Comandos: escribir, tocar, ver, esperar.");
            string linea;
            while ((linea = Console.ReadLine()) != null)
            {
                try
                {
                    var salida = anfitrion.Ejecutar(linea);
                    if (salida != null) Console.Write(salida);
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is System.Reflection.TargetInvocationException)
                {
                    Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
                }
            }
            return 0;
        }
    }
}
