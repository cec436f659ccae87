/*
 * Drives the client app end to end through the text-command host, against the replacement API
 * server, covering installation lists, detail, cancel, reschedule, delete, rating, rename,
 * calendar, push notices and review of the installer's photos. Each test first edits the server's
 * in-memory records through Servidor.Datos. It then logs in with Entrar, runs more command lines
 * with Hacer, and asserts on the returned "ver" dump. It also checks scene objects found by name
 * or type, the captured log, and the server records that the app's requests changed. The base
 * class unloads the scene and redirects the log for every test, and the assembly attribute keeps
 * tests from running in parallel, so the static lookups by name only see the current scene.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>C19–C25, C28, C29: las instalaciones del cliente (listas, detalle, cambios, agenda y notificaciones).</summary>
public class InstalacionesTests : PruebaDeApp
{
    /// <summary>
    /// Types the email and password into the login fields, taps sign-in, then runs any extra lines
    /// and returns the dump after the last one. Because lineas is the params parameter after two
    /// optional ones, callers that keep the default credentials must pass it by name (lineas:).
    /// </summary>
    string Entrar(string correo = "ana.lopez@correo.mx", string clave = "Clave2024!", params string[] lineas) =>
        Abrir("cliente", new[] { "escribir inputUserLogin " + correo, "escribir inputPassLogin " + clave, "tocar BotonIniciarSesion" }.Concat(lineas).ToArray());

    /// <summary>Ana en el detalle de la agendada 3002 (la segunda de sus solicitadas).</summary>
    string EnElDetalle(params string[] lineas) => Entrar(lineas: new[] { "tocar BotonesMenuPrincipal0", "tocar PadreInstalacionesSolicitadas/3" }.Concat(lineas).ToArray());

    /// <summary>
    /// Produces day/month/year with a 24-hour clock in the invariant culture, the layout the server
    /// keeps in FECHAAGENDADA. For example, nine in the morning becomes "09:00:00" after the date
    /// part.
    /// </summary>
    static string Fecha(DateTime f) => f.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);

    [Fact]
    public void C19_ContadoresYListasPorEstadoConLaRetrasada()
    {
        // Setting 3002 to 09:00 yesterday makes it the overdue one that the test name refers to.
        // The requested list below must still list it, prefixed by that day with dashes and the
        // time.
        Servidor.Datos.InstalacionPorId(3002).FECHAAGENDADA = Fecha(DateTime.Today.AddDays(-1).AddHours(9));
        // The counter must read two requested installations, and no in-progress counter line may
        // appear in the dump at all.
        var ver = Entrar(lineas: "esperar 6");
        Assert.Contains("TextoInstalacionesSolicitadas: 2", ver);
        Assert.DoesNotContain("TextoInstalacionesCurso", ver);

        // The first main-menu button must land on screen 9, the requested list, with each entry's
        // text under its row.
        ver = Hacer("tocar BotonesMenuPrincipal0");
        Assert.StartsWith("Pantalla: 9", ver);
        Assert.Contains("/Texto: Piso de la cocina", ver);
        Assert.Contains("/Texto: " + DateTime.Today.AddDays(-1).ToString("dd-MM-yyyy", CultureInfo.InvariantCulture) + " 09:00:00 Baño principal", ver);

        // With no in-progress counter shown above, the second menu button is expected to give
        // pop-up 6 rather than a list.
        Assert.Contains("PopUp: 6", Hacer("tocar BotonAtras", "tocar BotonesMenuPrincipal1"));
    }

    [Fact]
    public void C20_DetalleConProductosBotonesYMapa()
    {
        // Opening entry 1 and going back first is deliberate: the detail of entry 3 opened next
        // must not keep anything from it, which is why invoice 70001 must be absent.
        Entrar(lineas: new[] { "tocar BotonesMenuPrincipal0", "tocar PadreInstalacionesSolicitadas/1", "tocar BotonAtras" });
        var ver = Hacer("tocar PadreInstalacionesSolicitadas/3", "tocar BotonMarcarInstalador");
        Assert.StartsWith("Pantalla: 12", ver);
        Assert.DoesNotContain("Factura 70001", ver);
        Assert.Contains("Titulo: Baño principal", ver);
        Assert.Contains("TextoFechaAgenda: 18/01/2030 10:30:00", ver);
        Assert.Contains("NombreContactoInstalador: Pedro Sánchez", ver);
        Assert.Contains("Lista/0: Azulejo Blanco 30x60", ver);
        Assert.Contains("Factura 70002", ver);
        // Which buttons show depends on the installation's state: for 3002, reschedule is offered
        // and delete is not (C21 shows delete appearing after a cancel).
        Assert.True(Ejemplo.Anfitrion.Buscar("BotonReagendar").activeSelf);
        Assert.False(Ejemplo.Anfitrion.Buscar("BotonEliminar").activeSelf);
        var gestor = UnityEngine.Object.FindObjectOfType<GestorInstalaciones>();
        // The map is checked by texture width, so a failed download leaving another texture would
        // fail here. The client app expects 640, while the installer's map in InstaladorTests
        // expects 512.
        Assert.Equal(640, gestor.ImagenMapaInstalacion.texture.width);
        Assert.Contains("[OpenURL] tel://5511112222", Registro.ToString());
        Assert.DoesNotContain("Lista/0", Hacer("tocar BotonOcultarProductos"));

        // Con los productos ocultos otra instalación abre su detalle, y al mostrarlos solo están los suyos
        Assert.Contains("Titulo: Piso de la cocina", Hacer("tocar BotonAtras", "tocar PadreInstalacionesSolicitadas/1"));
        // The second tap shows the list again for the other installation, and it must hold only
        // its one product, with no row left from 3002.
        ver = Hacer("tocar BotonOcultarProductos");
        Assert.Contains("Lista/0: Loseta Cerámica Gris 45x45", ver);
        Assert.DoesNotContain("Lista/1", ver);
    }

    [Fact]
    public void C21_CancelarConComentario()
    {
        // Sending with an empty comment must not change the server record, so the status stays AG.
        EnElDetalle("tocar BotonCancelar", "tocar BotonEnviarCancelacion");
        Assert.Equal("AG", Servidor.Datos.InstalacionPorId(3002).STATUS);
        // With a comment the request is accepted, and the server stores CA together with the text
        // as MOTIVO.
        var ver = Hacer("escribir CampoComentarios Ya no la necesito", "tocar BotonEnviarCancelacion");
        var i = Servidor.Datos.InstalacionPorId(3002);
        Assert.Equal(("CA", "Ya no la necesito"), (i.STATUS, i.MOTIVO));
        Assert.True(Ejemplo.Anfitrion.Buscar("BotonEliminar").activeSelf);
    }

    [Fact]
    public void C22_ReagendarGuardaLaNuevaFecha()
    {
        // BotonAdelante y Dia20 son los del pop up abierto (la agenda oculta tiene los mismos nombres)
        var ver = EnElDetalle("tocar BotonReagendar", "tocar BotonAdelante", "tocar Dia20", "escribir ScrollHora/Scroll 0.478", "escribir ScrollMin/Scroll 0.4915", "tocar BotonEnviarReagenda");
        // The day is read from the Dia20 cell's own text after moving one month ahead, so the
        // expected date does not depend on where the month starts. The scroll positions are those
        // the assertion expects to give 12:30.
        var i = Servidor.Datos.InstalacionPorId(3002);
        Assert.StartsWith(Dia20DelMesSiguiente("CalendarioReagendador").ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " 12:30", i.FECHAREAGENDA);
        // REAGENDO must read CTE, and the detail must then show the new FECHAREAGENDA as its
        // scheduled date.
        Assert.Equal("CTE", i.REAGENDO);
        Assert.Contains("TextoFechaAgenda: " + i.FECHAREAGENDA, ver);
    }

    [Fact]
    public void C23_EliminarLaQuitaDeLasListas()
    {
        // With status CA, 3001 shows up in the finished list at entry 1, where the delete button
        // is offered.
        Servidor.Datos.InstalacionPorId(3001).STATUS = "CA";
        var ver = Entrar(lineas: new[] { "tocar BotonesMenuPrincipal2", "tocar PadreInstalacionesTerminadas/1", "tocar BotonEliminar" });
        // Deleting removes the record from the server list and returns to screen 0. The finished
        // list is then empty, so its menu button shows pop-up 6.
        Assert.DoesNotContain(Servidor.Datos.INSTALACIONES, x => x.INSTALACION_ID == 3001);
        Assert.StartsWith("Pantalla: 0", ver);
        Assert.Contains("PopUp: 6", Hacer("tocar BotonesMenuPrincipal2"));
    }

    [Fact]
    public void C24_CalificarGuardaLaCalificacionYQuitaLaMarca()
    {
        // Logs in as a second client whose finished installation 3003 is entry 2. Its detail must
        // show pop-up 31 and the pending-ratings marker, with the send button disabled until a
        // star is picked.
        var ver = Entrar("jorge.diaz@correo.mx", "Jorge12345", "esperar 6", "tocar BotonesMenuPrincipal2", "tocar PadreInstalacionesTerminadas/2");
        Assert.Contains("PopUp: 31", ver);
        var gestor = UnityEngine.Object.FindObjectOfType<GestorInstalaciones>();
        Assert.True(gestor.calificacionesPendientes.gameObject.activeSelf);
        Assert.False(Ejemplo.Anfitrion.Buscar("botonEnviarCalificacion").GetComponent<Button>().interactable);

        // The first send happens before any comment is typed. Only the sends after the comment is
        // typed are checked below.
        Hacer("tocar Estrella5", "tocar botonEnviarCalificacion", "escribir inputComentariosCalificacion Muy limpio");
        var i = Servidor.Datos.InstalacionPorId(3003);
        // With a rating already on the server the send is refused, and the blocking screen must
        // still be taken down rather than left up.
        i.CALIFICACIONINS = "8";
        Hacer("tocar botonEnviarCalificacion");
        Assert.False(App.Escena.Vista.PantallaBloqueo.activeSelf);
        // Once the stored rating is cleared the send is accepted: five stars are saved as "10"
        // with the comment, and the pending marker is hidden.
        i.CALIFICACIONINS = "";
        Hacer("tocar botonEnviarCalificacion");
        Assert.Equal(("10", "Muy limpio"), (i.CALIFICACIONINS, i.COMENTARIOS));
        Assert.False(gestor.calificacionesPendientes.gameObject.activeSelf);
    }

    [Fact]
    public void C25_CambiarElNombre()
    {
        // Accepting an empty name leaves the title as it was.
        var ver = EnElDetalle("tocar BotonRenombrar", "escribir InputNombreInstalacion", "tocar BotonAceptarNombre");
        Assert.Contains("Titulo: Baño principal", ver);
        // Reopening rename pre-fills the current name and puts the caret at its end, at index 14
        // for the 14-character name.
        ver = Hacer("tocar BotonRenombrar");
        Assert.Contains("InputNombreInstalacion: [Baño principal]", ver);
        Assert.Equal("Baño principal".Length, Ejemplo.Anfitrion.Buscar("InputNombreInstalacion").GetComponent<InputField>().caretPosition);
        // An accepted name is written to the server's DESCRIPCION and shown as the title.
        ver = Hacer("escribir InputNombreInstalacion Baño de visitas", "tocar BotonAceptarNombre");
        Assert.Equal("Baño de visitas", Servidor.Datos.InstalacionPorId(3002).DESCRIPCION);
        Assert.Contains("Titulo: Baño de visitas", ver);

        // Un nombre que el servidor rechaza quita el bloqueo
        Assert.DoesNotContain("TextoBloqueo", Hacer("tocar BotonRenombrar", "escribir InputNombreInstalacion \"  \"", "tocar BotonAceptarNombre"));
        Assert.Equal("Baño de visitas", Servidor.Datos.InstalacionPorId(3002).DESCRIPCION);
    }

    [Fact]
    public void C28_AgendaMarcaLaRetrasadaDeHoyYLaAgendadaDelMesSiguiente()
    {
        // Takes day 5 of this month before adding a month, so the result is always valid, because
        // every month has a 5th.
        var siguiente = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 5).AddMonths(1);
        Servidor.Datos.InstalacionPorId(3002).FECHAAGENDADA = Fecha(siguiente.AddHours(10));
        // 3001 becomes AG at 00:00 today, already past, so it is the overdue one whose cell is
        // marked today.
        Servidor.Datos.InstalacionPorId(3001).STATUS = "AG";
        Servidor.Datos.InstalacionPorId(3001).FECHAAGENDADA = Fecha(DateTime.Today);
        Entrar(lineas: "tocar TogAgenda");
        var agenda = UnityEngine.Object.FindObjectOfType<ScriptInstalaciones>().AgendaCliente;
        // Marcado skips the leading cells until the one reading "1", so filler days of the
        // previous month with the same number are ignored. A cell's mark is its first child.
        bool Marcado(int dia) => agenda.BotonesCalendario.SkipWhile(b => b.GetComponent<Text>().text != "1")
            .First(b => b.GetComponent<Text>().text == dia.ToString()).transform.GetChild(0).gameObject.activeSelf;
        Assert.True(Marcado(DateTime.Today.Day));
        // Only one cell is marked in this month, because 3002 was moved to the next one.
        Assert.Equal(1, agenda.BotonesCalendario.Count(b => b.transform.GetChild(0).gameObject.activeSelf));

        // El día abre su instalación en el detalle; atrás no pasa por la pantalla de elegir instalador
        int hoy = Array.FindIndex(agenda.BotonesCalendario, b => b.transform.GetChild(0).gameObject.activeSelf);
        var ver = Hacer("tocar AgendaCliente/Contenedor/" + hoy, "tocar BotonVerDia");
        Assert.StartsWith("Pantalla: 12", ver);
        Assert.Contains("Titulo: Piso de la cocina", ver);
        // Back from a detail opened from the agenda must return to screen 13, not to the
        // installer-choice screen, and toggling menu and agenda again keeps it there.
        Assert.StartsWith("Pantalla: 13", Hacer("tocar BotonAtras"));
        Assert.StartsWith("Pantalla: 13", Hacer("tocar TogMenu", "tocar TogAgenda"));
        // Dejar la agenda por la barra apaga su toggle, que vuelve a abrirla
        Assert.StartsWith("Pantalla: 13", Hacer("tocar BotonCentral", "tocar TogAgenda"));

        // One month ahead, only the 5th is marked: 3001's cell for today belongs to the previous
        // month.
        Hacer("tocar AgendaCliente/BotonAdelante");
        Assert.True(Marcado(5));
        Assert.Equal(1, agenda.BotonesCalendario.Count(b => b.transform.GetChild(0).gameObject.activeSelf));
        // ScriptInstalaciones marca el mes igual con la fecha y hora del servidor ("05/…/aaaa hh:mm:ss")
        Hacer("tocar ConsultaInstalacionesAGRE.ConsultaConHeaders");
        Assert.True(Marcado(5));

        // Su detalle (ConsultarDia) quita los documentos del que se abrió antes
        int cinco = Array.FindIndex(agenda.BotonesCalendario, b => b.transform.GetChild(0).gameObject.activeSelf);
        Hacer("tocar ScriptInstalaciones.VerPopUpInstalacion " + cinco, "tocar ScriptInstalaciones.ConsultarDia", "tocar ScriptInstalaciones.ConsultarDia");
        var padre = UnityEngine.Object.FindObjectOfType<ScriptInstalaciones>().PadreProductos.transform.parent;
        Assert.Single(padre.GetComponentsInChildren<Text>(true), t => t.text == "Factura 70002");
    }

    [Fact]
    public async System.Threading.Tasks.Task C29_UnaNotificacionAbiertaAbreSuInstalacion()
    {
        // 3002 is made overdue as in C19. Then a push for the client's device key, with id 3002
        // and type AG, goes through the server's notification endpoint.
        Servidor.Datos.InstalacionPorId(3002).FECHAAGENDADA = Fecha(DateTime.Today.AddDays(-1).AddHours(9));
        Entrar();
        await Avisar(Servidor.Datos.ClientePorId(1001).DISPCLAVE, "Tu instalación fue agendada", "3002", "AG");
        // After the esperar 2.5 line the app must have opened screen 12 with that installation's
        // detail.
        var ver = Hacer("esperar 2.5");
        Assert.StartsWith("Pantalla: 12", ver);
        Assert.Contains("Titulo: Baño principal", ver);
    }

    /// <summary>La 3002 en curso con fotos del instalador (una imagen en blanco de 200x150) en esos estados y momentos.</summary>
    void EnCursoConFotos(params (string estado, string momento)[] fotos)
    {
        // Sets 3002 to CU and appends one evidence per tuple in order, with IMAGEN_ID counting
        // from "1". Every entry shares the same image bytes, read from the imagenes folder next to
        // the test binaries.
        var i = Servidor.Datos.InstalacionPorId(3002);
        i.STATUS = "CU";
        var imagen = System.IO.File.ReadAllBytes(System.IO.Path.Combine(AppContext.BaseDirectory, "imagenes", "galeria.png"));
        for (int n = 0; n < fotos.Length; n++)
            i.EVIDENCIA.Add(new ServidorAPI.Evidencia { IMAGEN_ID = (n + 1).ToString(), STATUS = fotos[n].estado, MOMENTO = fotos[n].momento, Datos = imagen });
    }

    [Fact]
    public void C26_AutorizarYRechazarLasFotosPendientes()
    {
        // Two pending photos, one AN and one DE. The in-progress detail must raise pop-up 18 for
        // them.
        EnCursoConFotos(("PA", "AN"), ("PA", "DE"));
        var ver = Entrar(lineas: new[] { "tocar BotonesMenuPrincipal1", "tocar PadreInstalacionesEnCurso/0" });
        Assert.Contains("PopUp: 18", ver);

        // The review shows the AN photo first, loaded at 640 wide, and after an authorization it
        // moves on to the DE one.
        ver = Hacer("tocar BotonVerFotosPendientes");
        Assert.Contains("Antes de la instalación", ver);
        Assert.Equal(640, UnityEngine.Object.FindObjectOfType<GestorInstalaciones>().imagenFotosIndividual.texture.width);
        ver = Hacer("tocar BotonAutorizarFoto");
        Assert.Contains("Después de la instalación", ver);
        // La respuesta de una sola foto no sigue con las demás pendientes
        Assert.Equal(new[] { "AU", "PA" }, Servidor.Datos.InstalacionPorId(3002).EVIDENCIA.Select(e => e.STATUS));
        // Rejecting the last pending photo closes the pop-up and stores NA for it, leaving the
        // first as AU.
        ver = Hacer("tocar BotonRechazarFoto");
        Assert.DoesNotContain("PopUp:", ver);
        Assert.Equal(new[] { "AU", "NA" }, Servidor.Datos.InstalacionPorId(3002).EVIDENCIA.Select(e => e.STATUS));

        // Rechazar todas: cada respuesta pasa a la siguiente pendiente, saltando las que ya no lo están
        var evidencia = Servidor.Datos.InstalacionPorId(3002).EVIDENCIA;
        // Resetting the second photo to PA and adding a third gives AU, PA, PA. Rejecting all must
        // change only the two pending ones.
        evidencia[1].STATUS = "PA";
        evidencia.Add(new ServidorAPI.Evidencia { IMAGEN_ID = "3", STATUS = "PA", MOMENTO = "DE", Datos = evidencia[0].Datos });
        Assert.Contains("PopUp: 18", Hacer("tocar BotonAtras", "tocar BotonAtras", "tocar BotonesMenuPrincipal1", "tocar PadreInstalacionesEnCurso/0"));
        Hacer("tocar BotonRechazarTodas");
        Assert.Equal(new[] { "AU", "NA", "NA" }, evidencia.Select(e => e.STATUS));
    }

    [Fact]
    public void C27_LasFotosAutorizadasSeVenPorMomento()
    {
        // La rechazada no se descarga y la de después (aún en curso) se salta sin pasarse del final
        EnCursoConFotos(("AU", "AN"), ("NA", "AN"), ("AU", "DU"), ("AU", "DU"), ("AU", "DE"));
        // Thumbnails are grouped by MOMENTO. The AU photo taken before fills slot 0 of
        // DescargadasAntes, and the rejected one leaves slot 1 with TexturaDefault. The second DU
        // photo lands in slot 1 of DescargadasDurante.
        var ver = Entrar(lineas: new[] { "tocar BotonesMenuPrincipal1", "tocar PadreInstalacionesEnCurso/0", "tocar BotonFotos" });
        Assert.StartsWith("Pantalla: 15", ver);
        var gestor = UnityEngine.Object.FindObjectOfType<GestorInstalaciones>();
        Assert.Equal(640, gestor.DescargadasAntes[0].texture.width);
        Assert.Equal(640, gestor.DescargadasDurante[1].texture.width);
        Assert.Same(gestor.TexturaDefault, gestor.DescargadasAntes[1].texture);
        // No exception may be logged while the downloads skip entries.
        Assert.DoesNotContain("Excepción", Registro.ToString());

        Assert.False(gestor.DescargadasDespues[0].gameObject.activeInHierarchy);
        // Tapping the first during thumbnail opens pop-up 22 with that texture. Since it is the
        // first one the back arrow is inactive, and forward must show the second during photo.
        Assert.Contains("PopUp: 22", Hacer("tocar DescargadasDurante0"));
        Assert.Same(gestor.DescargadasDurante[0].texture, gestor.ImagenPreviewDescargadas.texture);
        Assert.Contains("BotonAtrasFotoDescargada: inactivo", App.Ejecutar("ver"));
        Hacer("tocar BotonAvanzarFotoDescargada");
        Assert.Same(gestor.DescargadasDurante[1].texture, gestor.ImagenPreviewDescargadas.texture);
    }
}
