/*
 * Drives the installer app through the same command host and replacement server, logging in with
 * key 501 through Entrar. Several tests open and log in the client app first, then check the
 * notices the server has queued for that client's device key with Servidor.Pendientes. Assertions
 * read the dump returned by Hacer, scene objects found by name or type, the captured log, files in
 * the installer's data folder and the server's records. EnLasFotos points UNITY_CAMARA at an image
 * in the test output, and the base Dispose clears that variable again.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.UI;
using Xunit;

/// <summary>I2–I6, I10, I11: la app del instalador contra el reemplazo de la API.</summary>
public class InstaladorTests : PruebaDeApp
{
    /// <summary>
    /// Logs in with key 501 and its password, then runs any extra lines. All parameters are the
    /// lines, so Entrar() with no arguments only logs in.
    /// </summary>
    string Entrar(params string[] lineas) => Abrir("instalador",
        new[] { "escribir inputUser 501", "escribir inputPassword pedro123", "tocar BotonIniciarSesion" }.Concat(lineas).ToArray());

    /// <summary>
    /// Reads activeSelf, so an object under an inactive parent still counts as visible here.
    /// </summary>
    static bool Visible(string objeto) => Ejemplo.Anfitrion.Buscar(objeto).activeSelf;

    [Fact]
    public void I2_CambiarContraseniaCerrarSesionYRecuperar()
    {
        // Each bad case must show its message: a wrong old password, a five-character new password
        // below the six-character minimum, and a confirmation that does not match. None of them
        // may change the stored PASS.
        Entrar("tocar togPerfil");
        var casos = new (string anterior, string nueva, string confirmar, string mensaje)[]
        {
            ("otra", "nueva123", "nueva123", "Tu contraseña anterior no coincide"),
            ("pedro123", "corta", "corta", "La contraseña debe tener al menos 6 caracteres"),
            ("pedro123", "nueva123", "nueva124", "La nueva contraseña no coincide con la confirmación"),
        };
        foreach (var (anterior, nueva, confirmar, mensaje) in casos)
            Assert.Contains("TextoNotificacion: " + mensaje, Hacer("escribir PassAnterior " + anterior, "escribir PassNueva " + nueva, "escribir PassConfirmar " + confirmar, "tocar BotonCambiarContrasenia"));
        Assert.Equal("pedro123", Servidor.Datos.InstaladorPorClave("501").PASS);

        // A valid change is stored as the server's PASS.
        var ver = Hacer("escribir PassAnterior pedro123", "escribir PassNueva nueva123", "escribir PassConfirmar nueva123", "tocar BotonCambiarContrasenia");
        Assert.Contains("TextoNotificacion: Tu contraseña se cambió.", ver);
        Assert.Equal("nueva123", Servidor.Datos.InstaladorPorClave("501").PASS);
        // La nueva queda guardada (su huella, no ella): tras volver a abrir la app se cambia otra vez con ella
        Assert.Contains("TextoNotificacion: Tu contraseña se cambió.", Abrir("instalador", "tocar togPerfil", "escribir PassAnterior nueva123",
            "escribir PassNueva otra1234", "escribir PassConfirmar otra1234", "tocar BotonCambiarContrasenia"));
        Assert.DoesNotContain("otra1234", File.ReadAllText(Path.Combine(Datos("instalador"), "instalador.json")));

        // Signing out deletes instalador.json and shows the login screen. Recovery then reports an
        // unknown email and confirms sending for a known one.
        ver = Hacer("tocar BotonCerrarSesion", "escribir inputMailPass nadie@correo.mx", "tocar BotonRecuperarContrasenia");
        Assert.False(File.Exists(Path.Combine(Datos("instalador"), "instalador.json")));
        Assert.True(Visible("PantallaLogin"));
        Assert.Contains("TextoNotificacion: El correo no es de ningún instalador.", ver);
        Assert.Contains("TextoNotificacion: Te enviamos un correo", Hacer("escribir inputMailPass pedro.instala@correo.mx", "tocar BotonRecuperarContrasenia"));
    }

    [Fact]
    public void I3_ListasPorEstado()
    {
        // The requested list shows names only. The scheduled entry adds its date and time, cut
        // short with an ellipsis.
        var ver = Entrar("tocar BotonSolicitadas");
        Assert.StartsWith("Pantalla: 1", ver);
        Assert.Contains("/Texto: Piso de la cocina", ver);
        Assert.Contains("/Texto: Baño principal 18/01/2030 10:3...", ver);
        // With nothing in progress for this installer, the in-progress button is expected to give
        // pop-up 21.
        Assert.Contains("PopUp: 21", Hacer("tocar BotonAtras", "tocar BotonEnCurso"));
    }

    [Fact]
    public async System.Threading.Tasks.Task I4_DetalleConBotonesPorEstadoMapaYLlamada()
    {
        // Assigning 3003 to key 501 puts it at entry 2 of this installer's finished list, which
        // the PDF check below uses.
        Servidor.Datos.InstalacionPorId(3003).USUCLAVE = "501";
        var ver = Entrar("tocar BotonSolicitadas", "tocar PadreInstalacionesSolicitadas/3", "tocar BotonMarcarCliente");
        Assert.StartsWith("Pantalla: 9", ver);
        Assert.Contains("Titulo: Baño principal", ver);
        Assert.Contains("TextoFechaAgenda: 18/01/2030 10:30:00", ver);
        Assert.Contains("NombreContactoInstalador: Ana López Ruiz", ver);
        Assert.True(Visible("BotonIniciarInsalacion") && Visible("BotonReagendar") && !Visible("BotonAsignarFecha") && !Visible("BotonTerminarInstalacion"));
        // The installer's map texture is 512 wide, unlike the client app's 640.
        Assert.Equal(512, UnityEngine.Object.FindObjectOfType<AdminInstalador>().ImagenMapaInstalacion.texture.width);
        Assert.Contains("[OpenURL] tel://5512345678", Registro.ToString());

        // La terminada 3003 trae su PDF en datos.json: el servidor sirve la dirección que se abre (LlenarCampos oculta BotonPDF
        // en todos los estados: se llama a su manejador)
        Hacer("tocar BotonAtras", "tocar BotonTerminadas", "tocar PadreInstalacionesTerminadas/2", "tocar AdminInstalador.DescargarPDF");
        // Takes the last OpenURL line in the log; Substring(10) drops the "[OpenURL] " prefix,
        // which is exactly ten characters long.
        string pdf = Registro.ToString().Split('\n').Last(l => l.StartsWith("[OpenURL] ")).Substring(10).Trim();
        // The address must point at the replacement server, and fetching it must return text
        // starting with %PDF.
        Assert.StartsWith(Servidor.DireccionBase + "/", pdf);
        using (var http = new HttpClient())
            Assert.StartsWith("%PDF", await http.GetStringAsync(pdf));
    }

    [Fact]
    public void I5_AgendarIniciarTerminarYCancelarConAvisoAlCliente()
    {
        // Logs the client in first so that the notices queued for that client's device key can be
        // counted afterwards.
        Abrir("cliente", "escribir inputUserLogin ana.lopez@correo.mx", "escribir inputPassLogin Clave2024!", "tocar BotonIniciarSesion");
        string cliente = Servidor.Datos.ClientePorId(1001).DISPCLAVE;

        // Dia20 es el del pop up abierto, no el de la agenda oculta
        var ver = Entrar("tocar BotonSolicitadas", "tocar PadreInstalacionesSolicitadas/1", "tocar BotonAsignarFecha", "tocar BotonAdelante", "tocar Dia20",
            "escribir scrollHora/Scroll 0.5217", "escribir scrollMinuto/Scroll 0.5", "tocar BotonAgendar");
        // Scheduling must set AG and a date read from the Dia20 cell after moving one month ahead,
        // with the time the scroll positions are expected to give, 12:30:00.
        var i = Servidor.Datos.InstalacionPorId(3001);
        var dia = Dia20DelMesSiguiente("CalendarioInstalador");
        Assert.Equal(("AG", dia.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " 12:30:00"), (i.STATUS, i.FECHAAGENDADA));
        // The hour text at child IndiceHijoActivo + 1 of the scroll content must read 12.
        var hora = UnityEngine.Object.FindObjectOfType<AdminInstalador>().scrollHora;
        Assert.Equal("12", hora.EsteScroll.content.GetChild(hora.IndiceHijoActivo + 1).GetComponent<Text>().text);
        Assert.Contains("TextoAgendada: Se ha enviado la propuesta de fecha de la instalación Piso de la cocina", ver);
        // Exactly one notice is queued for the client, with data id 3001 and tipo AG.
        var aviso = Assert.Single(Servidor.Pendientes(cliente));
        Assert.Equal(("3001", "AG"), ((string)aviso["data"]["id"], (string)aviso["data"]["tipo"]));

        // Starting sets CU and shows the finish button, and finishing sets TE. By then three
        // notices are queued for the client in total.
        Hacer("tocar BotonCerrarPopUp", "tocar BotonIniciarInsalacion");
        Assert.Equal("CU", i.STATUS);
        Assert.True(Visible("BotonTerminarInstalacion"));
        Hacer("tocar BotonTerminarInstalacion");
        Assert.Equal("TE", i.STATUS);
        Assert.Equal(3, Servidor.Pendientes(cliente).Count);

        // Pantallas.goBackTo 0 is called by name to return to the menu. Cancelling 3002 with a
        // comment then stores CA and the comment.
        Hacer("tocar Pantallas.goBackTo 0", "tocar BotonSolicitadas", "tocar PadreInstalacionesSolicitadas/2", "tocar BotonCancelar",
            "escribir CampoComentarios Sin material", "tocar BotonEnviarCancelacion");
        var otra = Servidor.Datos.InstalacionPorId(3002);
        Assert.Equal(("CA", "Sin material"), (otra.STATUS, otra.MOTIVO));

        // The client app opened again with no login lines must list 3001 as finished under the
        // installer's name, with the new date in dashes and a truncated name.
        ver = Abrir("cliente", "tocar BotonesMenuPrincipal2");
        Assert.Contains("/Texto: Pedro Sánchez", ver);
        Assert.Contains(dia.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + " 12:30:00 Pedro Sánche...", ver);
    }

    [Fact]
    public async Task I5_AceptarLaFechaQuePropusoElCliente()
    {
        // With a date proposed on 3002 and REAGENDO set to CTE, its detail shows pop-up 18 with
        // that date, and accepting copies it into FECHAAGENDADA.
        var i = Servidor.Datos.InstalacionPorId(3002);
        (i.FECHAREAGENDA, i.REAGENDO) = ("20/02/2030 09:00:00", "CTE");
        var ver = Entrar("tocar BotonSolicitadas", "tocar PadreInstalacionesSolicitadas/4");
        Assert.Contains("PopUp: 18", ver);
        Assert.Contains("LabelFechaPropuesta: 20/02/2030 09:00:00", ver);
        Hacer("tocar BotonAceptarPropuesta");
        Assert.Equal("20/02/2030 09:00:00", i.FECHAAGENDADA);

        // Desde el aviso (pop up 25), Reagendar abre el pop up 10, donde se eligen el día y la hora
        (i.FECHAREAGENDA, i.REAGENDO) = ("21/02/2030 09:00:00", "CTE");
        // A push to the installer's device must bring up pop-up 25 after the wait, and
        // rescheduling from it opens pop-up 10.
        await Avisar(Servidor.Datos.InstaladorPorClave("501").DISPCLAVE, "Otra fecha", "3002", "AG");
        Assert.Contains("PopUp: 25", Hacer("tocar BotonCerrarPopUp", "esperar 2.5"));
        Assert.Contains("PopUp: 10", Hacer("tocar BotonReagendarPopUp"));
        // No day is tapped in pop-up 10, and the assertion expects today's date with the chosen
        // 12:30:00.
        Hacer("escribir scrollHora/Scroll 0.5217", "escribir scrollMinuto/Scroll 0.5", "tocar BotonReagendarPropuesta");
        Assert.Equal(DateTime.Today.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " 12:30:00", i.FECHAAGENDADA);
    }

    [Fact]
    public void I6_AgendaDelInstaladorYSuPopUpDelDia()
    {
        // Takes day 15 of this month before adding a month, so the result is always a valid date.
        var siguiente = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15).AddMonths(1);
        Servidor.Datos.InstalacionPorId(3002).FECHAAGENDADA = siguiente.AddHours(10).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        // Clearing COORDENADAS makes the pop-up map request fall back to 0,0.
        Servidor.Datos.InstalacionPorId(3002).COORDENADAS = "";
        var otra = Servidor.Datos.InstalacionPorId(3001);
        (otra.STATUS, otra.FECHAAGENDADA) = ("AG", siguiente.AddDays(1).AddHours(9).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture));
        // Toggling calendar, menu and calendar again must end on screen 4.
        Assert.StartsWith("Pantalla: 4", Entrar("tocar togCalendario", "tocar togMenu", "tocar togCalendario"));
        Hacer("tocar AgendaInstalador/BotonAdelante");
        var agenda = UnityEngine.Object.FindObjectOfType<AdminInstalador>().AgendaInstalador;
        // Skips the leading cells until the one reading "1", so a filler day of the previous month
        // numbered 15 is not picked.
        var dia = agenda.BotonesCalendario.SkipWhile(b => b.GetComponent<Text>().text != "1").First(b => b.GetComponent<Text>().text == "15");
        Assert.True(dia.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(2, agenda.BotonesCalendario.Count(b => b.transform.GetChild(0).gameObject.activeSelf));

        // Tapping the cell by its GameObject name opens pop-up 19 with the client's name and that
        // installation's products.
        var ver = Hacer("tocar " + dia.name);
        Assert.Contains("PopUp: 19", ver);
        Assert.Contains("NombreInstaladorPopUp: Ana López Ruiz", ver);
        Assert.Contains("Azulejo Blanco 30x60", ver);
        // Sin coordenadas, el mapa del pop up se pide en 0,0
        Assert.Equal(512, UnityEngine.Object.FindObjectOfType<AdminInstalador>().imagenGooglePopUp.texture.width);

        // El pop up de otro día solo lista los productos de su instalación
        ver = Hacer("tocar BotonCerrarPopUp", "tocar " + agenda.BotonesCalendario[Array.IndexOf(agenda.BotonesCalendario, dia) + 1].name);
        Assert.Contains("Loseta Cerámica Gris 45x45", ver);
        Assert.DoesNotContain("Azulejo Blanco 30x60", ver);
        // BotonVerDia opens screen 9 with that installation's detail.
        ver = Hacer("tocar BotonVerDia");
        Assert.StartsWith("Pantalla: 9", ver);
        Assert.Contains("Titulo: Piso de la cocina", ver);
    }

    [Fact]
    public async System.Threading.Tasks.Task I10_UnaNotificacionAbiertaAbreSuInstalacion()
    {
        // The client app is logged in first, and Entrar then replaces App with the installer app.
        Abrir("cliente", "escribir inputUserLogin ana.lopez@correo.mx", "escribir inputPassLogin Clave2024!", "tocar BotonIniciarSesion");
        Entrar();
        // A PE push for 3001 must open its detail on screen 9 after the wait.
        await Avisar(Servidor.Datos.InstaladorPorClave("501").DISPCLAVE, "Aviso", "3001", "PE");
        var ver = Hacer("esperar 2.5");
        Assert.StartsWith("Pantalla: 9", ver);
        Assert.Contains("Titulo: Piso de la cocina", ver);

        // Agendada hoy a las 00:00, ya retrasada: el aviso al cliente abre su detalle
        Hacer("tocar BotonAsignarFecha", "escribir scrollHora/Scroll 0", "escribir scrollMinuto/Scroll 1", "tocar BotonAgendar");
        Assert.Equal("RE", ServidorAPI.Almacen.EstadoListado(Servidor.Datos.InstalacionPorId(3001)));
        // Reopening the client app must open that installation's detail from the notice the
        // scheduling sent to the client.
        ver = Abrir("cliente", "esperar 2.5");
        Assert.StartsWith("Pantalla: 12", ver);
        Assert.Contains("Titulo: Piso de la cocina", ver);

        // El aviso al instalador de una agendada retrasada también abre su detalle
        Entrar();
        await Avisar(Servidor.Datos.InstaladorPorClave("501").DISPCLAVE, "Aviso", "3001", "PE");
        Assert.Contains("Titulo: Piso de la cocina", Hacer("esperar 2.5"));
    }

    [Fact]
    public void I11_PerfilYRegresoAlMenu()
    {
        // The profile toggle leads to screen 5, and a second tap is checked in the dump. Menu
        // returns to screen 0, and profile opens again after menu or back.
        Assert.StartsWith("Pantalla: 5", Entrar("tocar togPerfil"));
        Assert.Contains("togPerfil: (x) inactivo", Hacer("tocar togPerfil"));
        Assert.StartsWith("Pantalla: 0", Hacer("tocar togMenu"));
        Assert.StartsWith("Pantalla: 5", Hacer("tocar togPerfil"));
        Assert.StartsWith("Pantalla: 5", Hacer("tocar BotonAtras", "tocar togPerfil"));
        // Cerrar sesión deja el menú detrás del inicio de sesión: tras otro inicio, la barra lleva al perfil y de vuelta
        Assert.StartsWith("Pantalla: 0", Hacer("tocar BotonCerrarSesion", "escribir inputUser 502", "escribir inputPassword lucia456",
            "tocar BotonIniciarSesion", "tocar togPerfil", "tocar togMenu"));
    }

    /// <summary>La cámara reproduce la imagen en blanco del servidor; la 3002 está en curso y Pedro en su pantalla de fotos.</summary>
    string EnLasFotos(params string[] lineas)
    {
        // Camera captures use the gallery image; the base Dispose resets the variable to null.
        Environment.SetEnvironmentVariable("UNITY_CAMARA", Path.Combine(AppContext.BaseDirectory, "imagenes", "galeria.png"));
        Servidor.Datos.InstalacionPorId(3002).STATUS = "CU";
        return Entrar(new[] { "tocar BotonEnCurso", "tocar PadreInstalacionesEnCurso/0", "tocar BotonAgregarFotos" }.Concat(lineas).ToArray());
    }

    /// <summary>
    /// Photos taken by the installer app are saved in its data folder as
    /// foto_&lt;momento&gt;_*.jpg.
    /// </summary>
    string[] FotosGuardadas(string momento) => Directory.GetFiles(Datos("instalador"), "foto_" + momento + "_*.jpg");

    [Fact]
    public void I7_TomarHastaCincoFotosVerlasYBorrarlas()
    {
        // Six captures leave five files: the sixth capture is refused and the capture button
        // becomes disabled.
        Assert.StartsWith("Pantalla: 8", EnLasFotos("tocar ImagenesAceptadas0"));
        for (int i = 0; i < 6; i++) Hacer("tocar ScriptFotos/BotonCaptura");
        Assert.Equal(5, FotosGuardadas("AN").Length);
        Assert.False(Ejemplo.Anfitrion.Buscar("ScriptFotos/BotonCaptura").GetComponent<Button>().interactable);
        var admin = UnityEngine.Object.FindObjectOfType<AdminInstalador>();
        // Keeps the first saved photo so its destruction can be checked later; Unity's == reports
        // a destroyed object as null.
        var borrada = admin.ScriptFotos.FotosGuardadas[0];

        // Deleting the first accepted photo returns to screen 6 and leaves four files. Slot 3 then
        // shows the atlas and slot 4 falls back to TexturaDefault.
        var ver = Hacer("tocar BotonListoFotos", "tocar BotonBorrarAceptadas0");
        Assert.StartsWith("Pantalla: 6", ver);
        Assert.Equal(4, FotosGuardadas("AN").Length);
        Assert.True(borrada == null);
        Assert.Same(admin.ScriptFotos.TexturaAtlas, admin.ImagenesAceptadas[3].texture);
        Assert.Same(admin.TexturaDefault, admin.ImagenesAceptadas[4].texture);

        // Opening a thumbnail shows pop-up 22, and deleting from it leaves three entries in
        // FotosGuardadas.
        Assert.Contains("PopUp: 22", Hacer("tocar ImagenesAceptadas1"));
        Hacer("tocar BotonEliminarFoto");
        Assert.Equal(3, admin.ScriptFotos.FotosGuardadas.Count);
    }

    [Fact]
    public void I8_SubirLasFotosLasDejaPorAutorizarYAvisaAlCliente()
    {
        // Uploading with no photos taken must not show pop-up 12.
        Abrir("cliente", "escribir inputUserLogin ana.lopez@correo.mx", "escribir inputPassLogin Clave2024!", "tocar BotonIniciarSesion");
        string cliente = Servidor.Datos.ClientePorId(1001).DISPCLAVE;
        var ver = EnLasFotos("tocar BotonSubirFotos");
        Assert.DoesNotContain("PopUp: 12", ver);

        // After one photo before and one after, the upload stores both as PA with AN and DE, and
        // exactly one notice reaches the client.
        ver = Hacer("tocar ImagenesAceptadas0", "tocar ScriptFotos/BotonCaptura", "tocar BotonListoFotos",
            "tocar ImagenesDespuesInstalacion0", "tocar ScriptFotosDespues/BotonCaptura", "tocar BotonListoFotos", "tocar BotonSubirFotos");
        Assert.Contains("PopUp: 12", ver);
        Assert.Equal(new[] { ("PA", "AN"), ("PA", "DE") }, Servidor.Datos.InstalacionPorId(3002).EVIDENCIA.Select(e => (e.STATUS, e.MOMENTO)));
        Assert.Contains("te ha enviado fotos", (string)Assert.Single(Servidor.Pendientes(cliente))["contents"]["en"]);

        // The client app opened again must show pop-up 18 for the pending photos.
        Assert.Contains("PopUp: 18", Abrir("cliente", "tocar BotonesMenuPrincipal1", "tocar PadreInstalacionesEnCurso/0"));
    }

    [Fact]
    public void I9_LasFotosSubidasSeDescarganPorMomento()
    {
        // Seeds one AU photo taken before and two PA photos taken during. The installer app must
        // download both groups at 640 wide, and the empty after group keeps TexturaDefault.
        var imagen = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "imagenes", "galeria.png"));
        Servidor.Datos.InstalacionPorId(3002).EVIDENCIA.AddRange(new[]
        {
            new ServidorAPI.Evidencia { IMAGEN_ID = "1", STATUS = "AU", MOMENTO = "AN", Datos = imagen },
            new ServidorAPI.Evidencia { IMAGEN_ID = "2", STATUS = "PA", MOMENTO = "DU", Datos = imagen },
            new ServidorAPI.Evidencia { IMAGEN_ID = "3", STATUS = "PA", MOMENTO = "DU", Datos = imagen },
        });
        Assert.StartsWith("Pantalla: 6", EnLasFotos());
        var admin = UnityEngine.Object.FindObjectOfType<AdminInstalador>();
        Assert.Equal(640, admin.DescargadasAntes[0].texture.width);
        Assert.Equal(640, admin.DescargadasDurante[0].texture.width);
        Assert.Same(admin.TexturaDefault, admin.DescargadasDespues[0].texture);

        // Opening the first before photo shows pop-up 20 with that same texture.
        var ver = Hacer("tocar DescargadasAntes0");
        Assert.Contains("PopUp: 20", ver);
        Assert.Same(admin.DescargadasAntes[0].texture, admin.ImagenPreviewDescargadas.texture);
        // Las flechas del pop up 20 recorren el momento de la foto abierta
        Assert.Contains("BotonAtrasFotoDescargada: inactivo", ver);
        // Opening the first during photo and stepping forward must show the second during photo.
        Assert.Contains("PopUp: 20", Hacer("tocar BotonCerrarPopUp", "tocar DescargadasDurante0", "tocar BotonAvanzarFotoDescargada"));
        Assert.Same(admin.DescargadasDurante[1].texture, admin.ImagenPreviewDescargadas.texture);
    }
}
