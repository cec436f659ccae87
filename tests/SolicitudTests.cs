/*
 * Follows the client from the address step to a sent installation request, then checks that the
 * installer side receives it. HastaLaDireccion logs in, confirms both products of invoice 70001
 * and lands on the address screen. HastaLosGrupos adds a street search and an exterior number and
 * sends them, reaching the installers grouped by product. Besides the text view, the tests read
 * app objects such as Administrador, ScriptInstalador and ManagerFotos directly, as well as
 * Servidor's stored data and pending messages.
 */
using System.Linq;
using PluginImagenes;
using Xunit;

/// <summary>C14–C18: dirección, instaladores cercanos, grupos, galería y la solicitud de instalación.</summary>
public class SolicitudTests : PruebaDeApp
{
    /// <summary>Sesión de Ana, los dos productos de la factura 70001 confirmados y la pantalla de la dirección.</summary>
    string HastaLaDireccion(params string[] lineas) => Abrir("cliente", new[]
    {
        "escribir inputUserLogin ana.lopez@correo.mx", "escribir inputPassLogin Clave2024!", "tocar BotonIniciarSesion",
        "tocar BotonCentral", "escribir InputFactura 70001", "tocar BotonConsultarFactura",
        "escribir PadreListadoProductos/0/Togle true", "escribir PadreListadoProductos/1/Togle true", "tocar ScriptProductos.ConfirmarProductos",
    }.Concat(lineas).ToArray());

    /// <summary>
    /// The default street plus exterior number 222 yields two installation groups.
    /// </summary>
    string HastaLosGrupos(string direccion = "reforma 222") =>
        HastaLaDireccion("escribir BusquedaDirecciones " + direccion, "escribir InputNumeroExterior 222", "tocar BotonEnviarParaBusqueda");

    [Fact]
    public void C14_BuscarDireccionListaLosResultadosYElElegidoFijaElDestino()
    {
        // A search text with no match reports that no address was found.
        var ver = HastaLaDireccion("escribir BusquedaDirecciones nada por aqui");
        Assert.Contains("TextoInformacion: No se encontró la dirección", ver);

        // Results are listed under PadreResultados. Picking index 1 writes its full address into
        // the search field and sets the target coordinates on Administrador, which are compared as
        // exact floats.
        ver = Hacer("escribir BusquedaDirecciones reforma");
        Assert.Contains("TextoInformacion: 2 direcciones encontradas", ver);
        ver = Hacer("tocar PadreResultados/1");
        Assert.Contains("BusquedaDirecciones: [Av. Paseo de la Reforma 505, Cuauhtémoc, 06500 Ciudad de México, CDMX]", ver);
        var admin = UnityEngine.Object.FindObjectOfType<Administrador>();
        Assert.Equal((19.4247f, -99.1749f), (admin.LatitudObjetivo, admin.LongitudObjetivo));
    }

    [Fact]
    public void C15_InstaladoresCercanosAgrupadosPorProductosYNingunoDaElPopUp3()
    {
        // Before the exterior number is typed, the send button is not interactable.
        var ver = HastaLaDireccion("escribir BusquedaDirecciones reforma 222");
        Assert.False(Ejemplo.Anfitrion.Buscar("BotonEnviarParaBusqueda").GetComponent<UnityEngine.UI.Button>().interactable);

        ver = Hacer("escribir InputNumeroExterior 222", "tocar BotonEnviarParaBusqueda");
        Assert.StartsWith("Pantalla: 6", ver);
        // Group 0 shows truncated product names in its second column, while group 1 has no second
        // column.
        Assert.Contains("PadreInstalacionConProductos/0/ProductosColumna2: Ovalín Blanco de sob", ver);
        Assert.Contains("PadreInstalacionConProductos/1/NombreInstalacion: [Instalación 2]", ver);
        Assert.DoesNotContain("PadreInstalacionConProductos/1/ProductosColumna2", ver);

        // Going back to screen 5 and searching an address with no nearby installers gives pop-up
        // 3.
        ver = Hacer("tocar Pantallas.goToIndexNoMov 5", "escribir BusquedaDirecciones chapultepec 480", "tocar BotonEnviarParaBusqueda");
        Assert.Contains("PopUp: 3", ver);
    }

    [Fact]
    public void C16_ProductosEInstaladoresDeUnGrupoCambioDeNombreYLlamada()
    {
        HastaLosGrupos();
        var ver = Hacer("tocar PadreInstalacionConProductos/0/BotonVerProductos");
        Assert.StartsWith("Pantalla: 7", ver);
        Assert.Contains("PadrePrefabProductos/1/TextoMedidaGrupo: <color=#ff0000>Grupo</color> Lavabos", ver);

        // Choosing an installer opens pop-up 36, which lists installers with their rating.
        ver = Hacer("tocar BotonElegirInstalador");
        Assert.Contains("PopUp: 36", ver);
        Assert.Contains("PadrePrefabInstalador/0/CalificacionInstalador: Calificación 4", ver);
        // Requesting after renaming but before selecting any installer gives pop-up 11.
        ver = Hacer("escribir inputNombreUsuarioPopUp Cocina y baño", "tocar BotonCambiarNombre", "tocar BotonSolicitarInstalador");
        Assert.Contains("PopUp: 11", ver);
        // Once the first installer is selected, calling logs a tel link, and requesting shows
        // pop-up 7 with the chosen installer.
        ver = Hacer("tocar BotonCerrarPopUp", "tocar PadrePrefabInstalador/0/TogInstalador", "tocar BotonLlamarInstalador", "tocar BotonSolicitarInstalador");
        Assert.Contains("PopUp: 7", ver);
        Assert.Contains("TextoInstaladorElegido: Pedro Sánchez", ver);
        Assert.Contains("[OpenURL] tel://5511112222", Registro.ToString());
        // The new name is kept on the name label of the saved group instance.
        Assert.Equal("Cocina y baño", UnityEngine.Object.FindObjectOfType<ScriptInstalador>().InstanciaGuardada.NombreInstalacion.text);
    }

    [Fact]
    public void C17_GaleriaDelInstaladorDescargadaYSinFotosSuFichaNoResponde()
    {
        HastaLosGrupos();
        // Opening the first installer's card shows pop-up 35, with the gallery photos loaded as
        // textures 640 pixels wide.
        var ver = Hacer("tocar PadreInstalacionConProductos/0/BotonVerInstaladores", "tocar BotonCambiarNombre", "tocar PadrePrefabInstalador/0");
        Assert.Contains("PopUp: 35", ver);
        var fotos = UnityEngine.Object.FindObjectOfType<ManagerFotos>();
        Assert.All(fotos.TexturasBase.Take(3), t => Assert.Equal(640, t.width));
        var galeria = UnityEngine.Object.FindObjectOfType<ScriptInstalador>().controladorGaleria;
        // The third raw image uses the very atlas texture object held by ManagerFotos.
        Assert.Same(fotos.TexturaAtlas, galeria.ImagenesRaw[2].texture);
        // Un marco y un círculo por foto, y ningún avance sobre las fotos que ya llegaron
        Assert.Equal((3, 3), (galeria.ImagenesRaw.Count(r => r.transform.parent.gameObject.activeSelf), galeria.CirculosReferencia.Count(c => c.gameObject.activeSelf)));
        Assert.DoesNotContain("Avance", ver);

        // In group 1 the first installer's entry is inactive, so App.Ejecutar reports that it does
        // not respond and no pop-up opens.
        ver = Hacer("tocar BotonCerrarPopUp", "tocar BotonAtras", "tocar PadreInstalacionConProductos/1/BotonVerInstaladores", "tocar BotonCerrarPopUp");
        Assert.Contains("PadrePrefabInstalador/0/NombreInstalador: Lucía", ver);
        Assert.Equal("PadrePrefabInstalador/0 no responde: está inactivo\n", App.Ejecutar("tocar PadrePrefabInstalador/0"));
        Assert.DoesNotContain("PopUp", App.Ejecutar("ver"));
    }

    [Fact]
    public void C18_LaSolicitudQuedaPendienteYLlegaAlDispositivoDelInstalador()
    {
        // The installer logs in first so that its device key, read from Servidor's data, can be
        // checked later for the notification.
        var ver = Abrir("instalador", "escribir inputUser 501", "escribir inputPassword pedro123", "tocar BotonIniciarSesion");
        Assert.Contains("TextoInstalacionesSolicitadas: 2", ver);
        string dispositivo = Servidor.Datos.InstaladorPorClave("501").DISPCLAVE;

        HastaLosGrupos();
        ver = Hacer("tocar PadreInstalacionConProductos/0/BotonVerInstaladores", "escribir inputNombreUsuarioPopUp Cocina y baño", "tocar BotonCambiarNombre",
            "tocar PadrePrefabInstalador/0/TogInstalador", "tocar BotonSolicitarInstalador", "tocar BotonEnviarSolicitud");
        Assert.StartsWith("Pantalla: 6", ver);
        // The newest installation must link contact 1001 to installer 501 with status PE, the new
        // description and group LAV for its second product.
        var nueva = Servidor.Datos.INSTALACIONES.Last();
        Assert.Equal((1001, "501", "PE", "Cocina y baño", "LAV"), (nueva.CONTACTO_ID, nueva.USUCLAVE, nueva.STATUS, nueva.DESCRIPCION, (string)nueva.PRODUCTOS[1]["GPOCLAVE"]));
        // Exactly one pending message is queued for that device; it mentions the new request and
        // carries the installation id as text.
        var aviso = Assert.Single(Servidor.Pendientes(dispositivo));
        Assert.Contains("nueva solicitud de instalación", (string)aviso["contents"]["en"]);
        Assert.Equal(nueva.INSTALACION_ID.ToString(), (string)aviso["data"]["id"]);

        // Reopening the installer app starts on screen 9 showing the request's title.
        ver = Abrir("instalador");
        Assert.StartsWith("Pantalla: 9", ver);
        Assert.Contains("Titulo: Cocina y baño", ver);
    }
}
