/*
 * Tests ConsultasAPI against Escucha, a one-request HTTP listener on a free local port. Escucha
 * records the method, headers and body it gets and answers with a fixed status and text. Each test
 * builds the component with the listener's address and logs its success, error and empty events in
 * order. It then starts a request and runs the engine until no request is pending, and checks what
 * travelled and which events fired.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConsultasAPITests : PruebaConEscena
{
    /// <summary>Un servidor de una sola respuesta que guarda lo que le llegó.</summary>
    sealed class Escucha
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Direccion;
        public string Metodo, Cuerpo;
        public WebHeaderCollection Cabeceras;

        public Escucha(int codigo, string respuesta)
        {
            // Binding port 0 lets the system pick a free port. The port is read and then released
            // so HttpListener can take it.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            // HttpListener only accepts prefixes that end in "/".
            Direccion = "http://127.0.0.1:" + puerto + "/api/prueba/";
            listener.Prefixes.Add(Direccion);
            listener.Start();
            // Only the first request is answered; the listener stops right after it.
            Task.Run(async () =>
            {
                var ctx = await listener.GetContextAsync();
                Metodo = ctx.Request.HttpMethod;
                Cabeceras = (WebHeaderCollection)ctx.Request.Headers;
                Cuerpo = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                ctx.Response.StatusCode = codigo;
                var datos = Encoding.UTF8.GetBytes(respuesta);
                ctx.Response.OutputStream.Write(datos, 0, datos.Length);
                ctx.Response.Close();
                listener.Stop();
            });
        }
    }

    ConsultasAPI consulta;
    readonly List<string> eventos = new List<string>();

    void ArmarConsulta(string direccion)
    {
        Motor.CargarEscena(() =>
        {
            consulta = Objeto<ConsultasAPI>("Consulta");
            consulta.DireccionAPI = direccion;
            consulta.EventoExito.AddListener(() => eventos.Add("exito"));
            consulta.EventoError.AddListener(() => eventos.Add("error"));
            consulta.EventoVacio.AddListener(() => eventos.Add("vacio"));
        });
        Motor.EjecutarFrame();
    }

    [Fact]
    public void UnGetLlevaSusCabecerasYDejaLaRespuestaEnResultado()
    {
        var escucha = new Escucha(200, "{\"RESULTADO\":\"OK\"}");
        ArmarConsulta(escucha.Direccion);
        consulta.AgregarCabecera("pContacto_id", "0");
        // The replacement wins over the value added before it, so the listener receives only "15".
        consulta.ReemplazarCabecera("pContacto_id", "15");
        consulta.ReemplazarCabecera("pComentarios", "Llegó tarde");

        consulta.ConsultaConHeaders();
        Motor.EjecutarMientrasHayaPeticiones();

        Assert.Equal("GET", escucha.Metodo);
        Assert.Equal("15", escucha.Cabeceras["pContacto_id"]);
        // The listener gives each header byte as one character. Turning the value back into
        // Latin-1 bytes and reading them as UTF-8 recovers the accented text the component sent.
        Assert.Equal("Llegó tarde", Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(escucha.Cabeceras["pComentarios"])));
        Assert.Equal("{\"RESULTADO\":\"OK\"}", consulta.Resultado);
        // A 200 answer with content fires only the success event.
        Assert.Equal(new[] { "exito" }, eventos);
    }

    [Fact]
    public void UnPostArmaSuCuerpoConLosElementos()
    {
        var escucha = new Escucha(200, "[]");
        ArmarConsulta(escucha.Direccion);
        var correo = Objeto<InputField>("Correo");
        correo.text = "ana@correo.mx";
        var acepta = Objeto<Toggle>("Acepta");
        acepta.isOn = true;
        // Each element adds its NombreCampo as a key, in the order listed. The input field's text
        // and the string go as JSON strings with their quotes escaped, the Int goes as a number,
        // and a toggle that is on goes as 1.
        consulta.Elementos = new[]
        {
            new ListaElementos { NombreCampo = "email", TiposComparacion = ListaElementos.FormasComparacion.InputField, CadenaEntrada = correo },
            new ListaElementos { NombreCampo = "login_facebook", TiposComparacion = ListaElementos.FormasComparacion.Int, Entero = 1 },
            new ListaElementos { NombreCampo = "nota", TiposComparacion = ListaElementos.FormasComparacion.String, Cadena = "dice \"hola\"" },
            new ListaElementos { NombreCampo = "acepta", TiposComparacion = ListaElementos.FormasComparacion.Toggle, Togleador = acepta },
        };

        consulta.ConsultaHeadersPost();
        Motor.EjecutarMientrasHayaPeticiones();

        Assert.Equal("POST", escucha.Metodo);
        Assert.Equal("{\"email\":\"ana@correo.mx\",\"login_facebook\":1,\"nota\":\"dice \\\"hola\\\"\",\"acepta\":1}", escucha.Cuerpo);
        // An empty JSON array as the answer fires the empty event, not the success one.
        Assert.Equal(new[] { "vacio" }, eventos);
    }

    [Fact]
    public void UnaRespuestaDeErrorLanzaElEventoDeErrorConSuCaso()
    {
        var escucha = new Escucha(409, "{\"ERROR\":\"El email ya se encuentra registrado\"}");
        ArmarConsulta(escucha.Direccion);
        // The first case is part of the server's message, and CasoDeError gives 0, its index.
        consulta.CasosDeError = new List<string> { "email ya se encuentra registrado", "no pueden ser nulos" };

        consulta.ConsultaHeadersYBody("{\"email\":\"ana@correo.mx\"}");
        Motor.EjecutarMientrasHayaPeticiones();

        Assert.Equal("{\"email\":\"ana@correo.mx\"}", escucha.Cuerpo);
        Assert.Equal(0, consulta.CasoDeError);
        Assert.Equal(new[] { "error" }, eventos);
    }

    [Fact]
    public void SinServidorElErrorNoEsJsonYNoTieneCaso()
    {
        // A port taken and released at once has no listener, so the request fails to connect.
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        ArmarConsulta("http://127.0.0.1:" + puerto + "/api/nadie");
        consulta.CasosDeError = new List<string> { "registrado" };

        consulta.ConsultaConHeaders();
        Motor.EjecutarMientrasHayaPeticiones();

        // With no server answer, no case matches and CasoDeError is -1. Resultado is then not JSON
        // that JsonUtility can read into Errores.
        Assert.Equal(-1, consulta.CasoDeError);
        Assert.Throws<System.ArgumentException>(() => JsonUtility.FromJson<Errores>(consulta.Resultado));
        Assert.Equal(new[] { "error" }, eventos);
    }
}
