/*
 * Runs the product picker: the user picks a type, then a measure or a group, and each pick becomes
 * a Productos in ProductosCarrito, shown as a toggleable item under PadreListadoProductos; invoice
 * lines found by folio can be added too. ConsultasAPI components make the requests, and the
 * Resultado methods parse their JSON Resultado with JsonUtility into toggle prefabs. The Id_ and
 * Nombre_ fields hold the current selection for later steps, so a type must be picked first.
 * ConfirmarProductos turns the checked items into ProductosConfirmados.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScriptProductos : MonoBehaviour
{
    public GameObject objetoPantallaCargando;

    [Header("Referencias a Pantalla Factura")]
    public ConsultasAPI ConsultaProductosFactura;
    public Text textoErrorFactura;

    [Header("Referencias a Pantalla Catalogo")]
    public GameObject PrefabToggleCatalogo;
    public Transform PadreCatalogoTipo;
    public Transform PadreCatalogoMedida;
    public Transform PadreCatalogoGrupo;
    public Transform PadreCatalogoLineas;

    public ConsultasAPI ConsultaFiltroMedidas;
    public ConsultasAPI ConsultaFiltroGrupos;
    public ConsultasAPI ConsultaFiltroLineasXGrupo;
    public ConsultasAPI ConsultaFiltroLineasXMedida;

    /// <summary>
    /// Every label here is rewritten with the chosen type name when a type toggle is picked;
    /// TextosMedidasGrupos likewise shows the chosen measure or group.
    /// </summary>
    public Text[] TextosTipos;
    public Text[] TextosMedidasGrupos;
    public GalleryController ScrollFiltros;
    public GameObject InputsMedidas;
    public GameObject ScrollMedidas;
    public GameObject ScrollGrupos;

    /// <summary>
    /// Candidates built from catalogue picks; each new entry gets PRODUCTO = current count + 1, so
    /// with two entries the next one is 3.
    /// </summary>
    public List<Productos> ProductosCarrito;
    public List<Producs> ProductosConfirmados;


    /// <summary>
    /// Read from the catalogue parents in Start; both line lists share the last group, so a line
    /// picked by measure and one picked by group exclude each other.
    /// </summary>
    ToggleGroup GrupoTogleCatalogoTipo;
    ToggleGroup GrupoTogleCatalogoMedida;
    ToggleGroup GrupoTogleCatalogoGrupo;
    ToggleGroup GrupoTogleCatalogoLineaXMedida;

    public GameObject ObjetoSegundoFilto;

    View _View;
    ViewsManager _viewsManager;

    #region Prop Tipo
    /// <summary>
    /// Current selection, written by FiltroSeleccionado and read when building cart entries, list
    /// labels and the measure query; a new type pick does not reset the measure or group values.
    /// </summary>
    string Id_Tipo;
    string Id_Medida;
    string Id_Grupo;
    string Id_Linea;
    string Nombre_Tipo;
    string Nombre_Medida;
    string Nombre_Grupo;
    string Nombre_Linea;
    #endregion

    public InputField[] inputsBusqueda;

    [Header("Referencias a Pantalla Listado de Productos")]
    public GameObject PrefabProductoElegible;
    public Transform PadreListadoProductos;
    public Sprite spriteDocumento;
    public Sprite spriteProducto;

    void Start()
    {
        // The lists are created here, so LimpiarCarrito and the selection handlers need Start to
        // have run; any list set in the Inspector is replaced.
        ProductosCarrito = new List<Productos>();
        ProductosConfirmados = new List<Producs>();

        // Each catalogue parent must carry a ToggleGroup; if one is missing the field stays null
        // and toggles added under it are not grouped.
        GrupoTogleCatalogoTipo = PadreCatalogoTipo.GetComponent<ToggleGroup>();
        GrupoTogleCatalogoMedida = PadreCatalogoMedida.GetComponent<ToggleGroup>();
        GrupoTogleCatalogoGrupo = PadreCatalogoGrupo.GetComponent<ToggleGroup>();
        GrupoTogleCatalogoLineaXMedida = PadreCatalogoLineas.GetComponent<ToggleGroup>();

        _View = FindObjectOfType<View>();
        _viewsManager = FindObjectOfType<ViewsManager>();
    }

    

    #region Productos
    public void LimpiarCarrito()
    {
        // Clears only the data; items already shown in the product list stay until
        // ReestablecerFiltros destroys them.
        ProductosCarrito.Clear();
    }

    public void ConsultarPorFactura(InputField InputFactura)
    {
        // Sends the input text as the pFolio header; the answer is handled later from the query's
        // Resultado by PoblarProductosDeFactura.
        ConsultaProductosFactura.ReemplazarCabecera("pFolio", InputFactura.text);
        ConsultaProductosFactura.ConsultaConHeaders();
    }

    public void ReestablecerFiltros()
    {
        // Includes inactive items so hidden ones go too; Destroy takes effect at frame end, so a
        // lookup later in this frame still finds them. ProductosCarrito is left untouched.
        ReferenciaProducto[] ReferenciasProductosAEliminar = PadreListadoProductos.GetComponentsInChildren<ReferenciaProducto>(true);
        for(int i = 0; i < ReferenciasProductosAEliminar.Length; i++)
            Destroy(ReferenciasProductosAEliminar[i].gameObject);
    }
    #endregion

    #region Catalogo

    public void BuscadorTipo(InputField CampoEntrada)
    {
        // Case-insensitive substring filter: each label's parent is shown when the label contains
        // the typed text, so an empty input shows all, and "ab" keeps "Cable" but hides "Bano".
        // Inactive labels are included so hidden items can reappear.
        Text[] elementosFiltrados = PadreCatalogoTipo.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < elementosFiltrados.Length; i++)
        {
            if (elementosFiltrados[i].text.ToLower().Contains(CampoEntrada.text.ToLower()))
            {
                elementosFiltrados[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                elementosFiltrados[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void BuscadorMedidaGrupo(InputField CampoEntrada)
    {
        // Filters whichever list is visible: measures while ScrollMedidas is active in the
        // hierarchy, otherwise groups, with the same substring test as BuscadorTipo.
        Text[] elementosFiltrados = ScrollMedidas.gameObject.activeInHierarchy ? PadreCatalogoMedida.GetComponentsInChildren<Text>(true) : PadreCatalogoGrupo.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < elementosFiltrados.Length; i++)
        {
            if (elementosFiltrados[i].text.ToLower().Contains(CampoEntrada.text.ToLower()))
            {
                elementosFiltrados[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                elementosFiltrados[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void BuscadorLinea(InputField CampoEntrada)
    {
        Text[] elementosFiltrados = PadreCatalogoLineas.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < elementosFiltrados.Length; i++)
        {
            // Unlike the other filters this matches only at the start: "ro" keeps "Roma" but hides
            // "Caro".
            if (elementosFiltrados[i].text.ToLower().StartsWith(CampoEntrada.text.ToLower()))
            {
                elementosFiltrados[i].transform.parent.gameObject.SetActive(true);
            }
            else
            {
                elementosFiltrados[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// With FiltroLoseta the measure inputs and scroll are shown and the gallery moves to page 1,
    /// while measures are fetched only later by GenerarBusquedaMedidas; otherwise a "Cargando..."
    /// block is shown and groups are queried by the type key, and ResultadoGrupos swaps the
    /// scrolls.
    /// </summary>
    IEnumerator RutinaEsperaActivar(bool FiltroLoseta, string clave)
    {
        yield return new WaitForEndOfFrame();
        if (FiltroLoseta)
        {
            InputsMedidas.SetActive(true);
            ScrollMedidas.SetActive(true);
            ScrollGrupos.SetActive(false);
            ScrollFiltros.updatePage(1);

        }
        else
        {
            _View.ActivarPantallaBloqueo("Cargando...");
            InputsMedidas.SetActive(false);
            ConsultaFiltroGrupos.ReemplazarCabecera("pTipClave", clave);
            ConsultaFiltroGrupos.ConsultaConHeaders();
        }


    }

    /// <summary>
    /// Dispatches on the kind of toggle picked: a type pick stores the selection and opens the
    /// second filter, a measure or group pick adds a cart entry, renders it through
    /// LlenarPantallaProductos and changes the view, and line picks do nothing.
    /// </summary>
    public void FiltroSeleccionado(ScriptTipoProducto ToggleSeleccionado)
    {
        Productos Producto;
        switch (ToggleSeleccionado.TipoProducto)
        {
            case ConsultadorProductos.EnumTiposProductos.Tipo:

                Id_Tipo = ToggleSeleccionado.Id_Clave;
                Nombre_Tipo = ToggleSeleccionado.TextoToggle.text;
                for (int i = 0; i < inputsBusqueda.Length; i++)
                {
                    inputsBusqueda[i].text = string.Empty;
                }
                for (int i = 0; i < TextosTipos.Length; i++)
                {
                    TextosTipos[i].text = "<color=#ff0000>Tipo</color> " + Nombre_Tipo;
                }

                ObjetoSegundoFilto.SetActive(true);
                // Type key "0001" takes the measure path in RutinaEsperaActivar; any other key
                // takes the group path.
                StartCoroutine(RutinaEsperaActivar(ToggleSeleccionado.Id_Clave.Equals("0001"), ToggleSeleccionado.Id_Clave));
                break;
            case ConsultadorProductos.EnumTiposProductos.Medida:
                ObjetoSegundoFilto.SetActive(true);
                Id_Medida = ToggleSeleccionado.Id_Clave;
                Nombre_Medida = ToggleSeleccionado.TextoToggle.text;
                for (int i = 0; i < TextosMedidasGrupos.Length; i++)
                {
                    TextosMedidasGrupos[i].text = "<color=#ff0000>Medida</color> " + Nombre_Medida;
                }
                // Built from the stored type plus this measure and named with both names joined by
                // a space; GPOCLAVE is left unset.
                Producto = new Productos();
                Producto.PRODUCTO = ProductosCarrito.Count + 1;
                Producto.TIPCLAVE = Id_Tipo;
                Producto.TIPO_NOMBRE = Nombre_Tipo;
                Producto.MEDCLAVE = Id_Medida;
                Producto.MEDIDA_NOMBRE = Nombre_Medida;
                Producto.NOMBREARTICULO = Nombre_Tipo + " " + Nombre_Medida;
                if (!ProductosCarrito.Contains(Producto))
                    ProductosCarrito.Add(Producto);
                // true makes the new list items show the Medida label with Nombre_Medida.
                LlenarPantallaProductos(true);
                _View.goToIndexOverlay(4);
                _View.RemoveIndex(3);
                break;
            case ConsultadorProductos.EnumTiposProductos.Grupo:
                Id_Grupo = ToggleSeleccionado.Id_Clave;
                Nombre_Grupo = ToggleSeleccionado.TextoToggle.text;
                for (int i = 0; i < TextosMedidasGrupos.Length; i++)
                {
                    TextosMedidasGrupos[i].text = "<color=#ff0000>Grupo</color> " + Nombre_Grupo;
                }
                // Group entries carry only the type and group keys and are named after the group
                // alone; an Id_Medida left from an earlier pick is not copied.
                Producto = new Productos();
                Producto.PRODUCTO = ProductosCarrito.Count + 1;
                Producto.TIPCLAVE = Id_Tipo;
                Producto.TIPO_NOMBRE = Nombre_Tipo;
                Producto.GPOCLAVE = Id_Grupo;
                Producto.GRUPO_NOMBRE = Nombre_Grupo;
                Producto.NOMBREARTICULO = Nombre_Grupo;
                if (!ProductosCarrito.Contains(Producto))
                    ProductosCarrito.Add(Producto);
                LlenarPantallaProductos(false);
                _View.goToIndexOverlay(4);
                _View.RemoveIndex(3);
                break;
            case ConsultadorProductos.EnumTiposProductos.LineaMedida:

                break;
            case ConsultadorProductos.EnumTiposProductos.LineaGrupo:
                break;
            default:
                break;

        }
        
                
    }

    public void ResultadoTipos(ConsultasAPI ConsultaTipoProducto)
    {
        TiposArticulo ListaTipoProductos = new TiposArticulo();
        // Existing type toggles are not removed first, so each call appends another full set.
        ListaTipoProductos = JsonUtility.FromJson<TiposArticulo>(ConsultaTipoProducto.Resultado);
        for (int i = 0; i < ListaTipoProductos.TIPOS.Length; i++)
        {
            GameObject Obj = (GameObject)Instantiate(PrefabToggleCatalogo, PadreCatalogoTipo, false);
            Obj.GetComponentInChildren<Toggle>().group = GrupoTogleCatalogoTipo;
            ScriptTipoProducto components = Obj.GetComponent<ScriptTipoProducto>();
            components.TextoToggle.text = ListaTipoProductos.TIPOS[i].TIPO;
            components.TipoProducto = ConsultadorProductos.EnumTiposProductos.Tipo;
            components.Id_Clave = ListaTipoProductos.TIPOS[i].TIPCLAVE;

        }
    }

    public void GenerarBusquedaMedidas(InputField InputBuscador)
    {
        // The input's GameObject name picks the header: a name containing "1", such as "Medida1",
        // sets pMedida1, any other sets pMedida2. Id_Tipo is sent too, so a type must be chosen
        // first.
        ConsultaFiltroMedidas.ReemplazarCabecera(InputBuscador.name.Contains("1") ? "pMedida1" : "pMedida2", InputBuscador.text);
        ConsultaFiltroMedidas.ReemplazarCabecera("pTipClave", Id_Tipo);
        ConsultaFiltroMedidas.ConsultaConHeaders();
    }

    public void ResultadoMedidas()
    {
        // Without includeInactive only active items are found, so items whose root a search
        // deactivated are not destroyed here.
        ScriptTipoProducto[] Elementos = PadreCatalogoMedida.GetComponentsInChildren<ScriptTipoProducto>();
        for (int i = 0; i < Elementos.Length; i++)
            Destroy(Elementos[i].gameObject);

        FiltrosMedida ListaMedidas = new FiltrosMedida();
        ListaMedidas = JsonUtility.FromJson<FiltrosMedida>(ConsultaFiltroMedidas.Resultado);
        for (int i = 0; i < ListaMedidas.MEDIDAS.Length; i++)
        {
            GameObject Obj = (GameObject)Instantiate(PrefabToggleCatalogo, PadreCatalogoMedida, false);
            ScriptTipoProducto components = Obj.GetComponent<ScriptTipoProducto>();
            Obj.GetComponent<Toggle>().group = GrupoTogleCatalogoMedida;
            components.TextoToggle.text = ListaMedidas.MEDIDAS[i].MEDIDA;
            components.TipoProducto = ConsultadorProductos.EnumTiposProductos.Medida;
            components.Id_Clave = ListaMedidas.MEDIDAS[i].MEDCLAVE;
        }

        // An empty answer fires the query's EventoVacio after the old items were cleared.
        if (ListaMedidas.MEDIDAS.Length == 0)
            ConsultaFiltroMedidas.EventoVacio.Invoke();
    }

    public void DestruirHijosMedidas()
    {
        ScriptTipoProducto[] Elementos = PadreCatalogoMedida.GetComponentsInChildren<ScriptTipoProducto>();
        for (int i = 0; i < Elementos.Length; i++)
            Destroy(Elementos[i].gameObject);
    }

    public void ResultadoGrupos(ConsultasAPI ConsultaGrupoProducto)
    {
        // Hides the measure list and shows the group list before rebuilding, then returns the
        // filter gallery to page 1.
        ScrollMedidas.SetActive(false);
        ScrollGrupos.SetActive(true);
        FiltroGrupos ListaGrupos = new FiltroGrupos();
        ListaGrupos = JsonUtility.FromJson<FiltroGrupos>(ConsultaGrupoProducto.Resultado);
        ScriptTipoProducto[] Elementos = PadreCatalogoGrupo.GetComponentsInChildren<ScriptTipoProducto>();
        for (int i = 0; i < Elementos.Length; i++)
            Destroy(Elementos[i].gameObject);
        for (int i = 0; i < ListaGrupos.GRUPOS.Length; i++)
        {
            GameObject Obj = (GameObject)Instantiate(PrefabToggleCatalogo, PadreCatalogoGrupo, false);
            Obj.GetComponentInChildren<Toggle>().group = GrupoTogleCatalogoGrupo;
            ScriptTipoProducto components = Obj.GetComponent<ScriptTipoProducto>();
            components.TextoToggle.text = ListaGrupos.GRUPOS[i].GRUPOS;
            components.TipoProducto = ConsultadorProductos.EnumTiposProductos.Grupo;
            components.Id_Clave = ListaGrupos.GRUPOS[i].GPOCLAVE;
        }
        ScrollFiltros.updatePage(1);
    }

    /// <summary>
    /// Old line toggles are not destroyed, so results append to whatever PadreCatalogoLineas holds;
    /// both line builders share that parent and toggle group and move the gallery to page 2.
    /// </summary>
    public void ResultadoLineaXMedida()
    {
        FiltroLineas ListaLineas = new FiltroLineas();
        ListaLineas = JsonUtility.FromJson<FiltroLineas>(ConsultaFiltroLineasXMedida.Resultado);
        for (int i = 0; i < ListaLineas.LINEAS.Length; i++)
        {
            GameObject Obj = (GameObject)Instantiate(PrefabToggleCatalogo, PadreCatalogoLineas, false);
            Obj.GetComponentInChildren<Toggle>().group = GrupoTogleCatalogoLineaXMedida;
            ScriptTipoProducto components = Obj.GetComponent<ScriptTipoProducto>();
            components.TextoToggle.text = ListaLineas.LINEAS[i].LINEA;
            components.TipoProducto = ConsultadorProductos.EnumTiposProductos.LineaMedida;
            components.Id_Clave = ListaLineas.LINEAS[i].LINCLAVE;
        }
        ScrollFiltros.updatePage(2);
    }

    public void ResultadoLineaXGrupos()
    {
        FiltroLineas ListaLineas = new FiltroLineas();
        ListaLineas = JsonUtility.FromJson<FiltroLineas>(ConsultaFiltroLineasXGrupo.Resultado);
        for (int i = 0; i < ListaLineas.LINEAS.Length; i++)
        {
            GameObject Obj = (GameObject)Instantiate(PrefabToggleCatalogo, PadreCatalogoLineas, false);
            Obj.GetComponentInChildren<Toggle>().group = GrupoTogleCatalogoLineaXMedida;
            ScriptTipoProducto components = Obj.GetComponent<ScriptTipoProducto>();
            components.TextoToggle.text = ListaLineas.LINEAS[i].LINEA;
            components.TipoProducto = ConsultadorProductos.EnumTiposProductos.LineaGrupo;
            components.Id_Clave = ListaLineas.LINEAS[i].LINCLAVE;
        }
        ScrollFiltros.updatePage(2);
    }
    #endregion

    #region ListadoProductos
    /// <summary>
    /// Adds each invoice line as a list item unless one with the same ARTNUM is already shown.
    /// Existing items are collected once before the loop, so two lines with one ARTNUM in the same
    /// invoice both get added.
    /// </summary>
    public void PoblarProductosDeFactura()
    {
        ResultadoFacturas Facturas = new ResultadoFacturas();
        Facturas = JsonUtility.FromJson<ResultadoFacturas>(ConsultaProductosFactura.Resultado);
        // Includes inactive items, so a hidden item still blocks its ARTNUM.
        ReferenciaProducto[] ReferenciasProductos = PadreListadoProductos.GetComponentsInChildren<ReferenciaProducto>(true);
        // An answer with no PARTIDAS array is treated as an unknown invoice: popup 1 with the
        // error text and no view change.
        if (Facturas.PARTIDAS == null)
        {
            _viewsManager.showPopUp(1);
            textoErrorFactura.text = "Las factura solicitada no existe, verifique sus datos.";
            return;
        }
        for (int i = 0; i < Facturas.PARTIDAS.Length; i++)
        {
            bool Existe = false;
            for (int j = 0; j < ReferenciasProductos.Length; j++)
            {
                if (ReferenciasProductos[j].ProductoAsociado.ARTNUM == Facturas.PARTIDAS[i].ARTNUM)
                {
                    Existe = true;
                    break;
                }
            }
            if (Existe)
                continue;
            GameObject Obj = (GameObject)Instantiate(PrefabProductoElegible, PadreListadoProductos, false);
            ReferenciaProducto components = Obj.GetComponent<ReferenciaProducto>();
            components.TextoTitulo.text = Facturas.PARTIDAS[i].TIPO_NOMBRE + " " + Facturas.PARTIDAS[i].LINEA_NOMBRE + " " + Facturas.PARTIDAS[i].COLOR_NOMBRE;
            components.TextoTipo.text = "<color=#ff0000>Tipo</color> " + Facturas.PARTIDAS[i].TIPO_NOMBRE;
            // A non-null MEDIDA key chooses the Medida label; otherwise the Grupo label is used.
            components.TextoMedidaGrupo.text = (Facturas.PARTIDAS[i].MEDIDA != null) ? "<color=#ff0000>Medida</color> " + Facturas.PARTIDAS[i].MEDIDA_NOMBRE : "<color=#ff0000>Grupo</color> " + Facturas.PARTIDAS[i].GRUPO_NOMBRE;
            components.textoAgregadoPor.text = "Agregado por documento";
            components.IconoAgregadoPor.sprite = spriteDocumento;
            components.Descripcion.text = Facturas.PARTIDAS[i].DESCRIPCION;
            // A non-blank description adds 140 to the preferred height, and that adjusted height
            // is saved as TamanioInicialLayout.
            if (Facturas.PARTIDAS[i].DESCRIPCION.Trim().Length > 0)
                components.elementoLayout.preferredHeight += 140f;
            components.TamanioInicialLayout = components.elementoLayout.preferredHeight;
            // Invoice products carry their ARTNUM, which ConfirmarProductos copies when it is
            // non-zero; PRODUCTO is not set.
            Productos Producto = new Productos();
            Producto.ARTNUM = Facturas.PARTIDAS[i].ARTNUM;
            Producto.TIPCLAVE = Facturas.PARTIDAS[i].TIPO;
            Producto.LINCLAVE = Facturas.PARTIDAS[i].LINCLAVE;
            Producto.GPOCLAVE = Facturas.PARTIDAS[i].GRUPO;
            Producto.MEDCLAVE = Facturas.PARTIDAS[i].MEDIDA;
            Producto.NOMBREARTICULO = components.TextoTitulo.text;
            components.ProductoAsociado = Producto;
        }
        _View.goToIndexOverlay(4);
        _View.RemoveIndex(2);
    }

    /// <summary>
    /// Renders every cart entry not already shown, where shown means an active item with the same
    /// TIPCLAVE, GPOCLAVE and MEDCLAVE. Labels use the current Nombre_ fields and EnMedida, not the
    /// entry's own names, so every item added in one call gets the same text.
    /// </summary>
    public void LlenarPantallaProductos(bool EnMedida)
    {
        // No includeInactive, so inactive items are not checked and their entries can be added
        // again.
        ReferenciaProducto[] ReferenciasProductos = PadreListadoProductos.GetComponentsInChildren<ReferenciaProducto>();
        for (int i = 0; i < ProductosCarrito.Count; i++)
        {
            bool Existe = false;
            for (int j = 0; j < ReferenciasProductos.Length; j++)
            {
                if(ReferenciasProductos[j].ProductoAsociado.TIPCLAVE == ProductosCarrito[i].TIPCLAVE)
                {
                    if(ReferenciasProductos[j].ProductoAsociado.GPOCLAVE == ProductosCarrito[i].GPOCLAVE)
                    {
                        if(ReferenciasProductos[j].ProductoAsociado.MEDCLAVE == ProductosCarrito[i].MEDCLAVE)
                        {
                            Existe = true;
                            break;
                        }
                    }
                }
            }
            if (Existe)
                continue;


            GameObject Obj = (GameObject)Instantiate(PrefabProductoElegible, PadreListadoProductos, false);
            ReferenciaProducto components = Obj.GetComponent<ReferenciaProducto>();
            components.ProductoAsociado.PRODUCTO = i + 1;
            components.TextoTitulo.text = ProductosCarrito[i].NOMBREARTICULO;
            components.TextoTipo.text = "<color=#ff0000>Tipo</color> " + Nombre_Tipo;
            components.TextoMedidaGrupo.text = EnMedida ? "<color=#ff0000>Medida</color> " + Nombre_Medida : "<color=#ff0000>Grupo</color> " + Nombre_Grupo;
            components.textoAgregadoPor.text = "Agregado por productos";
            components.IconoAgregadoPor.sprite = spriteProducto;
            components.ProductoAsociado = ProductosCarrito[i];
            // Catalogue items get no description, so the prefab's height is stored as it is.
            components.TamanioInicialLayout = components.elementoLayout.preferredHeight;
        }
    }

    /// <summary>
    /// Collects active items whose Togle is on, in hierarchy order, numbered from 1 without gaps:
    /// with items one and three checked they become producto 1 and 2. With nothing checked, popup 2
    /// is shown instead of the next screen.
    /// </summary>
    public void ConfirmarProductos()
    {
        ReferenciaProducto[] ReferenciasProductos = PadreListadoProductos.GetComponentsInChildren<ReferenciaProducto>();
        ProductosConfirmados.Clear();
        int NumProducto = 1;
        for (int i = 0; i < ReferenciasProductos.Length; i++)
        {
            if (ReferenciasProductos[i].Togle.isOn)
            {
                Producs Producto = new Producs();
                Producto.producto = NumProducto;
                NumProducto++;
                // Catalogue picks never set ARTNUM, so it is copied only when non-zero; linClave
                // is always sent as null.
                if (ReferenciasProductos[i].ProductoAsociado.ARTNUM != 0)
                    Producto.artnum = ReferenciasProductos[i].ProductoAsociado.ARTNUM;
                Producto.tipClave = ReferenciasProductos[i].ProductoAsociado.TIPCLAVE;
                Producto.medClave = ReferenciasProductos[i].ProductoAsociado.MEDCLAVE;
                Producto.gpoClave = ReferenciasProductos[i].ProductoAsociado.GPOCLAVE;
                Producto.linClave = null;
                ProductosConfirmados.Add(Producto);
            }
        }
        if (ProductosConfirmados.Count == 0)
            _viewsManager.showPopUp(2);
        else
            _View.goToIndex2Screens(5);
    }
    #endregion
}
