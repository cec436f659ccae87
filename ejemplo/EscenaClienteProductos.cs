// La escena "cliente", productos: factura (pantalla 2), QR (16), catálogo (3) y lista de productos (4) de ScriptProductos,
// y las mismas pantallas en la versión de ConsultadorProductos (varias facturas con franquicia y forma de pago, filtros por niveles, carrito).
using UnityEngine;
using UnityEngine.UI;

namespace Ejemplo
{
    public partial class EscenaCliente
    {
        /// <summary>Dónde va cada objeto de los productos, los prefabs y los objetos que el inspector comparte.</summary>
        void LugaresDeProductos()
        {
            // ScriptProductos and ConsultadorProductos are fetched once here. The rest of this
            // method either writes their fields or wires their methods by name, and
            // ConsultasDeProductos later reads what is stored here.
            var productos = Componente<ScriptProductos>();
            var consultador = Componente<ConsultadorProductos>();
            Ubicar(Pantalla(2), "InputFactura");
            Ubicar(Pantalla(16), "imagenCamara", "spriteEnfoqueQR", "fitterRawImage", "ImagenRaw");
            // Pop-up 1 gets the invoice error text and the labels of the product-info panel.
            // LabelBotonInfoProductoFactura is later reparented onto the BotonInfoProductoFactura
            // button that ConsultasDeProductos builds in this same pop-up.
            Ubicar(PopUp(1), "textoErrorFactura", "TextoNombreInfoProductoFactura", "TextoTipoInfoProductoFactura", "TextoLineaInfoProductoFactura",
                "TextoMedidaInfoProductoFactura", "TextoDescripcionInfoProductoFactura", "LabelBotonInfoProductoFactura");
            Ubicar(PopUp(18), "TextoNotificacion");

            // Catálogo de ScriptProductos: tipos, y en el segundo filtro las medidas (con sus dos campos) o los grupos, y las líneas
            var catalogo = Contenedor("Catalogo", Pantalla(3));
            // The second-filter container sits inside Catalogo, and the medidas and grupos scrolls
            // sit inside it. ConsultasDeProductos deactivates ObjetoSegundoFilto and ScrollGrupos,
            // so the second level starts hidden.
            var segundo = Contenedor("ObjetoSegundoFilto", catalogo);
            Ubicar(catalogo, "PadreCatalogoTipo", "TextosTipos", "inputsBusqueda");
            Ubicar(segundo, "ScrollFiltros", "TextosMedidasGrupos", "PadreCatalogoLineas");
            Ubicar(Contenedor("ScrollMedidas", segundo), "PadreCatalogoMedida");
            Ubicar(Contenedor("ScrollGrupos", segundo), "PadreCatalogoGrupo");
            // This container is not passed to Ubicar; it only groups InputMedida1 and InputMedida2
            // so the loop below can find them by name.
            var medidas = Contenedor("InputsMedidas", segundo);
            Tamanios["TextosTipos"] = Tamanios["TextosMedidasGrupos"] = 1;
            // The size 3 matches the three search fields that ConsultasDeProductos reads as
            // inputsBusqueda[0] to [2], one per buscador method. A smaller array would fail there
            // with an index error.
            Tamanios["inputsBusqueda"] = 3;
            Ubicar(Pantalla(4), "PadreListadoProductos", "PadreInstanciaListadoProductos");
            // For n = "2", InputMedida2's onEndEdit calls GenerarBusquedaMedidas. The argument is
            // the InputField that Find returns for that same name under medidas, so the handler
            // can tell which of the two measure fields was edited.
            foreach (var n in new[] { "1", "2" })
                Conectar(Entrada("InputMedida" + n, medidas).onEndEdit, productos, "GenerarBusquedaMedidas", medidas.Find("InputMedida" + n).GetComponent<InputField>());

            // The toggle prefab passes its own ScriptTipoProducto to FiltroSeleccionado. The
            // prefab is then stored on ScriptProductos, which uses it for the catalog filter
            // entries.
            var toggleCatalogo = Prefab<ScriptTipoProducto>("PrefabToggleCatalogo", typeof(LayoutElement), typeof(Toggle));
            Conectar(toggleCatalogo.GetComponent<Toggle>().onValueChanged, productos, "FiltroSeleccionado", toggleCatalogo);
            productos.PrefabToggleCatalogo = toggleCatalogo.gameObject;
            // This uses the same helper as the installer screens; only the handler name differs,
            // here ActivarDesactivarPanelProducto.
            productos.PrefabProductoElegible = PrefabDeProducto("PrefabProductoElegible", "ActivarDesactivarPanelProducto");

            // ConsultadorProductos: renglones de factura, sus partidas (3.2), los filtros por niveles (3.3) y la lista (4)
            var consulta = Contenedor("Consultador", Pantalla(3));
            // The container's name matters: ConsultasDeProductos finds it again with
            // Pantalla3.transform.Find("Consultador") to hang its buttons and search field.
            // Renaming it makes that lookup return null.
            Ubicar(consulta, "DropFranquicias", "DropMetodosPago", "PadreInputsFacturas", "LabelFolioFactura", "PadreInstanciasProductoFactura", "LabelCantidadProductosEnCarrito2", "BotonVerCarrito2",
                "LabelCantidadProductosEnCarrito3", "BotonVerCarrito3", "BotonAgregarProducto");
            // Screen 3.2 lives inside the Consultador container and starts inactive;
            // ConsultasDeProductos reads it back through consultador.Pantalla32.
            var p32 = Contenedor("Pantalla32", consulta);
            Ubicar(p32, "LabelCantidadProductosEnCarrito", "BotonVerCarrito");
            Enmarcar.UnionWith(new[] { "LabelCantidadProductosEnCarrito", "LabelCantidadProductosEnCarrito2", "LabelCantidadProductosEnCarrito3" });
            consultador.Pantalla3 = Pantalla(3).gameObject;
            consultador.Pantalla4 = Pantalla(4);
            consultador.Pantalla32 = p32;
            consultador.ScrollPantala33 = Desplazable("ScrollPantala33", consulta);
            // The filter headers created below go into the scroll's content, so
            // PadreListaProductos and the scroll's content are the same transform.
            consultador.PadreListaProductos = consultador.ScrollPantala33.content;
            // Both arrays hold four entries, one per filter level. Their size must equal the
            // length of filtros and the loop bound; a mismatch would throw inside the loop.
            consultador.GruposToggle = new ToggleGroup[4];
            consultador.BotonesFiltros = new Button[4];
            // Levels 2 and 3 share the caption "Línea". For example, i = 3 gives an object named
            // Filtro3 whose text reads Línea.
            string[] filtros = { "Tipo", "Grupo", "Línea", "Línea" };
            for (int i = 0; i < 4; i++)
            {
                // Encabezado de cada nivel: su texto, su botón (que lo reabre) y el grupo de sus toggles en el mismo objeto
                consultador.BotonesFiltros[i] = Texto("Filtro" + i, consultador.PadreListaProductos, filtros[i]).gameObject.AddComponent<Button>();
                consultador.GruposToggle[i] = consultador.BotonesFiltros[i].gameObject.AddComponent<ToggleGroup>();
                Conectar(consultador.BotonesFiltros[i].onClick, consultador, "ReactivarListaToggles", i);
                Conectar(Boton("BotonReestablecerFiltro", consultador.BotonesFiltros[i].transform).onClick, consultador, "ReestablecerFiltro", i);
            }

            // The invoice input row passes its own InputFolio field to ActualizarFolioFactura. Its
            // two dropdowns and the Quitar button get no listener here.
            var fila = Prefab<LayoutElement>("InstanciaInputFactura");
            Conectar(Entrada("InputFolio", fila.transform).onEndEdit, consultador, "ActualizarFolioFactura", fila.transform.Find("InputFolio").GetComponent<InputField>());
            Lista("DropdownFranquicias", fila.transform);
            Lista("DropdownFormaPago", fila.transform);
            Boton("BotonQuitar", fila.transform, "Quitar");
            consultador.InstanciaInputFactura = fila.gameObject;
            // Texto returns the label. Its parent is the prefab object itself, so
            // InstanciaTituloFactura stores the whole row, not the text.
            consultador.InstanciaTituloFactura = Texto("Titulo", Prefab<LayoutElement>("InstanciaTituloFactura").transform, "").transform.parent.gameObject;
            // The product-line prefab wires its Toggle to CambiandoValorToggleEnListaProductos
            // with that toggle as the argument. BotonInfo is created without a listener.
            var partida = Prefab<InstanciasProductos>("InstanciaProductoFactura", typeof(LayoutElement));
            Texto("Descripcion", partida.transform, "");
            var marca = Interruptor("Toggle", partida.transform);
            Conectar(marca.onValueChanged, consultador, "CambiandoValorToggleEnListaProductos", marca);
            Boton("BotonInfo", partida.transform);
            consultador.InstanciaProductoFactura = partida.gameObject;
            // This follows the same pattern as the catalog toggle, but ToggleSeleccionado belongs
            // to ConsultadorProductos and receives the item's ScriptTipoProducto.
            var objetoLista = Prefab<ScriptTipoProducto>("ObjetoLista", typeof(LayoutElement), typeof(Toggle));
            Conectar(objetoLista.GetComponent<Toggle>().onValueChanged, consultador, "ToggleSeleccionado", objetoLista);
            consultador.ObjetoLista = objetoLista.gameObject;
            // As with the invoice title, the button's parent is the prefab root, and that root is
            // what gets stored.
            var titulo = Boton("InstanciaTituloListadoProductos", Prefab<LayoutElement>("InstanciaTituloListadoProductos").transform, "");
            consultador.InstanciaTituloListadoProductos = titulo.transform.parent.gameObject;
            var descripcion = Prefab<LayoutElement>("InstanciaDescripcionListadoProductos");
            foreach (var n in new[] { "Tipo", "Grupo", "Linea" }) Texto(n, descripcion.transform, "");
            Boton("BotonEliminar", descripcion.transform);
            consultador.InstanciaDescripcionListadoProductos = descripcion.gameObject;
            // The separator prefab has a single child, Linea, that carries the Image.
            var linea = Prefab<LayoutElement>("InstanciaLinia");
            Nuevo("Linea", linea.transform).AddComponent<Image>();
            consultador.InstanciaLinia = linea.gameObject;
        }

        /// <summary>El prefab de un producto: su botón despliega o repliega la descripción.</summary>
        GameObject PrefabDeProducto(string nombre, string desplegar)
        {
            // The component's Descripcion is read right after Prefab returns, so it must already
            // be set by then. Its GameObject becomes the argument of the handler named by
            // desplegar on the same component.
            var producto = Prefab<ReferenciaProducto>(nombre, typeof(LayoutElement));
            Conectar(Boton("BotonDesplegar", producto.transform).onClick, producto, desplegar, producto.Descripcion.gameObject);
            return producto.gameObject;
        }

        /// <summary>Las consultas de productos con sus direcciones, cabeceras y eventos, y los botones de las pantallas.</summary>
        void ConsultasDeProductos()
        {
            // This reads fields assigned in LugaresDeProductos, such as consultador.Pantalla32 and
            // scanner.InputFactura, so that method must run first.
            var productos = Componente<ScriptProductos>();
            var consultador = Componente<ConsultadorProductos>();
            var scanner = Componente<ScannerQR>();
            // One ToggleGroup is added to each of the four catalog parents: tipo, medida, grupo
            // and lineas.
            foreach (var padre in new[] { productos.PadreCatalogoTipo, productos.PadreCatalogoMedida, productos.PadreCatalogoGrupo, productos.PadreCatalogoLineas })
                padre.gameObject.AddComponent<ToggleGroup>();
            productos.ObjetoSegundoFilto.SetActive(false);
            productos.ScrollGrupos.SetActive(false);
            consultador.Pantalla32.gameObject.SetActive(false);

            // Pantalla 2: por número de factura, por su QR o del catálogo
            var factura = Consulta("ConsultaProductosFactura", "/api/facturas", "pFolio");
            Conectar(factura.EventoExito, productos, "PoblarProductosDeFactura");
            // The folio field placed on screen 2 is read back from ScannerQR, and that same field
            // is handed to ConsultarPorFactura.
            var entrada = scanner.InputFactura;
            Conectar(Boton("BotonConsultarFactura", Pantalla(2), "Consultar").onClick, productos, "ConsultarPorFactura", entrada);
            var qr = Boton("BotonEscanearQR", Pantalla(2), "Escanear QR");
            // The QR button has two listeners: one switches to screen 16 without a transition, and
            // the other starts EscanearQR on the scanner.
            Conectar(qr.onClick, Vista, "goToIndexNoMov", 16);
            Conectar(qr.onClick, scanner, "EscanearQR");
            Conectar(Boton("BotonComenzarEscanerQR", Pantalla(16), "Leer QR").onClick, Componente<AppQR>(), "ComenzarEscanerQR");

            var tipos = ConsultaDeLaEscena("ConsultaTipoProducto", "/api/productos/tipos");
            // ResultadoTipos receives the query object itself as its argument. This query is run
            // at the end of this method.
            Conectar(tipos.EventoExito, productos, "ResultadoTipos", tipos);
            var medidas = Consulta("ConsultaFiltroMedidas", "/api/productos/medidas", "pTipClave", "pMedida1", "pMedida2");
            Conectar(medidas.EventoExito, productos, "ResultadoMedidas");
            // When the measures query comes back empty, the existing measure entries are destroyed
            // through DestruirHijosMedidas.
            Conectar(medidas.EventoVacio, productos, "DestruirHijosMedidas");
            var grupos = Consulta("ConsultaFiltroGrupos", "/api/productos/grupos", "pTipClave");
            // On success and on error the lock screen is hidden, so a failed groups request does
            // not leave it up. No EventoVacio listener is attached here.
            Conectar(grupos.EventoExito, Vista, "DesactivarPantallaBloqueo");
            Conectar(grupos.EventoExito, productos, "ResultadoGrupos", grupos);
            Conectar(grupos.EventoError, Vista, "DesactivarPantallaBloqueo");
            // Both line queries use /api/productos/lineas. They differ only in the second key,
            // pGpoClave or pMedClave, and in which Resultado method receives the answer.
            Conectar(Consulta("ConsultaFiltroLineasXGrupo", "/api/productos/lineas", "pTipClave", "pGpoClave").EventoExito, productos, "ResultadoLineaXGrupos");
            Conectar(Consulta("ConsultaFiltroLineasXMedida", "/api/productos/lineas", "pTipClave", "pMedClave").EventoExito, productos, "ResultadoLineaXMedida");
            string[] buscadores = { "BuscadorTipo", "BuscadorMedidaGrupo", "BuscadorLinea" };
            // For i = 1, inputsBusqueda[1].onEndEdit calls BuscadorMedidaGrupo with
            // inputsBusqueda[1] as its argument.
            for (int i = 0; i < 3; i++) Conectar(productos.inputsBusqueda[i].onEndEdit, productos, buscadores[i], productos.inputsBusqueda[i]);
            Conectar(Boton("BotonConfirmarProductos", Pantalla(4), "Confirmar").onClick, productos, "ConfirmarProductos");
            var limpiar = Boton("BotonLimpiarLista", Pantalla(4), "Limpiar");
            // One click on Limpiar calls both ReestablecerFiltros and LimpiarCarrito.
            Conectar(limpiar.onClick, productos, "ReestablecerFiltros");
            Conectar(limpiar.onClick, productos, "LimpiarCarrito");

            // ConsultadorProductos
            var facturas = Consulta("ConsultaFacturas", "/api/facturas", "pFolio", "pEmpNum", "pTipo", "pClaveApp=APP_KEY_PLACEHOLDER", "Authorization");
            // Each successful invoice response reaches two handlers: GenerarElementosDesdeFactura,
            // then ConsultarCadaFacturaIngresada.
            Conectar(facturas.EventoExito, consultador, "GenerarElementosDesdeFactura");
            Conectar(facturas.EventoExito, consultador, "ConsultarCadaFacturaIngresada");
            // The franchises and payment-methods queries are kept in locals because they are run
            // at the end of this method.
            var franquicias = Consulta("ConsultaFranquicias", "/api/franquicias");
            Conectar(franquicias.EventoExito, consultador, "PoblarDropFranquicias");
            var formas = Consulta("ConsultaFormasPago", "/api/formaspago");
            Conectar(formas.EventoExito, consultador, "PoblarDropFormasPago");
            // This query is not kept in a local. The final loop reaches it as
            // consultador.ConsultaTipoProductos, so that field must hold this query by then.
            Conectar(Consulta("ConsultaTipoProductos", "/api/productos/tipos").EventoExito, consultador, "CrearFiltroTipo");
            Conectar(Consulta("ConsultaSegundoFiltro", "/api/productos/grupos", "pTipClave").EventoExito, consultador, "CrearFiltroSegundoNivel");
            Conectar(Consulta("ConsultaMedidas", "/api/productos/medidas", "pTipClave", "pMedida2", "pMedida1").EventoExito, consultador, "CrearFiltroMedidas");
            Conectar(Consulta("ConsultaLineas", "/api/productos/lineas", "pTipClave", "pGpoClave").EventoExito, consultador, "CrearFiltroLineas");
            Conectar(Consulta("ConsultaFinal", "/api/productos/lineas", "pMedClave").EventoExito, consultador, "CrearFiltroFinal");
            // Find returns null if no child is named Consultador. The buttons and search field
            // below would then fail.
            var consultadorPantalla = consultador.Pantalla3.transform.Find("Consultador");
            Conectar(Boton("BotonAgregarFactura", consultadorPantalla, "Agregar factura").onClick, consultador, "AgregarNuevoCampoEntrada");
            // Limpiar y reiniciar vacían el carrito: sus botones también actualizan su cuenta
            foreach (var (boton, texto, metodo) in new[] { ("BotonLimpiarFacturas", "Limpiar", "LimpiarPantalla"), ("BotonReiniciar", "Reiniciar", "ReiniciarTodo") })
            {
                var vaciar = Boton(boton, consultadorPantalla, texto);
                foreach (var m in new[] { metodo, "ActualizarCarritoCompras", "ActualizarBotonCarrito" }) Conectar(vaciar.onClick, consultador, m);
            }
            var agregarQuitar = Boton("BotonInfoProductoFactura", PopUp(1));
            // The false argument keeps the label's local position and size, so it lays out inside
            // the new button instead of keeping its old world placement.
            consultador.LabelBotonInfoProductoFactura.transform.SetParent(agregarQuitar.transform, false);
            Conectar(agregarQuitar.onClick, consultador, "CambiarToggleBotonPresionado");
            Conectar(agregarQuitar.onClick, Emergentes, "hidePopUp");
            // PadreInputsFacturas, the parent that holds the invoice input rows, is passed so the
            // handler can read every row.
            Conectar(Boton("BotonConsultarFacturas", consultadorPantalla, "Consultar facturas").onClick, consultador, "AgregarElementosInputAConsulta", consultador.PadreInputsFacturas);
            var busqueda = Entrada("InputBusquedaProductos", consultadorPantalla);
            Conectar(busqueda.onEndEdit, consultador, "BusquedaProductos", busqueda);
            Conectar(consultador.BotonAgregarProducto.onClick, consultador, "AgregarProducto");
            // The add-product button starts non-interactable.
            consultador.BotonAgregarProducto.interactable = false;
            // All three cart buttons behave the same: each shows screen 4 as an overlay and calls
            // ConsultarLista.
            foreach (var ver in new[] { consultador.BotonVerCarrito, consultador.BotonVerCarrito2, consultador.BotonVerCarrito3 })
            {
                Conectar(ver.onClick, Vista, "goToIndexOverlay", 4);
                Conectar(ver.onClick, consultador, "ConsultarLista");
            }

            // Del menú al catálogo. Los tipos (de las dos versiones), las franquicias y las formas de pago se piden una vez, al
            // abrir la app: ResultadoTipos y CrearFiltroTipo los agregan a los que ya hay
            Conectar(Boton("BotonCatalogo", Pantalla(2), "Catálogo").onClick, Vista, "goToIndexNoMov", 3);
            // This runs last, after every EventoExito listener above is attached. The results then
            // reach ResultadoTipos, CrearFiltroTipo, PoblarDropFranquicias and
            // PoblarDropFormasPago.
            foreach (var c in new[] { tipos, consultador.ConsultaTipoProductos, franquicias, formas }) c.ConsultaConHeaders();
        }
    }
}
