// Arranca el reemplazo de la API en 127.0.0.1, en el puerto del ajuste SYROREL_PUERTO (5080 por omisión).
using System;
using System.Threading;

namespace ServidorAPI
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int puerto = int.TryParse(Environment.GetEnvironmentVariable("SYROREL_PUERTO"), out var p) ? p : 5080;
            var servidor = Servidor.Iniciar(puerto, args.Length > 0 ? args[0] : null);
            Console.WriteLine("API de Syrorel en " + servidor.DireccionBase + " (Ctrl+C para terminar)");
            var fin = new ManualResetEvent(false);
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; fin.Set(); };
            fin.WaitOne();
            servidor.Detener();
        }
    }
}
