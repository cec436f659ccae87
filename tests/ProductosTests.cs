/*
 * Drives the client app with scripted tap and typing lines and checks the text view it returns for
 * the product screens. It covers looking up an invoice by number or by a scanned QR, picking a
 * product from the catalog by type and size, confirming marked products, and the multi-invoice
 * catalog with level filters and a cart. Each test starts from AbrirEnProductos and keeps acting
 * on the same open app through Hacer. Every assertion therefore depends on the screen and
 * selections left by the earlier steps.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>C9–C13: los productos del cliente (factura, QR, catálogo, confirmar y ConsultadorProductos).</summary>
public class ProductosTests : PruebaDeApp
{
    /// <summary>
    /// Puts the two taps that close the start pop-up and enter the product screen in front of the
    /// caller's lines. With no lines it returns just those two, so every test lands on the same
    /// starting screen.
    /// </summary>
    string AbrirEnProductos(params string[] lineas) => Abrir("cliente", new[] { "tocar BotonCerrarPopUp", "tocar BotonCentral" }.Concat(lineas).ToArray());

    [Fact]
    public void C9_ProductosDeUnaFacturaYFacturaDesconocida()
    {
        // An invoice number with no match leaves the user where they were and shows pop-up 1 with
        // the error text instead of changing screen.
        var ver = AbrirEnProductos("escribir InputFactura 99999", "tocar BotonConsultarFactura");
        Assert.Contains("PopUp: 1", ver);
        Assert.Contains("textoErrorFactura: Las factura solicitada no existe", ver);

        // Hacer continues in the same app instance, so the known invoice is typed over the failed
        // one. Its products then appear on screen 4 in list order, with the size shown for the
        // tile and the group for the washbasin.
        ver = Hacer("escribir InputFactura 70001", "tocar BotonConsultarFactura");
        Assert.StartsWith("Pantalla: 4", ver);
        Assert.Contains("PadreListadoProductos/0/Descripcion: Loseta Cerámica Gris 40x40", ver);
        Assert.Contains("PadreListadoProductos/1/Descripcion: Ovalín Blanco de sobreponer", ver);
        Assert.Contains("PadreListadoProductos/0/TextoMedidaGrupo: <color=#ff0000>Medida</color> 40x40", ver);
        Assert.Contains("PadreListadoProductos/1/TextoMedidaGrupo: <color=#ff0000>Grupo</color> Lavabos", ver);
    }

    [Fact]
    public void C10_ElQRDeLaFacturaLlenaSuNumeroYRegresa()
    {
        // UNITY_CAMARA points the camera at a stored QR image under the test output folder. The
        // 1.5 wait lets the scan complete before the view is captured.
        Environment.SetEnvironmentVariable("UNITY_CAMARA", Path.Combine(AppContext.BaseDirectory, "datos", "qr-factura-70001.png"));
        var ver = AbrirEnProductos("tocar BotonEscanearQR", "esperar 1.5");
        // After a successful read the app is back on screen 2, and the invoice id taken from the
        // QR text is placed in InputFactura.
        Assert.StartsWith("Pantalla: 2", ver);
        Assert.Contains("InputFactura: [70001]", ver);

        Hacer("tocar AppQR.ComenzarEscanerQR");
        // Registro holds the log output, where the full decoded text appears with the invoice id
        // as a query parameter.
        Assert.Contains("DECODED TEXT FROM QR: https://facturas.syrorel.mx/consulta?tipo=CO&id=70001", Registro.ToString());

        // El id puede venir en la dirección misma, antes de los demás parámetros
        Environment.SetEnvironmentVariable("UNITY_CAMARA", Path.Combine(AppContext.BaseDirectory, "datos", "qr-factura-70002.png"));
        // A fresh AbrirEnProductos reopens the client, so the second image is read from a clean
        // start.
        Assert.Contains("InputFactura: [70002]", AbrirEnProductos("tocar BotonEscanearQR", "esperar 1.5"));
    }

    [Fact]
    public void C11_DelCatalogoTipoYMedidaAgreganElProducto()
    {
        // Catalog types are listed as toggles in order, and index 2 is the bathroom furniture type
        // that the test uses again at the end.
        var ver = AbrirEnProductos("tocar BotonCatalogo");
        Assert.Contains("PadreCatalogoTipo/2/TextoToggle: Muebles de baño", ver);

        // Choosing type 0 and typing 6 in the first size field filters the size toggles to those
        // matching it, such as 60x120 at index 1.
        ver = Hacer("tocar PadreCatalogoTipo/0", "escribir InputMedida1 6");
        Assert.Contains("PadreCatalogoMedida/1/TextoToggle: 60x120", ver);
        // A first size with no matching entry leaves no size toggles at all.
        ver = Hacer("escribir InputMedida1 9");
        Assert.DoesNotContain("PadreCatalogoMedida/0", ver);

        // With both size fields set to 6, tapping the first remaining toggle adds that product and
        // jumps to the product list on screen 4.
        ver = Hacer("escribir InputMedida1 6", "escribir InputMedida2 6", "tocar PadreCatalogoMedida/0");
        Assert.StartsWith("Pantalla: 4", ver);
        Assert.Contains("PadreListadoProductos/0/TextoTitulo: Loseta 60x60", ver);

        // goToIndexNoMov 3 returns to the catalog screen, where the bathroom furniture type shows
        // groups instead of sizes.
        ver = Hacer("tocar Pantallas.goToIndexNoMov 3", "tocar PadreCatalogoTipo/2");
        Assert.Contains("PadreCatalogoGrupo/1/TextoToggle: Sanitarios", ver);
    }

    [Fact]
    public void C12_ConfirmarSinMarcarDaElPopUp2YMarcadosPasanALaDireccion()
    {
        // Confirming before any product is marked shows pop-up 2 instead of moving on.
        var ver = AbrirEnProductos("escribir InputFactura 70001", "tocar BotonConsultarFactura", "tocar ScriptProductos.ConfirmarProductos");
        Assert.Contains("PopUp: 2", ver);

        // Marking only the second product's toggle and confirming moves to screen 5.
        ver = Hacer("escribir PadreListadoProductos/1/Togle true", "tocar ScriptProductos.ConfirmarProductos");
        Assert.StartsWith("Pantalla: 5", ver);
        // ProductosConfirmados must hold exactly the marked product, with the article number, type
        // key and group key that invoice 70001 gives it.
        var confirmado = Assert.Single(UnityEngine.Object.FindObjectOfType<ScriptProductos>().ProductosConfirmados);
        Assert.Equal((50110, "0003", "LAV"), (confirmado.artnum, confirmado.tipClave, confirmado.gpoClave));
    }

    [Fact]
    public void C13_FacturasConFranquiciaFiltrosPorNivelYCarrito()
    {
        // Consulting with empty folio rows gives the empty-fields notice.
        var ver = AbrirEnProductos("tocar BotonCatalogo", "tocar BotonAgregarFactura", "tocar BotonConsultarFacturas");
        Assert.Contains("TextoNotificacion: Uno o mas de los campos estan vacíos", ver);
        // Two rows with the same folio are rejected as repeated.
        ver = Hacer("escribir PadreInputsFacturas/0/InputFolio 70001", "tocar BotonAgregarFactura", "escribir PadreInputsFacturas/1/InputFolio 70001", "tocar BotonConsultarFacturas");
        Assert.Contains("TextoNotificacion: Uno o mas de los campos estan repetidos", ver);

        // The second row gets a different folio and non-default franchise and payment choices.
        // Tapping OVB001 then marks that item, which raises the cart count to 1.
        ver = Hacer("tocar BotonCerrarPopUp", "escribir PadreInputsFacturas/1/InputFolio 70002", "escribir PadreInputsFacturas/1/DropdownFranquicias 1",
            "escribir PadreInputsFacturas/1/DropdownFormaPago 1", "tocar BotonConsultarFacturas", "tocar OVB001");
        Assert.Contains("PadreInstanciasProductoFactura/1/Descripcion: Porcelanato Marfil 60x60", ver);
        Assert.Contains("LabelCantidadProductosEnCarrito: 1", ver);
        // Info on an already marked item offers removal. Confirming it unmarks the item, shown by
        // the empty brackets, and repeating both taps marks it again.
        ver = Hacer("tocar PadreInstanciasProductoFactura/4/BotonInfo");
        Assert.Contains("TextoNombreInfoProductoFactura: Ovalín Blanco de sobreponer", ver);
        Assert.Contains("LabelBotonInfoProductoFactura: Quitar de la lista", ver);
        ver = Hacer("tocar BotonInfoProductoFactura");
        Assert.Contains("OVB001: ( )", ver);
        Assert.Contains("OVB001: (x)", Hacer("tocar PadreInstanciasProductoFactura/4/BotonInfo", "tocar BotonInfoProductoFactura"));

        // Adhesivo trae sus grupos; otro tipo y otro grupo se eligen tras reabrir su nivel
        Assert.Contains("PEG: ( )", Hacer("tocar 0002"));
        // Filtro0 and Filtro1 reopen the type and group levels. Picking a product at the last
        // level and adding it brings the second cart counter to 2.
        ver = Hacer("tocar Filtro0", "tocar 0003", "tocar SAN", "tocar Filtro1", "tocar LAV", "tocar \"Ovalín Blanco\"", "tocar BotonAgregarProducto");
        Assert.Contains("LabelCantidadProductosEnCarrito2: 2", ver);
        // Adding the same product a second time is refused with a notice.
        ver = Hacer("tocar BotonAgregarProducto");
        Assert.Contains("TextoNotificacion: El producto ya fue agregado", ver);

        // Removing row 1 in the cart leaves the added washbasin at row 0. The split checks that
        // the removed invoice item no longer appears after that row.
        ver = Hacer("tocar BotonVerCarrito2", "tocar PadreInstanciaListadoProductos/1/BotonEliminar");
        Assert.Contains("PadreInstanciaListadoProductos/0/InstanciaTituloListadoProductos/Text: Lavabos Ovalín Blanco", ver);
        Assert.DoesNotContain("Ovalín Blanco de sobreponer", ver.Split("PadreInstanciaListadoProductos/0")[1]);
    }

    [Fact]
    public void C13_ElUltimoNivelSeAgregaConSuBotonYReiniciarVaciaLaCuenta()
    {
        // Walking through type, size group, size and product does not by itself put anything in
        // the cart.
        var ver = AbrirEnProductos("tocar BotonCatalogo", "tocar 0001", "tocar 60", "tocar 6060", "tocar \"Porcelanato Madera\"");
        Assert.DoesNotContain("LabelCantidadProductosEnCarrito", ver);
        // En la forma anterior (CrearProductosDesdeToggle), eliminar el producto lo saca también del carrito
        ver = Hacer("tocar ConsultadorProductos.CrearProductosDesdeToggle \"Porcelanato Madera\"", "tocar Pantallas.goToIndexNoMov 4",
            "tocar PadreInstanciaListadoProductos/1/BotonEliminar", "tocar BotonAtras");
        // Products created through CrearProductosDesdeToggle and then deleted on screen 4 leave
        // the cart counter absent.
        Assert.DoesNotContain("LabelCantidadProductosEnCarrito", ver);
        // The last-level button adds the product without any pop-up, and the second counter shows
        // 1.
        ver = Hacer("tocar BotonAgregarProducto");
        Assert.DoesNotContain("PopUp:", ver);
        Assert.Contains("LabelCantidadProductosEnCarrito2: 1", ver);
        Assert.Contains("InstanciaTituloListadoProductos/Text: Loseta Porcelanato Madera", Hacer("tocar BotonVerCarrito2"));

        // BotonReiniciar empties the cart: the counter disappears and the cart button becomes
        // inactive.
        ver = Hacer("tocar BotonAtras", "tocar BotonReiniciar");
        Assert.DoesNotContain("LabelCantidadProductosEnCarrito", ver);
        Assert.Contains("BotonVerCarrito2: inactivo", ver);
    }
}
