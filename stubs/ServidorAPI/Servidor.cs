// Reemplazo de la API REST de Syrorel (y de los servicios de fuera que nombra el código: búsqueda de
// direcciones, imagen estática del mapa, envío de push). HttpListener en 127.0.0.1; los parámetros llegan en
// las cabeceras que nombra el código (pContacto_id, pUsuClave, …) y los cuerpos como el JSON que arma;
// las respuestas tienen la forma de las clases de src/Scripts/Clases y los errores la forma {"ERROR": …}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServidorAPI
{
    /// <summary>Una petición: sus cabeceras (en UTF-8), su consulta y su cuerpo.</summary>
    public class Peticion
    {
        public string Metodo, Ruta;
        public Dictionary<string, string> Cabeceras = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, string> Consulta = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Cuerpo;

        public string Cabecera(string nombre) => Cabeceras.TryGetValue(nombre, out var v) ? v : null;
        public int CabeceraEntera(string nombre) => int.TryParse(Cabecera(nombre), out var n) ? n : 0;
        public JObject Json()
        {
            try { return JObject.Parse(Encoding.UTF8.GetString(Cuerpo)); }
            catch (JsonException) { throw new ErrorApi(400, "El cuerpo no es JSON válido"); }
        }
    }

    /// <summary>Una respuesta de error de la API: {"ERROR": mensaje} con su código HTTP.</summary>
    public class ErrorApi : Exception
    {
        public readonly int Codigo;
        public ErrorApi(int codigo, string mensaje) : base(mensaje) { Codigo = codigo; }
    }

    /// <summary>Una respuesta que no es JSON (una imagen).</summary>
    public class Archivo
    {
        public byte[] Datos;
        public string Tipo;
    }

    public partial class Servidor
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Func<Peticion, object>> rutas = new Dictionary<string, Func<Peticion, object>>(StringComparer.OrdinalIgnoreCase);
        readonly List<(string prefijo, Func<Peticion, object> manejador)> prefijos = new List<(string, Func<Peticion, object>)>();
        readonly object candado = new object();
        public readonly Almacen Datos;
        public readonly int Puerto;
        public string DireccionBase => "http://127.0.0.1:" + Puerto;

        public Servidor(int puerto, string archivoDatos)
        {
            Puerto = puerto;
            Datos = Almacen.Cargar(archivoDatos);
            RegistrarRutas();
        }

        /// <summary>Arranca el servidor en 127.0.0.1 en el puerto dado (0: uno libre).</summary>
        public static Servidor Iniciar(int puerto = 0, string archivoDatos = null)
        {
            if (puerto == 0)
            {
                var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
                l.Start();
                puerto = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
            }
            var s = new Servidor(puerto, archivoDatos ?? Path.Combine(AppContext.BaseDirectory, "datos.json"));
            s.listener.Prefixes.Add(s.DireccionBase + "/");
            s.listener.Start();
            Task.Run(s.Escuchar);
            return s;
        }

        public void Detener()
        {
            try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
        }

        void Ruta(string metodoYRuta, Func<Peticion, object> manejador) => rutas[metodoYRuta] = manejador;
        void RutaPrefijo(string metodoYPrefijo, Func<Peticion, object> manejador) => prefijos.Add((metodoYPrefijo, manejador));

        async Task Escuchar()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Atender(ctx));
            }
        }

        void Atender(HttpListenerContext ctx)
        {
            var p = new Peticion { Metodo = ctx.Request.HttpMethod, Ruta = ctx.Request.Url.AbsolutePath.TrimEnd('/') };
            foreach (string nombre in ctx.Request.Headers.AllKeys)
                p.Cabeceras[nombre] = Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(ctx.Request.Headers[nombre]));
            foreach (string nombre in ctx.Request.QueryString.AllKeys.Where(k => k != null))
                p.Consulta[nombre] = ctx.Request.QueryString[nombre];
            using (var ms = new MemoryStream()) { ctx.Request.InputStream.CopyTo(ms); p.Cuerpo = ms.ToArray(); }

            int codigo = 200;
            object resultado;
            try
            {
                var clave = p.Metodo + " " + p.Ruta;
                Func<Peticion, object> manejador;
                if (!rutas.TryGetValue(clave, out manejador))
                    manejador = prefijos.FirstOrDefault(x => clave.StartsWith(x.prefijo, StringComparison.OrdinalIgnoreCase)).manejador;
                if (manejador == null) throw new ErrorApi(404, "No existe la ruta " + clave);
                lock (candado) resultado = manejador(p);
            }
            catch (ErrorApi e) { codigo = e.Codigo; resultado = new JObject { ["ERROR"] = e.Message }; }
            catch (Exception e) { codigo = 500; resultado = new JObject { ["ERROR"] = e.Message }; }

            byte[] datos;
            if (resultado is Archivo a) { datos = a.Datos; ctx.Response.ContentType = a.Tipo; }
            else
            {
                datos = Encoding.UTF8.GetBytes(resultado is JToken t ? t.ToString(Formatting.None) : JsonConvert.SerializeObject(resultado));
                ctx.Response.ContentType = "application/json; charset=utf-8";
            }
            ctx.Response.StatusCode = codigo;
            try
            {
                ctx.Response.OutputStream.Write(datos, 0, datos.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
