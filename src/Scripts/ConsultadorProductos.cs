/*
 * Drives a product-selection and cart screen along two paths: document numbers typed by the user
 * are checked and requested one by one, and each reply's line items become toggleable rows; a
 * four-level drill-down filter (type, group or measure, measure or line, final line) is built from
 * the JSON replies of several ConsultasAPI requests. Both paths feed two shared lists:
 * CantidadProductosEnCarrito holds the selected keys and ListaProductosFactura holds the item
 * records. ConsultarLista joins these two lists to render the cart, and their count drives three
 * cart badges. Every Crear, Poblar and Generar method parses the Resultado string of its request,
 * so it must run only after that request has filled it. Start creates most of the lists, so it has
 * to run before the other methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ConsultadorProductos : MonoBehaviour
{
    /// <summary>
    /// Request for one document; slots 0 to 2 of Valores carry the document number, franchise value
    /// and payment code, and its Resultado is parsed by GenerarElementosDesdeFactura.
    /// </summary>
    public ConsultasAPI ConsultaFacturas;
    public ConsultasAPI ConsultaFranquicias;
    public ConsultasAPI ConsultaFormasPago;
    /// <summary>
    /// ManejadorPopUps and VM both receive the first ViewsManager found in Start.
    /// </summary>
    private ViewsManager ManejadorPopUps;
    /// <summary>
    /// Toggle of the row whose info popup was opened last; CambiarToggleBotonPresionado flips it,
    /// so a row's info must have been shown first.
    /// </summary>
    private Toggle ToggleActivoProducto;
    private ProductosFactura FacturaConsultada;
    /// <summary>
    /// Pantalla3 and Pantalla4 are only read by ActualizarBotonCarrito, to decide whether emptying
    /// the cart navigates back.
    /// </summary>
    public GameObject Pantalla3;
    public Transform Pantalla32, Pantalla4;

    [Header("Variables para informacion de productos factura")]
    public Text LabelFolioFactura;
    public GameObject InstanciaProductoFactura, InstanciaTituloFactura, InstanciaInputFactura;
    public Transform PadreInstanciasProductoFactura, PadreInputsFacturas;
    public Text TextoNombreInfoProductoFactura, TextoTipoInfoProductoFactura, TextoLineaInfoProductoFactura, TextoMedidaInfoProductoFactura, TextoDescripcionInfoProductoFactura, LabelBotonInfoProductoFactura;
    /// <summary>
    /// Parallel lists: entry i of each comes from the same input row. Only CamposCapturados shrinks
    /// as documents are requested, and it shrinks from the end, so the positions stay aligned.
    /// </summary>
    private List<string> CamposCapturados;
    private List<int> ValoresFranquicias;
    private List<string> ValoresModoPago;
    private List<string> ListaTitulosFacturasIngresadas;

    [Header("Variables para el carrito")]
    public Text LabelCantidadProductosEnCarrito;
    public Button BotonVerCarrito;
    /// <summary>
    /// Keys in the cart, either ARTCLAVE values or toggle object names; its Count is the badge
    /// number, and ConsultarLista shows only the partidas whose ARTCLAVE appears here.
    /// </summary>
    public List<string> CantidadProductosEnCarrito;
    public Text LabelCantidadProductosEnCarrito2;
    public Button BotonVerCarrito2;
    public Text LabelCantidadProductosEnCarrito3;
    public Button BotonVerCarrito3;

    /// <summary>
    /// Three slots filled by ToggleSeleccionado: 0 is the type key, 1 the group or measure key, 2
    /// the final item name; AgregarProducto and CrearProductosDesdeToggle read them.
    /// </summary>
    private string[] InfoProductoPorProducto;
    /// <summary>
    /// Names added through AgregarProducto; the Final case of ToggleSeleccionado checks it.
    /// </summary>
    private List<string> ListaInfosProductos;
    /// <summary>
    /// Item records from queried documents plus those built by AgregarProducto; the cart view is
    /// this list filtered by CantidadProductosEnCarrito.
    /// </summary>
    public List<PartidasProductosFactura> ListaProductosFactura;

    [Header("Variables de lista de productos")]
    public GameObject InstanciaTituloListadoProductos, InstanciaDescripcionListadoProductos, InstanciaLinia;
    public Transform PadreInstanciaListadoProductos;

    [Header("Variables de notificaciones")]
    public Text TextoNotificacion;
    private ViewsManager VM;
    private View V;

    [Header("Variables para poblar drops")]
    public Dropdown DropFranquicias, DropMetodosPago;
    /// <summary>
    /// Parallel to the options of DropFranquicias, so a dropdown's selected index maps to the
    /// franchise value sent in the request.
    /// </summary>
    public List<int> ListaFranquicias;
    /// <summary>
    /// Prefix for the description of a product built from the filter, such as "Loseta " or the
    /// chosen group label with a trailing space.
    /// </summary>
    private string TituloPorProducto;

    [Header("Variables para Filtro por producto")]
    public GameObject ObjetoLista;
    public Transform PadreListaProductos;
    /// <summary>
    /// One group per filter level, 0 to 3; each group object also carries a Button and a header
    /// Text, and that level's items are inserted as siblings right after it.
    /// </summary>
    public ToggleGroup[] GruposToggle;
    /// <summary>
    /// Reusable item pools per level, except ListaTogglesTipo, which only grows; pool entries past
    /// the latest reply are hidden and renamed "NULL" so that ReactivarListaToggles skips them.
    /// </summary>
    public List<GameObject> ListaTogglesTipo, ListaSegundoNivel, ListaTercerNivel, ListaFinal;
    public ConsultasAPI ConsultaTipoProductos, ConsultaSegundoFiltro, ConsultaMedidas, ConsultaLineas, ConsultaFinal;

    [Header("Variables para pantalla Productos")]
    public Button[] BotonesFiltros;
    public Button BotonAgregarProducto;
    public Color ColorTextosInactivos;
    public ScrollRect ScrollPantala33;
    public List<string> DiccionarioLinea;
    /// <summary>
    /// Maps TIPCLAVE to the readable TIPO, filled by CrearFiltroTipo and read by ConsultarLista.
    /// </summary>
    public Dictionary<string, string> DiccionarioTipos;

    /// <summary>
    /// Tags which level a list item belongs to; ToggleSeleccionado acts on Tipo, Medida,
    /// ClaveMedidas and Final, and the other values fall to its default branch.
    /// </summary>
    public enum EnumTiposProductos
    {
        Tipo, Medida, ClaveMedidas, Final, Grupo, LineaGrupo, LineaMedida
    }

    /// <summary>
    /// Creates the working lists; ListaFranquicias is instead created by PoblarDropFranquicias.
    /// </summary>
    private void Start()
    {
        ManejadorPopUps = FindObjectOfType<ViewsManager>();
        CantidadProductosEnCarrito = new List<string>();
        VM = FindObjectOfType<ViewsManager>();
        V = FindObjectOfType<View>();
        CamposCapturados = new List<string>();
        ValoresFranquicias = new List<int>();
        ValoresModoPago = new List<string>();
        ListaTogglesTipo = new List<GameObject>();
        ListaSegundoNivel = new List<GameObject>();
        ListaTercerNivel = new List<GameObject>();
        ListaFinal = new List<GameObject>();
        ListaTitulosFacturasIngresadas = new List<string>();
        ListaProductosFactura = new List<PartidasProductosFactura>();
        TituloPorProducto = string.Empty;
        InfoProductoPorProducto = new string[3];
        ListaInfosProductos = new List<string>();
        DiccionarioTipos = new Dictionary<string, string>();
        DiccionarioLinea = new List<string>();
    }

    /// <summary>
    /// Reads every input row under the scroll content. It stops with popup 18 on the first empty or
    /// repeated document number. Otherwise it records each row's number, franchise and payment
    /// code, then starts the request chain.
    /// </summary>
    public void AgregarElementosInputAConsulta(RectTransform ContenidoScroll)
    {
        // Clearing first discards values left by an earlier call that stopped partway through.
        CamposCapturados.Clear();
        ValoresFranquicias.Clear();
        ValoresModoPago.Clear();
        foreach (LayoutElement equis in ContenidoScroll.GetComponentsInChildren<LayoutElement>())
        {
            InputField CampoEntradaFactura = equis.GetComponentInChildren<InputField>();

            // Layout elements without an input field, such as headers or nested elements, are
            // skipped.
            if (CampoEntradaFactura == null)
                continue;

            if (string.IsNullOrEmpty(CampoEntradaFactura.text))
            {
                TextoNotificacion.text = "Uno o mas de los campos estan vacíos";
                VM.showPopUp(18);
                return;
            }

            // The duplicate check covers only rows already accepted in this pass, because numbers
            // are added after validation.
            if (CamposCapturados.Contains(CampoEntradaFactura.text))
            {
                TextoNotificacion.text = "Uno o mas de los campos estan repetidos";
                VM.showPopUp(18);
                return;
            }

            // Each row can add one entry per dropdown, so the lists stay aligned only while each
            // row holds one franchise dropdown and one payment dropdown.
            Dropdown[] ComponentesDrop = equis.GetComponentsInChildren<Dropdown>();

            for (int a = 0; a < ComponentesDrop.Length; a++)
            {
                // The franchise index is mapped through ListaFranquicias; any other dropdown gives
                // "CO" for index 0 and "CR" for every other index, whatever its option labels say.
                if (ComponentesDrop[a].name.Contains("DropdownFranquicias"))
                    ValoresFranquicias.Add(ListaFranquicias[ComponentesDrop[a].value]);
                else
                    ValoresModoPago.Add(ComponentesDrop[a].value == 0 ? "CO" : "CR");
            }

            CamposCapturados.Add(CampoEntradaFactura.text);
        }

        // Reached only when every row passed validation.
        ConsultarCadaFacturaIngresada();
    }

    /// <summary>
    /// Adds an input row under PadreInputsFacturas; the row's own button destroys the whole row.
    /// </summary>
    public void AgregarNuevoCampoEntrada()
    {
        GameObject PivoteInstancia = Instantiate(InstanciaInputFactura, PadreInputsFacturas, false);
        PivoteInstancia.GetComponentInChildren<Button>().onClick.AddListener(() => Destroy(PivoteInstancia));

        Dropdown[] ComponentesDrop = PivoteInstancia.GetComponentsInChildren<Dropdown>();

        // The first dropdown found in the row gets the franchise options and any later ones get
        // the payment options, matching the order AgregarElementosInputAConsulta expects.
        for (int a = 0; a < ComponentesDrop.Length; a++)
        {
            if (a == 0)
                ComponentesDrop[a].options = DropFranquicias.options;
            else
                ComponentesDrop[a].options = DropMetodosPago.options;
        }
    }

    /// <summary>
    /// Handles one captured document per call, the last one. Calling it again moves to the next;
    /// when none remain, Pantalla32 is shown instead. For three captured numbers, the third is sent
    /// first, then the second, then the first.
    /// </summary>
    public void ConsultarCadaFacturaIngresada()
    {
        if (CamposCapturados.Count > 0)
        {
            // The index is taken before RemoveAt, so the number, franchise and payment code all
            // come from the same row.
            ConsultaFacturas.Valores[0] = CamposCapturados[CamposCapturados.Count - 1];
            ConsultaFacturas.Valores[1] = ValoresFranquicias[CamposCapturados.Count - 1].ToString();
            ConsultaFacturas.Valores[2] = ValoresModoPago[CamposCapturados.Count - 1];
            CamposCapturados.RemoveAt(CamposCapturados.Count - 1);
            ConsultaFacturas.ConsultaConHeaders();
        }
        else
            Pantalla32.gameObject.SetActive(true);
    }

    /// <summary>
    /// Prepares a single-document request from one input field and updates the heading label; slot
    /// 4 of Valores is set to a fixed header value.
    /// </summary>
    public void ActualizarFolioFactura(InputField CampoEntradaFactura)
    {
        ConsultaFacturas.Valores[0] = CampoEntradaFactura.text;
        ConsultaFacturas.Valores[4] = "Basic CREDENTIALS_PLACEHOLDER";
        LabelFolioFactura.text = "Documento " + CampoEntradaFactura.text;
    }

    /// <summary>
    /// Parses the latest document reply and, once per document number, adds a title row followed by
    /// one row per line item. Each item row opens its info popup when clicked.
    /// </summary>
    public void GenerarElementosDesdeFactura()
    {
        FacturaConsultada = new ProductosFactura();
        FacturaConsultada = JsonUtility.FromJson<ProductosFactura>(ConsultaFacturas.Resultado);

        // A reply without PARTIDAS adds nothing.
        if (FacturaConsultada.PARTIDAS == null)
            return;

        // A document already shown is not listed again, which keeps its items from being
        // duplicated in ListaProductosFactura.
        if (ListaTitulosFacturasIngresadas.Contains(ConsultaFacturas.Valores[0]))
            return;

        GameObject PivoteInstancia = Instantiate(InstanciaTituloFactura);
        PivoteInstancia.transform.SetParent(PadreInstanciasProductoFactura, false);
        PivoteInstancia.GetComponentInChildren<Text>().text = "Documento " + ConsultaFacturas.Valores[0];
        ListaTitulosFacturasIngresadas.Add(ConsultaFacturas.Valores[0]);

        // Every item is stored in ListaProductosFactura whether or not it is selected; cart
        // membership is decided later by CantidadProductosEnCarrito.
        for (int a = 0; a < FacturaConsultada.PARTIDAS.Length; a++)
        {
            ListaProductosFactura.Add(FacturaConsultada.PARTIDAS[a]);
            GameObject PivoteInstanciaBoton = Instantiate(InstanciaProductoFactura);
            Button BotonPivote = PivoteInstanciaBoton.GetComponentInChildren<Button>();
            Toggle TogglePivote = PivoteInstanciaBoton.GetComponentInChildren<Toggle>();
            PivoteInstanciaBoton.transform.SetParent(PadreInstanciasProductoFactura, false);
            PivoteInstanciaBoton.GetComponentInChildren<Text>().text = FacturaConsultada.PARTIDAS[a].DESCRIPCION;
            // The toggle is named by ARTCLAVE because CambiandoValorToggleEnListaProductos uses
            // that name as the cart key.
            TogglePivote.name = FacturaConsultada.PARTIDAS[a].ARTCLAVE;
            InstanciasProductos IPPivote = PivoteInstanciaBoton.GetComponent<InstanciasProductos>();
            IPPivote.IndiceLista = a;
            IPPivote.PPF = FacturaConsultada.PARTIDAS[a];
            // The handler reads IPPivote.PPF when the click happens, so it shows whatever record
            // the row holds at that moment.
            BotonPivote.onClick.AddListener(delegate { ConsultarInfoProductoFactura(IPPivote.PPF, TogglePivote); });
        }
        ActualizarCarritoCompras();
    }

    /// <summary>
    /// Fills the info labels from ListaProductosFactura by position, without opening the popup; the
    /// position must lie inside that list.
    /// </summary>
    public void ConsultarInfoProductoFactura(int NumeroSibling, Toggle TogglePresionado)
    {
        TextoNombreInfoProductoFactura.text = ListaProductosFactura[NumeroSibling].DESCRIPCION;
        TextoTipoInfoProductoFactura.text = "<color=#E13A2BFF> Tipo </color> " + ListaProductosFactura[NumeroSibling].TIPO;
        TextoLineaInfoProductoFactura.text = "<color=#E13A2BFF> Línea </color> " + ListaProductosFactura[NumeroSibling].LINCLAVE;
        TextoMedidaInfoProductoFactura.text = "<color=#E13A2BFF> Medida </color> " + ListaProductosFactura[NumeroSibling].METROUVENTA.ToString();
        TextoDescripcionInfoProductoFactura.text = ListaProductosFactura[NumeroSibling].DESCRIPCION;
        ToggleActivoProducto = TogglePresionado;
        LabelBotonInfoProductoFactura.text = ToggleActivoProducto.isOn ? "Quitar de la lista" : "Agregar a la lista";
    }

    /// <summary>
    /// Fills the same labels from the record itself and then opens popup 1. The action button text
    /// depends on whether the row's toggle is already on.
    /// </summary>
    public void ConsultarInfoProductoFactura(PartidasProductosFactura PPF, Toggle TogglePresionado)
    {
        TextoNombreInfoProductoFactura.text = PPF.DESCRIPCION;
        TextoTipoInfoProductoFactura.text = "<color=#E13A2BFF> Tipo </color> " + PPF.TIPO;
        TextoLineaInfoProductoFactura.text = "<color=#E13A2BFF> Línea </color> " + PPF.LINCLAVE;
        TextoMedidaInfoProductoFactura.text = "<color=#E13A2BFF> Medida </color> " + PPF.METROUVENTA.ToString();
        TextoDescripcionInfoProductoFactura.text = PPF.DESCRIPCION;
        ToggleActivoProducto = TogglePresionado;
        LabelBotonInfoProductoFactura.text = ToggleActivoProducto.isOn ? "Quitar de la lista" : "Agregar a la lista";
        ManejadorPopUps.showPopUp(1);
    }

    /// <summary>
    /// Flips the remembered toggle, which fires its change handler, such as
    /// CambiandoValorToggleEnListaProductos.
    /// </summary>
    public void CambiarToggleBotonPresionado()
    {
        ToggleActivoProducto.isOn = !ToggleActivoProducto.isOn;
    }

    /// <summary>
    /// Keeps the cart in step with a row toggle: on adds the toggle name and makes sure the row's
    /// record is listed, off removes one occurrence of the name and the record. The badges are then
    /// refreshed.
    /// </summary>
    public void CambiandoValorToggleEnListaProductos(Toggle Valor)
    {
        string Nombre = Valor.name;

        if (Valor.isOn)
        {
            CantidadProductosEnCarrito.Add(Nombre);
            // The record is looked up on the nearest InstanciasProductos parent, so the toggle
            // must sit inside an item row.
            if (!ListaProductosFactura.Contains(Valor.GetComponentInParent<InstanciasProductos>().PPF))
                ListaProductosFactura.Add(Valor.GetComponentInParent<InstanciasProductos>().PPF);
        }
        else
        {
            CantidadProductosEnCarrito.Remove(Nombre);
            ListaProductosFactura.Remove(Valor.GetComponentInParent<InstanciasProductos>().PPF);
        }
        ActualizarCarritoCompras();
    }

    /// <summary>
    /// Updates badges 1 and 3 from the cart count: hidden and disabled at zero, otherwise showing
    /// the count.
    /// </summary>
    public void ActualizarCarritoCompras()
    {
        int a = CantidadProductosEnCarrito.Count;
        if (a <= 0)
        {
            BotonVerCarrito.interactable = false;
            LabelCantidadProductosEnCarrito.transform.parent.gameObject.SetActive(false);
            BotonVerCarrito3.interactable = false;
            LabelCantidadProductosEnCarrito3.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            LabelCantidadProductosEnCarrito.transform.parent.gameObject.SetActive(true);
            LabelCantidadProductosEnCarrito.text = a.ToString();
            BotonVerCarrito.interactable = true;
            LabelCantidadProductosEnCarrito3.transform.parent.gameObject.SetActive(true);
            LabelCantidadProductosEnCarrito3.text = a.ToString();
            BotonVerCarrito3.interactable = true;
        }
    }

    /// <summary>
    /// Builds the level-0 list from the types reply, placing item a at the sibling index just after
    /// the level-0 group object plus a. Each call instantiates new items and adds them to
    /// ListaTogglesTipo.
    /// </summary>
    public void CrearFiltroTipo()
    {
        TiposArticulo ArticulosPivote = new TiposArticulo();
        ArticulosPivote = JsonUtility.FromJson<TiposArticulo>(ConsultaTipoProductos.Resultado);
        DiccionarioTipos.Clear();
        for (int a = 0; a < ArticulosPivote.TIPOS.Length; a++)
        {
            GameObject PivoteObjeto = Instantiate(ObjetoLista, PadreListaProductos, false);
            PivoteObjeto.transform.SetSiblingIndex(GruposToggle[0].transform.GetSiblingIndex() + 1 + a);
            PivoteObjeto.GetComponentInChildren<Toggle>().group = GruposToggle[0];
            PivoteObjeto.GetComponentInChildren<Text>().text = ArticulosPivote.TIPOS[a].TIPO;
            ListaTogglesTipo.Add(PivoteObjeto);
            PivoteObjeto.name = ArticulosPivote.TIPOS[a].TIPCLAVE;
            PivoteObjeto.GetComponent<ScriptTipoProducto>().TipoProducto = EnumTiposProductos.Tipo;
            // Dictionary.Add throws if the reply repeats a TIPCLAVE.
            DiccionarioTipos.Add(ArticulosPivote.TIPOS[a].TIPCLAVE, ArticulosPivote.TIPOS[a].TIPO);
        }
    }

    /// <summary>
    /// Builds level 1 from the groups reply, reusing pooled objects before instantiating new ones.
    /// </summary>
    public void CrearFiltroSegundoNivel()
    {
        FiltroGrupos FiltroGruposPivote = new FiltroGrupos();
        FiltroGruposPivote = JsonUtility.FromJson<FiltroGrupos>(ConsultaSegundoFiltro.Resultado);
        // Level 1 is enabled and cleared first, so no earlier group selection survives.
        GruposToggle[1].GetComponent<Button>().interactable = true;
        GruposToggle[1].SetAllTogglesOff();

        for (int a = 0; a < FiltroGruposPivote.GRUPOS.Length; a++)
        {
            GameObject PivoteObjeto;
            // Grows the pool only when the reply has more entries than objects already exist.
            if (a >= ListaSegundoNivel.Count)
            {
                PivoteObjeto = Instantiate(ObjetoLista, PadreListaProductos, false);
                ListaSegundoNivel.Add(PivoteObjeto);
            }
            else
            {
                PivoteObjeto = ListaSegundoNivel[a];
                PivoteObjeto.SetActive(true);
            }
            // Re-placing each item keeps them in reply order right after the level header, even
            // when reused objects sat elsewhere.
            PivoteObjeto.transform.SetSiblingIndex(GruposToggle[1].transform.GetSiblingIndex() + 1 + a);
            PivoteObjeto.GetComponentInChildren<Toggle>().group = GruposToggle[1];
            PivoteObjeto.GetComponentInChildren<Text>().text = FiltroGruposPivote.GRUPOS[a].GRUPOS;
            PivoteObjeto.name = FiltroGruposPivote.GRUPOS[a].GPOCLAVE;
            PivoteObjeto.GetComponent<ScriptTipoProducto>().TipoProducto = EnumTiposProductos.Medida;
        }
        // Starts the scroll animation toward level 1 while the loop that follows hides the unused
        // pool entries.
        CentrarElementoEnScroll(1);
        // Entries past the reply are hidden and tagged; with 5 pooled and 2 returned, entries 2 to
        // 4 become "NULL".
        for (int b = FiltroGruposPivote.GRUPOS.Length; b < ListaSegundoNivel.Count; b++)
        {
            ListaSegundoNivel[b].SetActive(false);
            ListaSegundoNivel[b].name = "NULL";
        }
    }

    /// <summary>
    /// Builds level 3 from the measures reply using the same pool pattern, tagging items
    /// ClaveMedidas so that picking one can trigger the final query.
    /// </summary>
    public void CrearFiltroMedidas()
    {
        FiltrosMedida FiltroMedidasPivote = new FiltrosMedida();
        FiltroMedidasPivote = JsonUtility.FromJson<FiltrosMedida>(ConsultaMedidas.Resultado);
        GruposToggle[2].GetComponent<Button>().interactable = true;
        // The header shows the value in slot 2 of this request's Valores followed by "x".
        GruposToggle[2].GetComponentInChildren<Text>().text = ConsultaMedidas.Valores[2] + "x";

        for (int a = 0; a < FiltroMedidasPivote.MEDIDAS.Length; a++)
        {
            GameObject PivoteObjeto;
            if (a >= ListaTercerNivel.Count)
            {
                PivoteObjeto = Instantiate(ObjetoLista, PadreListaProductos, false);
                ListaTercerNivel.Add(PivoteObjeto);
            }
            else
            {
                PivoteObjeto = ListaTercerNivel[a];
                PivoteObjeto.SetActive(true);
            }
            PivoteObjeto.transform.SetSiblingIndex(GruposToggle[2].transform.GetSiblingIndex() + 1 + a);
            PivoteObjeto.GetComponentInChildren<Toggle>().group = GruposToggle[2];
            PivoteObjeto.GetComponentInChildren<Text>().text = FiltroMedidasPivote.MEDIDAS[a].MEDIDA;
            PivoteObjeto.name = FiltroMedidasPivote.MEDIDAS[a].MEDCLAVE;
            PivoteObjeto.GetComponent<ScriptTipoProducto>().TipoProducto = EnumTiposProductos.ClaveMedidas;
        }
        CentrarElementoEnScroll(2);
        for (int b = FiltroMedidasPivote.MEDIDAS.Length; b < ListaTercerNivel.Count; b++)
        {
            ListaTercerNivel[b].SetActive(false);
            ListaTercerNivel[b].name = "NULL";
        }
    }

    /// <summary>
    /// Builds level 3 from the lines reply, sharing the pool of CrearFiltroMedidas, so either call
    /// overwrites the other's items.
    /// </summary>
    public void CrearFiltroLineas()
    {
        FiltroLineas LineasPivote = new FiltroLineas();
        LineasPivote = JsonUtility.FromJson<FiltroLineas>(ConsultaLineas.Resultado);
        GruposToggle[2].GetComponent<Button>().interactable = true;
        GruposToggle[2].GetComponentInChildren<Text>().text = "Linea";

        for (int a = 0; a < LineasPivote.LINEAS.Length; a++)
        {
            GameObject PivoteObjeto;
            if (a >= ListaTercerNivel.Count)
            {
                PivoteObjeto = Instantiate(ObjetoLista, PadreListaProductos, false);
                ListaTercerNivel.Add(PivoteObjeto);
            }
            else
            {
                PivoteObjeto = ListaTercerNivel[a];
                PivoteObjeto.SetActive(true);
            }
            PivoteObjeto.transform.SetSiblingIndex(GruposToggle[2].transform.GetSiblingIndex() + 1 + a);
            PivoteObjeto.GetComponentInChildren<Text>().text = LineasPivote.LINEAS[a].LINEA;
            PivoteObjeto.name = LineasPivote.LINEAS[a].LINEA;
            // If the level-1 header mentions "Medidas", items act as measure keys grouped under
            // level 3. Otherwise they are final picks with no toggle group, so several can be on
            // at once.
            if (GruposToggle[1].GetComponentInChildren<Text>().text.Contains("Medidas"))
            {
                PivoteObjeto.GetComponent<ScriptTipoProducto>().TipoProducto = EnumTiposProductos.ClaveMedidas;
                PivoteObjeto.GetComponentInChildren<Toggle>().group = GruposToggle[3];
            }
            else
            {
                PivoteObjeto.GetComponent<ScriptTipoProducto>().TipoProducto = EnumTiposProductos.Final;
                PivoteObjeto.GetComponentInChildren<Toggle>().group = null;
            }
        }
        CentrarElementoEnScroll(2);
        for (int b = LineasPivote.LINEAS.Length; b < ListaTercerNivel.Count; b++)
        {
            ListaTercerNivel[b].SetActive(false);
            ListaTercerNivel[b].name = "NULL";
        }
    }

    /// <summary>
    /// Builds level 3 (the final line) from ConsultaFinal, which replies in the same shape as the
    /// lines request. Level 3 is enabled and cleared first.
    /// </summary>
    public void CrearFiltroFinal()
    {
        FiltroLineas FiltroFinalPivote = new FiltroLineas();
        FiltroFinalPivote = JsonUtility.FromJson<FiltroLineas>(ConsultaFinal.Resultado);
        GruposToggle[3].GetComponent<Button>().interactable = true;
        GruposToggle[3].SetAllTogglesOff();

        for (int a = 0; a < FiltroFinalPivote.LINEAS.Length; a++)
        {
            GameObject PivoteObjeto;
            if (a >= ListaFinal.Count)
            {
                PivoteObjeto = Instantiate(ObjetoLista, PadreListaProductos, false);
                ListaFinal.Add(PivoteObjeto);
            }
            else
            {
                PivoteObjeto = ListaFinal[a];
                PivoteObjeto.SetActive(true);
            }
            PivoteObjeto.transform.SetSiblingIndex(GruposToggle[3].transform.GetSiblingIndex() + 1 + a);
            PivoteObjeto.GetComponentInChildren<Toggle>().group = GruposToggle[3];
            PivoteObjeto.GetComponentInChildren<Text>().text = FiltroFinalPivote.LINEAS[a].LINEA;
            PivoteObjeto.name = FiltroFinalPivote.LINEAS[a].LINEA;
            PivoteObjeto.GetComponent<ScriptTipoProducto>().TipoProducto = EnumTiposProductos.Final;
        }
        CentrarElementoEnScroll(3);
        for (int b = FiltroFinalPivote.LINEAS.Length; b < ListaFinal.Count; b++)
        {
            ListaFinal[b].SetActive(false);
            ListaFinal[b].name = "NULL";
        }
    }

    /// <summary>
    /// Reacts to a filter item being switched on. It hides the item's siblings at that level,
    /// records the choice, and starts the request or local data that fills the next level.
    /// Switching off is ignored.
    /// </summary>
    public void ToggleSeleccionado(ScriptTipoProducto ToggleActivado)
    {
        if (!ToggleActivado.GetComponentInChildren<Toggle>(true).isOn)
            return;
        switch (ToggleActivado.TipoProducto)
        {
            case EnumTiposProductos.Tipo:
                // Items other than the chosen one are hidden; ReactivarListaToggles shows them
                // again.
                for (int a = 0; a < ListaTogglesTipo.Count; a++)
                {
                    if (!ListaTogglesTipo[a].name.Equals(ToggleActivado.gameObject.name))
                        ListaTogglesTipo[a].SetActive(false);
                }

                // A type whose label contains "loseta", in any case, follows the measure path
                // (measure, measure, line) and needs level 3; every other type follows group, then
                // line.
                if (ToggleActivado.GetComponentInChildren<Text>().text.ToLower().Contains("loseta"))
                {
                    GruposToggle[1].GetComponentInChildren<Text>().text = "Medida";
                    GruposToggle[2].GetComponentInChildren<Text>().text = "Medida";
                    GruposToggle[3].GetComponentInChildren<Text>().text = "Línea";
                    // A fixed reply with two groups, keys 40 and 60, is written into Resultado in
                    // place of a request.
                    ConsultaSegundoFiltro.Resultado = "{\n" +
                                                        "  \"RESULTADO\": \"OK\",\n" +
                                                        "  \"GRUPOS\": [\n" +
                                                        "    {\n" +
                                                        "      \"GRUPOS\": \"40 cm\",\n" +
                                                        "      \"GPOCLAVE\": \"40\"\n" +
                                                        "    },\n" +
                                                        "    {\n" +
                                                        "      \"GRUPOS\": \"60 cm\",\n" +
                                                        "      \"GPOCLAVE\": \"60\"\n" +
                                                        "    } ]\n" + "}";
                    // Invoking the success event runs whatever handlers are bound to it, as a real
                    // reply would.
                    ConsultaSegundoFiltro.EventoExito.Invoke();
                    GruposToggle[3].gameObject.SetActive(true);
                    InfoProductoPorProducto[0] = ToggleActivado.name;
                }
                else
                {
                    GruposToggle[1].GetComponentInChildren<Text>().text = "Grupo";
                    GruposToggle[2].GetComponentInChildren<Text>().text = "Línea";
                    // The chosen type key goes into the pTipClave header before the request is
                    // sent.
                    ConsultaSegundoFiltro.ReemplazarCabecera("pTipClave", ToggleActivado.name);
                    ConsultaSegundoFiltro.ConsultaConHeaders();
                    GruposToggle[3].gameObject.SetActive(false);
                    InfoProductoPorProducto[0] = ToggleActivado.name;
                }
                // Picking a type resets everything below it: level 1 is enabled and cleared, and
                // levels 2 and 3 are disabled.
                GruposToggle[1].GetComponent<Button>().interactable = true;
                GruposToggle[1].SetAllTogglesOff();
                BotonesFiltros[1].GetComponentInChildren<Text>().color = Color.white;
                GruposToggle[2].GetComponent<Button>().interactable = false;
                GruposToggle[3].GetComponent<Button>().interactable = false;
                break;
            // Level-1 choice. The first visible type toggle is the chosen type, because the Tipo
            // case hid all the others.
            case EnumTiposProductos.Medida:
                for (int a = 0; a < ListaSegundoNivel.Count; a++)
                {
                    if (!ListaSegundoNivel[a].name.Equals(ToggleActivado.gameObject.name))
                        ListaSegundoNivel[a].SetActive(false);
                }

                // The level-1 header reads "Medida" only on the loseta path, where the measures
                // request needs the type and the chosen measure.
                if (GruposToggle[1].GetComponentInChildren<Text>().text.Contains("Medida"))
                {
                    TituloPorProducto = "Loseta ";
                    for (int a = 0; a < ListaTogglesTipo.Count; a++)
                    {
                        if (ListaTogglesTipo[a].activeInHierarchy)
                        {
                            ConsultaMedidas.ReemplazarCabecera("pTipClave", ListaTogglesTipo[a].name);
                            break;
                        }
                    }
                    ConsultaMedidas.ReemplazarCabecera("pMedida1", ToggleActivado.name);
                    ConsultaMedidas.ConsultaConHeaders();
                }
                else
                {
                    // On the group path, the group label becomes the description prefix and the
                    // group key is stored in slot 1.
                    TituloPorProducto = ToggleActivado.GetComponentInChildren<Text>().text + " ";
                    for (int a = 0; a < ListaTogglesTipo.Count; a++)
                    {
                        if (ListaTogglesTipo[a].activeInHierarchy)
                        {
                            ConsultaLineas.ReemplazarCabecera("pTipClave", ListaTogglesTipo[a].name);
                            break;
                        }
                    }
                    ConsultaLineas.ReemplazarCabecera("pGpoClave", ToggleActivado.name);
                    ConsultaLineas.ConsultaConHeaders();
                    InfoProductoPorProducto[1] = ToggleActivado.name;
                }
                BotonesFiltros[2].GetComponentInChildren<Text>().color = Color.white;
                break;
            // Level-3 measure choice. It keeps only the chosen item visible and stores its key. It
            // asks for the final lines only when level 3 is shown, which happens on the loseta
            // path.
            case EnumTiposProductos.ClaveMedidas:
                string ClaveMedida = string.Empty;
                for (int a = 0; a < ListaTercerNivel.Count; a++)
                {
                    if (!ListaTercerNivel[a].name.Equals(ToggleActivado.gameObject.name))
                        ListaTercerNivel[a].SetActive(false);
                    else
                    {
                        // The prefix takes the measure label only outside the measure path; on
                        // that path it stays "Loseta ".
                        ClaveMedida = ListaTercerNivel[a].name;
                        if (!(GruposToggle[1].GetComponentInChildren<Text>().text.Contains("Medida")))
                        {
                            TituloPorProducto = ListaTercerNivel[a].GetComponentInChildren<Text>().text + " ";
                        }
                    }
                }
                InfoProductoPorProducto[1] = ToggleActivado.name;
                if (GruposToggle[3].gameObject.activeInHierarchy)
                {
                    ConsultaFinal.ReemplazarCabecera("pMedClave", ClaveMedida);
                    ConsultaFinal.ConsultaConHeaders();
                }
                BotonesFiltros[3].GetComponentInChildren<Text>().color = Color.white;
                break;
            // Final choice. The add button is enabled only if the name is not already in the cart,
            // and the button is not disabled here when the name is already there.
            case EnumTiposProductos.Final:
                if (!CantidadProductosEnCarrito.Contains(ToggleActivado.gameObject.name))
                {
                    BotonAgregarProducto.interactable = true;
                }
                for (int a = 0; a < ListaFinal.Count; a++)
                {
                    if (!ListaFinal[a].name.Equals(ToggleActivado.gameObject.name))
                        ListaFinal[a].SetActive(false);
                }
                // When level 3 is hidden, final items live in the level-2 pool, so the other items
                // there are hidden too.
                if (!GruposToggle[3].gameObject.activeInHierarchy)
                {
                    for (int a = 0; a < ListaTercerNivel.Count; a++)
                    {
                        if (!ListaTercerNivel[a].name.Equals(ToggleActivado.gameObject.name))
                        {
                            ListaTercerNivel[a].SetActive(false);
                        }
                    }
                }
                InfoProductoPorProducto[2] = ToggleActivado.name;
                // When the name is already in ListaInfosProductos, the break skips only the button
                // text color change.
                if (ListaInfosProductos.Contains(ToggleActivado.name))
                    break;
                BotonesFiltros[3].GetComponentInChildren<Text>().color = Color.white;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Adds the currently visible final item to the cart as a new record. Popup 18 rejects a name
    /// that is already in the cart.
    /// </summary>
    public void AgregarProducto()
    {
        string Nombre = string.Empty;

        // On the loseta path the pick is the first visible item in ListaFinal; otherwise it is the
        // first visible item in the level-2 pool.
        if (GruposToggle[3].gameObject.activeInHierarchy)
        {
            for (int a = 0; a < ListaFinal.Count; a++)
            {
                if (ListaFinal[a].activeInHierarchy)
                {
                    Nombre = ListaFinal[a].name;
                    break;
                }
            }
        }
        else
        {
            for (int a = 0; a < ListaTercerNivel.Count; a++)
            {
                if (ListaTercerNivel[a].activeInHierarchy)
                {
                    Nombre = ListaTercerNivel[a].name;
                    break;
                }
            }
        }
        if (CantidadProductosEnCarrito.Contains(Nombre))
        {
            TextoNotificacion.text = "El producto ya fue agregado";
            VM.showPopUp(18);
            return;
        }
        CantidadProductosEnCarrito.Add(Nombre);
        // The record is built from the filter state: the key is the name, TIPO and LINCLAVE come
        // from slots 0 and 1, and the description is the prefix plus the name.
        PartidasProductosFactura Partida = new PartidasProductosFactura();
        Partida.ARTCLAVE = Nombre;
        Partida.TIPO = InfoProductoPorProducto[0];
        Partida.LINCLAVE = InfoProductoPorProducto[1];
        Partida.DESCRIPCION = TituloPorProducto + Nombre;
        ListaProductosFactura.Add(Partida);
        ListaInfosProductos.Add(Nombre);
        

        ActualizarBotonCarrito();
    }

    /// <summary>
    /// Adds a title, a collapsible detail and a divider line to the cart view for a toggle, then
    /// counts the toggle's name in the cart. No record is added to ListaProductosFactura.
    /// </summary>
    public void CrearProductosDesdeToggle(Toggle TogActivado)
    {
        string TituloProducto = TituloPorProducto + TogActivado.GetComponentInChildren<Text>().text;
        //Se instancia el titulo en la lista, con el nombre del toggle con que entra al carrito
        GameObject TituloPivote = Instantiate(InstanciaTituloListadoProductos);
        TituloPivote.name = TogActivado.name;
        TituloPivote.GetComponentInChildren<Text>().text = TituloProducto;
        TituloPivote.transform.SetParent(PadreInstanciaListadoProductos, false);

        GameObject DescripcionPivote = Instantiate(InstanciaDescripcionListadoProductos);
        DescripcionPivote.transform.SetParent(PadreInstanciaListadoProductos, false);
        Text[] TextosDescripcion = DescripcionPivote.GetComponentsInChildren<Text>();
        TextosDescripcion[0].text = "<color=#E13A2BFF> Tipo </color>" + InfoProductoPorProducto[0];
        // The second label says Medida or Grupo, following the same level-1 header test used in
        // ToggleSeleccionado.
        TextosDescripcion[1].text = "<color=#E13A2BFF> " + (GruposToggle[1].GetComponentInChildren<Text>().text.Contains("Medida") ? "Medida" : "Grupo") + " </color>" + InfoProductoPorProducto[1];
        TextosDescripcion[2].text = "<color=#E13A2BFF> Línea </color>" + InfoProductoPorProducto[2];

        TituloPivote.GetComponentInChildren<Button>().onClick.AddListener(delegate { MostrarOcultarInfoListaProductos(DescripcionPivote, TituloPivote.GetComponentInChildren<Image>().rectTransform); });
        GameObject LiniaPivote = Instantiate(InstanciaLinia);
        LiniaPivote.transform.SetParent(PadreInstanciaListadoProductos, false);

        //se hace el boton de borrar
        Button ButtonPivote = DescripcionPivote.GetComponentInChildren<Button>();
        // The delete button removes these three objects and the cart key taken from the title's
        // name, which was set to the toggle name.
        ButtonPivote.onClick.AddListener(delegate { QuitarDeListaFinal(LiniaPivote, TituloPivote, DescripcionPivote); });
        CantidadProductosEnCarrito.Add(TogActivado.name);
        ActualizarBotonCarrito();
    }

    /// <summary>
    /// Returns the filter to the given level: that level's items are shown again, deeper levels are
    /// cleared and hidden, and deeper button texts are dimmed.
    /// </summary>
    public void ReactivarListaToggles(int IndiceListas)
    {
        switch (IndiceListas)
        {
            // Level 0 shows all types, clears levels 1 to 3 and hides every pooled item.
            case 0:
                for (int a = 0; a < ListaTogglesTipo.Count; a++)
                {
                    ListaTogglesTipo[a].SetActive(true);
                }
                for (int a = 1; a < GruposToggle.Length; a++)
                {
                    GruposToggle[a].SetAllTogglesOff();
                }
                for (int a = 0; a < ListaSegundoNivel.Count; a++)
                {
                    ListaSegundoNivel[a].SetActive(false);
                }
                for (int a = 0; a < ListaTercerNivel.Count; a++)
                {
                    ListaTercerNivel[a].SetActive(false);
                }
                for (int a = 0; a < ListaFinal.Count; a++)
                {
                    ListaFinal[a].SetActive(false);
                }

                for (int a = 1; a < BotonesFiltros.Length; a++)
                {
                    BotonesFiltros[a].GetComponentInChildren<Text>().color = ColorTextosInactivos;
                }
                break;
            // Level 1 shows its non-"NULL" items and clears levels 2 and 3.
            case 1:
                for (int a = 0; a < ListaSegundoNivel.Count; a++)
                {
                    if (!ListaSegundoNivel[a].name.Equals("NULL"))
                        ListaSegundoNivel[a].SetActive(true);
                }
                for (int a = 2; a < GruposToggle.Length; a++)
                {
                    GruposToggle[a].SetAllTogglesOff();
                }
                for (int a = 0; a < ListaTercerNivel.Count; a++)
                {
                    ListaTercerNivel[a].SetActive(false);
                }
                for (int a = 0; a < ListaFinal.Count; a++)
                {
                    ListaFinal[a].SetActive(false);
                }

                for (int a = 2; a < BotonesFiltros.Length; a++)
                {
                    BotonesFiltros[a].GetComponentInChildren<Text>().color = ColorTextosInactivos;
                }

                break;
            // Level 2 shows its non-"NULL" items and, when level 3 is shown, also hides the final
            // items. Toggle groups are not cleared here.
            case 2:
                if (GruposToggle[3].gameObject.activeInHierarchy)
                {
                    for (int a = 0; a < ListaTercerNivel.Count; a++)
                    {
                        if (!ListaTercerNivel[a].name.Equals("NULL"))
                            ListaTercerNivel[a].SetActive(true);
                    }

                    for (int a = 0; a < ListaFinal.Count; a++)
                    {
                        ListaFinal[a].SetActive(false);
                    }
                }
                else
                {
                    for (int a = 0; a < ListaTercerNivel.Count; a++)
                    {
                        if (!ListaTercerNivel[a].name.Equals("NULL"))
                            ListaTercerNivel[a].SetActive(true);
                    }
                }

                for (int a = 3; a < BotonesFiltros.Length; a++)
                {
                    BotonesFiltros[a].GetComponentInChildren<Text>().color = ColorTextosInactivos;
                }
                break;
            // Level 3 only shows its non-"NULL" items again.
            case 3:
                for (int a = 0; a < ListaFinal.Count; a++)
                {
                    if (!ListaFinal[a].name.Equals("NULL"))
                        ListaFinal[a].SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Updates badges 2 and 3. At zero, only badge 2 is hidden, and the view goes back when
    /// Pantalla4 is open while Pantalla3 is not.
    /// </summary>
    public void ActualizarBotonCarrito()
    {
        int Valor = CantidadProductosEnCarrito.Count;

        if (Valor <= 0)
        {
            BotonVerCarrito2.interactable = false;
            LabelCantidadProductosEnCarrito2.transform.parent.gameObject.SetActive(false);
            if (Pantalla4.gameObject.activeInHierarchy && !Pantalla3.activeInHierarchy)
            {
                V.goBack();
            }
        }
        else
        {
            BotonVerCarrito2.interactable = true;
            LabelCantidadProductosEnCarrito2.text = CantidadProductosEnCarrito.Count.ToString();
            LabelCantidadProductosEnCarrito2.transform.parent.gameObject.SetActive(true);
            // Badge 3 is updated here as well as in ActualizarCarritoCompras, so both methods
            // leave it showing the same count.
            LabelCantidadProductosEnCarrito3.transform.parent.gameObject.SetActive(true);
            LabelCantidadProductosEnCarrito3.text = Valor.ToString();
            BotonVerCarrito3.interactable = true;
        }
    }

    /// <summary>
    /// Rebuilds the cart view: it removes every current entry, then adds title, detail and divider
    /// for each record whose ARTCLAVE is in the cart.
    /// </summary>
    public void ConsultarLista()
    {
        // The children are collected before anything new is added, and Destroy takes effect at the
        // end of the frame, so only the old entries are removed.
        LayoutElement[] ElementosHijos = PadreInstanciaListadoProductos.GetComponentsInChildren<LayoutElement>();

        //eliminar todos los objetos de la lista de productos
        for (int a = 0; a < ElementosHijos.Length; a++)
        {
            Destroy(ElementosHijos[a].gameObject);
        }

        for (int a = 0; a < ListaProductosFactura.Count; a++)
        {
            //revisar si la partida actual esta en la lista de los elementos al carrito
            if (CantidadProductosEnCarrito.Contains(ListaProductosFactura[a].ARTCLAVE))
            {
                GameObject TituloPivote = Instantiate(InstanciaTituloListadoProductos);
                TituloPivote.transform.SetParent(PadreInstanciaListadoProductos, false);
                TituloPivote.GetComponentInChildren<Text>().text = ListaProductosFactura[a].DESCRIPCION;

                GameObject DescripcionPivote = Instantiate(InstanciaDescripcionListadoProductos);
                DescripcionPivote.transform.SetParent(PadreInstanciaListadoProductos, false);
                Text[] TextosDescripcion = DescripcionPivote.GetComponentsInChildren<Text>();
                string Pivote = string.Empty;
                // The type label comes from DiccionarioTipos; if TIPO is not a key there,
                // TryGetValue leaves Pivote null and the label shows only its prefix.
                DiccionarioTipos.TryGetValue(ListaProductosFactura[a].TIPO, out Pivote);
                TextosDescripcion[0].text = "<color=#E13A2BFF>Tipo </color>" + Pivote;
                TextosDescripcion[1].text = "<color=#E13A2BFF>Línea </color>" + ListaProductosFactura[a].ARTCLAVE;
                TextosDescripcion[2].text = "<color=#E13A2BFF>Medida </color>" + ListaProductosFactura[a].METROUVENTA.ToString();
                // The detail height grows with the description length using integer division: 80
                // characters give 80/35 = 2, so 160 + 40 * (2 + 1) = 280.
                DescripcionPivote.GetComponent<LayoutElement>().preferredHeight = 160 + 40 * (Mathf.Round(ListaProductosFactura[a].DESCRIPCION.Length / 35) + 1);

                TituloPivote.GetComponentInChildren<Button>().onClick.AddListener(delegate { MostrarOcultarInfoListaProductos(DescripcionPivote, TituloPivote.GetComponentInChildren<Image>().rectTransform); });
                GameObject LiniaPivote = Instantiate(InstanciaLinia);
                LiniaPivote.transform.SetParent(PadreInstanciaListadoProductos, false);

                Button ButtonPivote = DescripcionPivote.GetComponentInChildren<Button>();
                // Deleting an entry here also removes its record, unlike QuitarDeListaFinal.
                ButtonPivote.onClick.AddListener(delegate { EliminarElementoEnListaProductos(LiniaPivote, TituloPivote, DescripcionPivote); });
            }
        }
    }

    /// <summary>
    /// Removes a cart entry by matching the title text against record descriptions; the first match
    /// is used. Its ARTCLAVE leaves the cart once, the record is dropped and the three objects are
    /// destroyed.
    /// </summary>
    public void EliminarElementoEnListaProductos(GameObject Linea, GameObject Titulo, GameObject Descripcion)
    {
        //Eliminar de la lista Productos a Facturar
        int Indice = ListaProductosFactura.FindIndex(Partida => Partida.DESCRIPCION == Titulo.GetComponentInChildren<Text>().text);
        //Eliminar de la Lista de antes de la consulta
        CantidadProductosEnCarrito.Remove(ListaProductosFactura[Indice].ARTCLAVE);
        ListaProductosFactura.RemoveAt(Indice);
        Destroy(Linea);
        Destroy(Titulo);
        Destroy(Descripcion);
        // An empty cart sends the view back before the badges refresh.
        if (CantidadProductosEnCarrito.Count == 0)
        {
            V.goBack();
        }

        ActualizarCarritoCompras();
        ActualizarBotonCarrito();
    }

    /// <summary>
    /// Shows or hides a detail block and flips the arrow image vertically by negating its y scale.
    /// </summary>
    public void MostrarOcultarInfoListaProductos(GameObject Objeto, RectTransform ImagenFleha)
    {
        Objeto.SetActive(!Objeto.activeInHierarchy);
        Vector3 Pivote = ImagenFleha.localScale;
        Pivote.y *= -1;
        ImagenFleha.localScale = Pivote;
    }

    /// <summary>
    /// Removes a cart entry built by CrearProductosDesdeToggle, using the title's name as the cart
    /// key.
    /// </summary>
    public void QuitarDeListaFinal(GameObject LiniaAdorno, GameObject TituloProduct, GameObject ElementoLista)
    {
        Destroy(LiniaAdorno);
        Destroy(TituloProduct);
        Destroy(ElementoLista);
        // The name can still be read because Destroy does not take effect until the end of the
        // frame.
        CantidadProductosEnCarrito.Remove(TituloProduct.name);
        ActualizarCarritoCompras();
        ActualizarBotonCarrito();
    }

    /// <summary>
    /// Fills the franchise dropdown from the reply and rebuilds ListaFranquicias in the same order,
    /// so option i maps to value i.
    /// </summary>
    public void PoblarDropFranquicias()
    {
        Franquicias FranquiciasPivote = new Franquicias();
        FranquiciasPivote = JsonUtility.FromJson<Franquicias>(ConsultaFranquicias.Resultado);
        DropFranquicias.ClearOptions();
        List<string> ListaNuevaFranquicias = new List<string>();
        ListaFranquicias = new List<int>();
        for (int a = 0; a < FranquiciasPivote.FRANQUICIAS.Length; a++)
        {
            ListaNuevaFranquicias.Add(FranquiciasPivote.FRANQUICIAS[a].NOMBRE);
            ListaFranquicias.Add(FranquiciasPivote.FRANQUICIAS[a].VALOR);
        }
        DropFranquicias.AddOptions(ListaNuevaFranquicias);
    }

    /// <summary>
    /// Fills the payment dropdown with the TIPO labels from the reply.
    /// </summary>
    public void PoblarDropFormasPago()
    {
        TiposFactura FormaPago = new TiposFactura();
        FormaPago = JsonUtility.FromJson<TiposFactura>(ConsultaFormasPago.Resultado);
        DropMetodosPago.ClearOptions();
        List<string> ListaFormasPago = new List<string>();
        for (int a = 0; a < FormaPago.TIPOS.Length; a++)
        {
            ListaFormasPago.Add(FormaPago.TIPOS[a].TIPO);
        }
        DropMetodosPago.AddOptions(ListaFormasPago);
    }

    /// <summary>
    /// Clears the document item rows and the lists they fed, without resetting the dropdowns or the
    /// filter state.
    /// </summary>
    public void LimpiarPantalla()
    {
        LayoutElement[] ElementosLista = PadreInstanciasProductoFactura.GetComponentsInChildren<LayoutElement>();
        for (int a = 0; a < ElementosLista.Length; a++)
        {
            Destroy(ElementosLista[a].gameObject);
        }
        ListaTitulosFacturasIngresadas.Clear();
        ListaProductosFactura.Clear();
        CantidadProductosEnCarrito.Clear();
    }

    /// <summary>
    /// Resets the dropdowns, cart, lists and description prefix, destroys every item row and
    /// disables the add button.
    /// </summary>
    public void ReiniciarTodo()
    {
        DropFranquicias.value = 0;
        DropMetodosPago.value = 0;
        CantidadProductosEnCarrito.Clear();
        CamposCapturados.Clear();
        ListaTitulosFacturasIngresadas.Clear();
        ListaProductosFactura.Clear();
        TituloPorProducto = string.Empty;
        ListaInfosProductos.Clear();

        // The array includes the parent's own transform first, so the loop starts at index 1 to
        // keep the parent; passing true also collects inactive children.
        Transform[] LosTransforms = PadreInstanciasProductoFactura.GetComponentsInChildren<Transform>(true);

        for (int a = 1; a < LosTransforms.Length; a++)
        {
            Destroy(LosTransforms[a].gameObject);
        }

        BotonAgregarProducto.interactable = false;
    }

    /// <summary>
    /// Clicks the filter button for the given level through its onClick event. If any toggle group
    /// then has no toggle on, the add button is disabled.
    /// </summary>
    public void ReestablecerFiltro(int Nivel)
    {
        BotonesFiltros[Nivel].onClick.Invoke();
        for (int a = 0; a < GruposToggle.Length; a++)
        {
            if (!(GruposToggle[a].AnyTogglesOn()))
            {
                BotonAgregarProducto.interactable = false;
                break;
            }
        }
    }

    /// <summary>
    /// Runs the scroll animation as a coroutine, so the caller returns at once.
    /// </summary>
    public void CentrarElementoEnScroll(int Objeto)
    {
        StartCoroutine(RutinaRecorrer(Objeto));
    }

    void Update()
    {
        
    }

    /// <summary>
    /// After 0.1 seconds, moves the scroll content from its position toward a height of 180 per
    /// level. Level 2 aims at y = 360.
    /// </summary>
    private IEnumerator RutinaRecorrer(int Objeto)
    {
        yield return new WaitForSeconds(0.1f);
        Vector3 PosInicial = ScrollPantala33.content.localPosition;
        float TiempoInicial = 0;

        // The loop lasts 0.5 seconds, but t reaches 1 after 0.125 seconds; Lerp clamps t, so the
        // content stays at the target for the rest of the time.
        while (TiempoInicial < 0.5f)
        {
            ScrollPantala33.content.localPosition = Vector3.Lerp(PosInicial, Vector3.up * 180 * Objeto, (TiempoInicial / 0.125f));
            TiempoInicial += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Filters the items of the deepest reachable level by a case-insensitive prefix of the typed
    /// text. Matches are shown and others are shrunk to zero scale and left out of layout.
    /// </summary>
    public void BusquedaProductos(InputField CampoEntradaTexto)
    {
        int Posibles = -1;

        // Counts the leading run of interactable filter buttons; with buttons 0 and 1 interactable
        // and button 2 not, Posibles ends at 1.
        for (int a = 0; a < BotonesFiltros.Length; a++)
        {
            if (BotonesFiltros[a].interactable)
                Posibles++;
            else
                break;
        }

        // Scanning starts right after that button among PadreListaProductos' children.
        int Inicio = BotonesFiltros[Posibles].transform.GetSiblingIndex() + 1;

        // The scan ends at the next filter button's sibling index, or at the last child when the
        // deepest button is the last one.
        while (Inicio < (Posibles == BotonesFiltros.Length - 1 ? PadreListaProductos.childCount : BotonesFiltros[Posibles + 1].transform.GetSiblingIndex()))
        {
            if (PadreListaProductos.GetChild(Inicio).GetComponentInChildren<Text>().text.ToLower().StartsWith(CampoEntradaTexto.text.ToLower()))
            {
                PadreListaProductos.GetChild(Inicio).GetComponentInChildren<LayoutElement>().ignoreLayout = false;
                PadreListaProductos.GetChild(Inicio).transform.localScale = Vector3.one;
            }
            else
            {
                // ignoreLayout takes the hidden item out of the layout, and zero scale hides it
                // from view.
                PadreListaProductos.GetChild(Inicio).GetComponentInChildren<LayoutElement>().ignoreLayout = true;
                PadreListaProductos.GetChild(Inicio).transform.localScale = Vector3.zero;
            }
            Inicio++;
        }
    }
}
