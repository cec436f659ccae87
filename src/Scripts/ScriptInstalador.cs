using PluginImagenes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScriptInstalador : MonoBehaviour
{

    /// <summary>
    /// Collaborating scene components; most are resolved in Start with FindObjectOfType, while
    /// _managerFotos and _gestorInstalaciones are looked up on first use.
    /// </summary>
    ScriptProductos _scriptProductos;
    private Administrador Admin;
    ViewsManager _viewsManager;
    View _view;
    ManagerFotos _managerFotos;
    ScriptRegistro _scriptRegistro;
    private Notificador _notificador;
    [Header("Ingreso Ubicacion")]
    public InputField InputNumeroExterior, InputNumeroInterior;
    public Button BotonEnviarParaBusqueda;

    [Header("Buscador Instaladores")]
    public GameObject PrefabInstalacionConProductos;
    public Transform PadreInstalacionConProductos;
    public ConsultasAPI ConsultaInstaladoresCercanos;
    public ArregloInstaladores DeserializadorInstaladoresCercanos;

    [Header("Detalles productos")]
    public GameObject PrefabProductos;
    public Transform PadrePrefabProductos;
    public Text TituloInstalacion, ColumaProductos1, ColumaProductos2;
    /// <summary>
    /// Cards built by PoblarInstaladoresCercanos, one per distinct product-code sequence; emptied
    /// on each search and counted by InstalacionCreada to decide whether every card has been
    /// scheduled.
    /// </summary>
    public List<InstanciaElementosInstaladores> ListaPosiblesInstaladores;
    /// <summary>
    /// Card last opened by PoblarProductosConInstalacion or
    /// PoblarInstaladores(InstanciaElementosInstaladores); the parameterless PoblarInstaladores,
    /// the request and the success handler read its installers, products and name, so one of those
    /// must run first.
    /// </summary>
    public InstanciaElementosInstaladores InstanciaGuardada;
    public GameObject prefabMiniNombres;

    [Header("Elegir instalador")]
    public GameObject PrefabInstalador;
    public GameObject SeparadorPantalla8;
    public Transform PadrePrefabInstalador;



    /// <summary>
    /// USUCLAVE of the installer chosen in EnviarSolicitudInstalador, kept so InstalacionCreada can
    /// address the installer lookup after the reply arrives.
    /// </summary>
    public string idInstaladorActivo;

    [Header("Evento terminar descargar imagenes")]

    public GalleryController controladorGaleria;
    /// <summary>
    /// Handed to ManagerFotos.DescargaFotosConAtlas as the event for a finished gallery download.
    /// </summary>
    public UnityEngine.Events.UnityEvent eventoFinalizarFotos;

    [Header("Generar instalacion")]
    public ConsultasAPI ConsultaGenerarInstalacion;
    public ConsultasAPI consultaTODAS;
    public InputField InputDireccion;

    public GestorInstalaciones _gestorInstalaciones;

    public InputField inputNombreUsuarioPopUp;

    private string idDispositivoInstalador = string.Empty;

    // Start is called before the first frame update
    void Start()
    {
        _scriptProductos = FindObjectOfType<ScriptProductos>();
        _viewsManager = FindObjectOfType<ViewsManager>();
        _view = FindObjectOfType<View>();
        _scriptRegistro = FindObjectOfType<ScriptRegistro>();
        Admin = FindObjectOfType<Administrador>();
        // The list is created here so PoblarInstaladoresCercanos can Clear it on every search.
        ListaPosiblesInstaladores = new List<InstanciaElementosInstaladores>();
        _notificador = FindObjectOfType<Notificador>();

    }

    public void ComprobarNumeroExterior()
    {

        // Enables the search button only when the exterior number has non-whitespace text, e.g. "
        // " disables it and " 12 " enables it.
        BotonEnviarParaBusqueda.interactable = !string.IsNullOrEmpty(InputNumeroExterior.text.Trim());
    }


    public void BuscarInstaladoresCercanos()
    {

        BodyInstaladores BodyBusquedaInstaladores = new BodyInstaladores();

        // Coordinates use the invariant culture, so the decimal separator is always a dot, e.g.
        // 19.43 and -99.13 become "19.43,-99.13" whatever the device locale; a comma-decimal
        // locale would otherwise clash with the separating comma.
        BodyBusquedaInstaladores.coordenadas = Admin.LatitudObjetivo.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Admin.LongitudObjetivo.ToString(System.Globalization.CultureInfo.InvariantCulture);
        BodyBusquedaInstaladores.direccion = Admin.direccionEncontrada;
        // Snapshot of the products the user confirmed earlier in ScriptProductos.
        BodyBusquedaInstaladores.productos = _scriptProductos.ProductosConfirmados.ToArray();

        Debug.Log("El JSON quedo: " + JsonUtility.ToJson(BodyBusquedaInstaladores, true));

        // Only sends the request; the reply is parsed later by PoblarInstaladoresCercanos from
        // ConsultaInstaladoresCercanos.Resultado.
        ConsultaInstaladoresCercanos.ConsultaHeadersYBody(JsonUtility.ToJson(BodyBusquedaInstaladores));
    }

    public void PoblarInstaladoresCercanos()
    {
        // Clearing first keeps positions in this list in step with the cards created during this
        // call only.
        ListaPosiblesInstaladores.Clear();
        DeserializadorInstaladoresCercanos = JsonUtility.FromJson<ArregloInstaladores>(ConsultaInstaladoresCercanos.Resultado);
        // EventoVacio is invoked right after the result is read, before any UI work, including
        // when no installations came back.
        ConsultaInstaladoresCercanos.EventoVacio.Invoke();
        // An empty INSTALACIONES array shows a pop-up and returns early, leaving the existing
        // cards in place and skipping the view change at the end.
        if (DeserializadorInstaladoresCercanos.INSTALACIONES.Length == 0)
        {
            _viewsManager.showPopUp(3);
            return;
        }
        // Passing true includes inactive cards, so hidden cards from an earlier search are
        // destroyed as well.
        InstanciaElementosInstaladores[] ObjetosInstanciados = PadreInstalacionConProductos.GetComponentsInChildren<InstanciaElementosInstaladores>(true);
        for (int i = 0; i < ObjetosInstanciados.Length; i++)
        {
            Destroy(ObjetosInstanciados[i].gameObject);
        }
        // Card titles start at 1 and advance only when a new card is made, so titles stay
        // consecutive even when installations merge into one card.
        int IndiceInstalacionConProductos = 1;
        // Product-code sequences that already have a card; SequenceEqual is order-sensitive, so
        // [4,7] and [7,4] produce two separate cards.
        List<int[]> GruposYaAgregados = new List<int[]>();

        //LLENAR INSTALADORES

        for (int i = 0; i < DeserializadorInstaladoresCercanos.INSTALACIONES.Length; i++)
        {

            // Alternates each product label between the two text columns, starting with column 1.
            bool DestintoAnterior = true;
            string textoFinal = string.Empty;
            PosibleInstalador Instalador = new PosibleInstalador();

            Debug.Log(DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS);

            // PRODUCTO codes of this installation, in order, used as the grouping key.
            int[] Instalaciones = new int[DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS.Length];
            for (int j = 0; j < DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS.Length; j++)
            {
                Instalaciones[j] = DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS[j].PRODUCTO;
            }

            bool InstalacionDistintaAnterior = true;
            int IndexDeInstalacionRepetida = 0;
            // Every earlier group is scanned; a sequence is stored only once, so at most one
            // matches. Its index j is also the card's index in ListaPosiblesInstaladores, because
            // both lists grow together in the branch below.
            for (int j = 0; j < GruposYaAgregados.Count; j++)
            {
                if (Instalaciones.SequenceEqual(GruposYaAgregados[j]))
                {
                    IndexDeInstalacionRepetida = j;
                    InstalacionDistintaAnterior = false;
                }
            }
            List<Productos> arrayProds = new List<Productos>();
            for (int j = 0; j < DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS.Length; j++)
            {
                arrayProds.Add(DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS[j]);
            }

            if (InstalacionDistintaAnterior)
            {
                GruposYaAgregados.Add(Instalaciones);
                // A new sequence gets its own card under PadreInstalacionConProductos, positioned
                // by the parent's layout rather than keeping world coordinates.
                GameObject ObjetoCleanInstalaciones = Instantiate(PrefabInstalacionConProductos, PadreInstalacionConProductos, false);
                InstanciaElementosInstaladores ReferenciaCleanInstalacionConProductos = ObjetoCleanInstalaciones.GetComponent<InstanciaElementosInstaladores>();

                for (int j = 0; j < DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS.Length; j++)
                {
                    // The label falls back to TIPO_NOMBRE plus MEDIDA_NOMBRE when ARTNUM_NOMBRE is
                    // blank and is then cut to 20 characters, so a 26-character name keeps only
                    // its first 20.
                    textoFinal = DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS[j].ARTNUM_NOMBRE.Trim().Equals(string.Empty) ? DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS[j].TIPO_NOMBRE + " " + DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS[j].MEDIDA_NOMBRE : DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS[j].ARTNUM_NOMBRE;

                    if (textoFinal.Length > 20)
                    {
                        textoFinal = textoFinal.Remove(20);
                    }
                    textoFinal = textoFinal + "\n";


                    // With products A, B and C, column 1 receives A and C and column 2 receives B.
                    if (DestintoAnterior)
                    {
                        ReferenciaCleanInstalacionConProductos.ProductosColumna1.text = ReferenciaCleanInstalacionConProductos.ProductosColumna1.text + textoFinal;
                        DestintoAnterior = false;
                    }
                    else
                    {
                        ReferenciaCleanInstalacionConProductos.ProductosColumna2.text = ReferenciaCleanInstalacionConProductos.ProductosColumna2.text + textoFinal;
                        DestintoAnterior = true;
                    }
                    // Height grows by 100 per full pair of products through integer division, e.g.
                    // 5 products give 5 / 2 = 2 and 400 + 200 = 600; the same value is assigned on
                    // every pass.
                    ReferenciaCleanInstalacionConProductos.ElementoLayout.preferredHeight = 400f + (100f * (DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS.Length / 2));
                }

                ListaPosiblesInstaladores.Add(ReferenciaCleanInstalacionConProductos);
                // Points the installer assignment below at the card just added.
                IndexDeInstalacionRepetida = ListaPosiblesInstaladores.Count - 1;
                ReferenciaCleanInstalacionConProductos.NombreInstalacion.text = "Instalación " + IndiceInstalacionConProductos;
                IndiceInstalacionConProductos++;
            }

            // Each installation, whether it made a new card or matched an old one, adds its
            // installer to the matching card.
            Instalador.ClaveInstalador = DeserializadorInstaladoresCercanos.INSTALACIONES[i].USUCLAVE;
            Instalador.NombreInstalador = DeserializadorInstaladoresCercanos.INSTALACIONES[i].NOMBRE;
            Instalador.TelefonoInstalador = DeserializadorInstaladoresCercanos.INSTALACIONES[i].TELEFONO;
            Instalador.CalificacionInstalador = DeserializadorInstaladoresCercanos.INSTALACIONES[i].CALIFICACION;
            Instalador.GaleriaInstalador = DeserializadorInstaladoresCercanos.INSTALACIONES[i].GALERRIA;
            Instalador.Id_DispositivoInstalador = DeserializadorInstaladoresCercanos.INSTALACIONES[i].DISPOSITIVO;

            // The card's installer list is created on first use.
            if (ListaPosiblesInstaladores[IndexDeInstalacionRepetida].InstaladoresDeEstaInstalacion == null)
            {
                ListaPosiblesInstaladores[IndexDeInstalacionRepetida].InstaladoresDeEstaInstalacion = new List<PosibleInstalador>();
            }

            ListaPosiblesInstaladores[IndexDeInstalacionRepetida].InstaladoresDeEstaInstalacion.Add(Instalador);
            // Set on every pass, so for a merged card the product records of the last installation
            // with that code sequence are the ones kept.
            ListaPosiblesInstaladores[IndexDeInstalacionRepetida].ProductosDeEstaInstalacion = DeserializadorInstaladoresCercanos.INSTALACIONES[i].PRODUCTOS.ToArray();
        }




        // Closes the pop-up and switches the view to index 6 after all cards exist.
        _viewsManager.hidePopUp();
        _view.goToIndexNoMov(6);
    }

    public void PoblarProductosConInstalacion(InstanciaElementosInstaladores InstanciaInstalacion)
    {
        // Without includeInactive only active product rows are found and destroyed.
        ReferenciaProducto[] ProductosInstanciados = PadrePrefabProductos.GetComponentsInChildren<ReferenciaProducto>();
        for (int i = 0; i < ProductosInstanciados.Length; i++)
        {
            Destroy(ProductosInstanciados[i].gameObject);
        }

        TituloInstalacion.text = InstanciaInstalacion.NombreInstalacion.text;
        ColumaProductos1.text = InstanciaInstalacion.ProductosColumna1.text;
        ColumaProductos2.text = InstanciaInstalacion.ProductosColumna2.text;
        for (int i = 0; i < InstanciaInstalacion.ProductosDeEstaInstalacion.Length; i++)
        {
            GameObject ObjetoProductoInstalacion = Instantiate(PrefabProductos, PadrePrefabProductos, false);
            ReferenciaProducto ExtraerReferenciasProductosInstalacion = ObjetoProductoInstalacion.GetComponent<ReferenciaProducto>();
            // Title uses ARTNUM_NOMBRE; if that is blank, GRUPO_NOMBRE when MEDIDA_NOMBRE is also
            // blank, otherwise TIPO_NOMBRE plus MEDIDA_NOMBRE.
            ExtraerReferenciasProductosInstalacion.TextoTitulo.text = InstanciaInstalacion.ProductosDeEstaInstalacion[i].ARTNUM_NOMBRE.Trim().Equals(string.Empty) ? InstanciaInstalacion.ProductosDeEstaInstalacion[i].MEDIDA_NOMBRE.Trim().Equals(string.Empty) ? InstanciaInstalacion.ProductosDeEstaInstalacion[i].GRUPO_NOMBRE : InstanciaInstalacion.ProductosDeEstaInstalacion[i].TIPO_NOMBRE + " " + InstanciaInstalacion.ProductosDeEstaInstalacion[i].MEDIDA_NOMBRE : InstanciaInstalacion.ProductosDeEstaInstalacion[i].ARTNUM_NOMBRE;
            // Rich-text color tags turn the field captions red in a Text with rich text enabled.
            ExtraerReferenciasProductosInstalacion.TextoTipo.text = "<color=#ff0000>Tipo </color>" + InstanciaInstalacion.ProductosDeEstaInstalacion[i].TIPO_NOMBRE;
            ExtraerReferenciasProductosInstalacion.Descripcion.text = InstanciaInstalacion.ProductosDeEstaInstalacion[i].DOCUMENTO;
            // Shows the measure when present and the group otherwise, in step with the title's
            // fallback.
            ExtraerReferenciasProductosInstalacion.TextoMedidaGrupo.text = (InstanciaInstalacion.ProductosDeEstaInstalacion[i].MEDIDA_NOMBRE.Trim().Equals(string.Empty)) ? "<color=#ff0000>Grupo</color> " + InstanciaInstalacion.ProductosDeEstaInstalacion[i].GRUPO_NOMBRE : "<color=#ff0000>Medida</color> " + InstanciaInstalacion.ProductosDeEstaInstalacion[i].MEDIDA_NOMBRE;
            // Keeps the full product record on the row, not just its display text.
            ExtraerReferenciasProductosInstalacion.ProductoAsociado = InstanciaInstalacion.ProductosDeEstaInstalacion[i];

        }

        // Stored so a later parameterless PoblarInstaladores call works on this card.
        InstanciaGuardada = InstanciaInstalacion;
        _view.goToIndexNoMov(7);

    }

    /// <summary>
    /// Rebuilds the installer list for InstanciaGuardada; it differs from the overload below only
    /// in also clearing inactive children and in leaving InstanciaGuardada unchanged.
    /// </summary>
    public void PoblarInstaladores()
    {

        // Every child object carrying a LayoutElement, installer rows and separators alike, is
        // destroyed; Destroy only takes effect at the end of the frame.
        LayoutElement[] ObjetosInstanciados = PadrePrefabInstalador.GetComponentsInChildren<LayoutElement>(true);
        for (int i = 0; i < ObjetosInstanciados.Length; i++)
        {
            Destroy(ObjetosInstanciados[i].gameObject);
        }

        for (int i = 0; i < InstanciaGuardada.InstaladoresDeEstaInstalacion.Count; i++)
        {
            //Crear prefab
            GameObject ObjetoPrefab = Instantiate(PrefabInstalador, PadrePrefabInstalador, false);
            ReferenciaInstalador ExtraerReferenciasInstalador = ObjetoPrefab.GetComponent<ReferenciaInstalador>();
            ExtraerReferenciasInstalador.GaleriaInstalador = InstanciaGuardada.InstaladoresDeEstaInstalacion[i].GaleriaInstalador;
            ExtraerReferenciasInstalador.NombreInstalador.text = InstanciaGuardada.InstaladoresDeEstaInstalacion[i].NombreInstalador;
            ExtraerReferenciasInstalador.CalificacionInstalador.text = "Calificación " + InstanciaGuardada.InstaladoresDeEstaInstalacion[i].CalificacionInstalador.ToString();
            // All rows share the parent's ToggleGroup, so at most one installer is on at a time;
            // the call, name and request methods read the choice from these toggles.
            ExtraerReferenciasInstalador.TogInstalador.group = PadrePrefabInstalador.GetComponent<ToggleGroup>();
            ExtraerReferenciasInstalador.InstaladorSeleccionado = InstanciaGuardada.InstaladoresDeEstaInstalacion[i];
            // The gallery button is disabled for installers whose gallery is empty.
            ObjetoPrefab.GetComponentInChildren<Button>().interactable = (InstanciaGuardada.InstaladoresDeEstaInstalacion[i].GaleriaInstalador.Length == 0) ? false : true;

            // Separators go only between rows, so three installers get two separators.
            if (i < InstanciaGuardada.InstaladoresDeEstaInstalacion.Count - 1)
            {
                //Completar pantalla
                Instantiate(SeparadorPantalla8, PadrePrefabInstalador, false);
            }
        }
        _view.goToIndexNoMov(8);
        // Opens a pop-up whose input is prefilled with the card's current name, for renaming
        // through ConfirmarCambioNombreInstalacion.
        _viewsManager.showPopUp(36);
        inputNombreUsuarioPopUp.text = InstanciaGuardada.NombreInstalacion.text;

    }

    public void PoblarInstaladores(InstanciaElementosInstaladores InstanciaInstalacion)
    {
        // Without includeInactive, inactive leftovers under the parent are not destroyed here.
        LayoutElement[] ObjetosInstanciados = PadrePrefabInstalador.GetComponentsInChildren<LayoutElement>();
        for (int i = 0; i < ObjetosInstanciados.Length; i++)
        {
            Destroy(ObjetosInstanciados[i].gameObject);
        }
        for (int i = 0; i < InstanciaInstalacion.InstaladoresDeEstaInstalacion.Count; i++)
        {
            //Crear prefab
            GameObject ObjetoPrefab = Instantiate(PrefabInstalador, PadrePrefabInstalador, false);
            ReferenciaInstalador ExtraerReferenciasInstalador = ObjetoPrefab.GetComponent<ReferenciaInstalador>();
            ExtraerReferenciasInstalador.GaleriaInstalador = InstanciaInstalacion.InstaladoresDeEstaInstalacion[i].GaleriaInstalador;
            ExtraerReferenciasInstalador.NombreInstalador.text = InstanciaInstalacion.InstaladoresDeEstaInstalacion[i].NombreInstalador;
            ExtraerReferenciasInstalador.CalificacionInstalador.text = "Calificación " + InstanciaInstalacion.InstaladoresDeEstaInstalacion[i].CalificacionInstalador.ToString();
            ExtraerReferenciasInstalador.TogInstalador.group = PadrePrefabInstalador.GetComponent<ToggleGroup>();
            ExtraerReferenciasInstalador.InstaladorSeleccionado = InstanciaInstalacion.InstaladoresDeEstaInstalacion[i];
            ObjetoPrefab.GetComponentInChildren<Button>().interactable = (InstanciaInstalacion.InstaladoresDeEstaInstalacion[i].GaleriaInstalador.Length == 0) ? false : true;


            if (i < InstanciaInstalacion.InstaladoresDeEstaInstalacion.Count - 1)
            {
                //Completar pantalla
                Instantiate(SeparadorPantalla8, PadrePrefabInstalador, false);
            }
        }

        InstanciaGuardada = InstanciaInstalacion;
        _view.goToIndexNoMov(8);
        _viewsManager.showPopUp(36);
        inputNombreUsuarioPopUp.text = InstanciaGuardada.NombreInstalacion.text;
    }

    public void ConfirmarCambioNombreInstalacion()
    {
        // Renames the stored card; EnviarSolicitudInstalador later sends this name as the request
        // description.
        InstanciaGuardada.NombreInstalacion.text = inputNombreUsuarioPopUp.text;
    }


    public void VerGaleriaInstalador(ReferenciaInstalador refInstalador)
    {
        _viewsManager.showPopUp(35);
        // Collects the URL of each gallery entry, in order.
        string[] galeria = new string[refInstalador.GaleriaInstalador.Length];
        for (int i = 0; i < galeria.Length; i++){
            galeria[i] = refInstalador.GaleriaInstalador[i].URL;
            }
       
        if (galeria.Length > 0)
        {
            // ManagerFotos is resolved on first gallery use and reused afterwards;
            // PoblarGaleriaInstalador depends on this having set it.
            if (this._managerFotos == null)
            {
                this._managerFotos = FindObjectOfType<ManagerFotos>();
            }
            // Stops any download still running from an earlier gallery before starting a new one.
            _managerFotos.StopAllCoroutines();

            // Every loading label is reset to 0%, and the first one becomes ManagerFotos's
            // progress text.
            for (int i = 0; i < controladorGaleria.imagenesCargando.Length; i++)
            {
                controladorGaleria.imagenesCargando[i].gameObject.SetActive(true);
                controladorGaleria.imagenesCargando[i].text = "0%";
            }

            _managerFotos.progressText = controladorGaleria.imagenesCargando[0];
            _managerFotos.DescargaFotosConAtlas(galeria, eventoFinalizarFotos);

            // Caps the visible slots at five, e.g. 8 URLs show 5 slots and 3 URLs show 3, while
            // every URL is still passed to the download.
            if (galeria.Length > 5)
            {
                controladorGaleria.imageCount = 5;
            }
            else
                controladorGaleria.imageCount = galeria.Length;

            // Slots inside the count are shown blank with their child Image active and their
            // circle on; the rest are hidden. CirculosReferencia must be at least as long as
            // ImagenesRaw.
            for (int i = 0; i < controladorGaleria.ImagenesRaw.Length; i++)
            {
                if (i < controladorGaleria.imageCount)
                {
                    controladorGaleria.ImagenesRaw[i].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                    controladorGaleria.ImagenesRaw[i].texture = null;
                    controladorGaleria.ImagenesRaw[i].transform.parent.gameObject.SetActive(true);
                    controladorGaleria.CirculosReferencia[i].gameObject.SetActive(true);
                }
                else
                {
                    controladorGaleria.ImagenesRaw[i].transform.parent.gameObject.SetActive(false);
                    controladorGaleria.CirculosReferencia[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Shows a different pop-up when there is nothing to show; the page is still reset
            // below.
            _viewsManager.showPopUp(4);
        }

        controladorGaleria.updatePage(0);
    }

    public void PoblarGaleriaInstalador()
    {
        // Hides the current progress label before any textures are placed.
        _managerFotos.progressText.gameObject.SetActive(false);
        for (int i = 0; i < controladorGaleria.ImagenesRaw.Length; i++)
        {
            // Slots fill in order until the first texture narrower than 100; that slot's loading
            // label becomes the progress text and later slots stay as they were. TexturasBase must
            // be at least as long as ImagenesRaw.
            if (_managerFotos.TexturasBase[i].width < 100)
            {
                _managerFotos.progressText = controladorGaleria.imagenesCargando[i];
                break;
            }

            controladorGaleria.ImagenesRaw[i].transform.parent.gameObject.SetActive(true);
            controladorGaleria.ImagenesRaw[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
            controladorGaleria.CirculosReferencia[i].gameObject.SetActive(true);
            // All slots share one atlas texture, and each shows its own region through the
            // matching CoordenadasUV entry.
            controladorGaleria.ImagenesRaw[i].texture = _managerFotos.TexturaAtlas;
            controladorGaleria.ImagenesRaw[i].uvRect = _managerFotos.CoordenadasUV[i];
        }
    }

    public void ColocarNombreInstalador(Text textoDondeSePondra)
    {
        // The first row whose toggle is on supplies the name copied into the given text.
        ReferenciaInstalador[] Referencias = PadrePrefabInstalador.GetComponentsInChildren<ReferenciaInstalador>();
        for (int i = 0; i < Referencias.Length; i++)
        {
            if (Referencias[i].TogInstalador.isOn)
            {
                textoDondeSePondra.text = Referencias[i].NombreInstalador.text;
                _viewsManager.showPopUp(7);
                break;
            }
        }
        _viewsManager.showPopUp(11);
    }

    public void LlamarInstalador()
    {

        ReferenciaInstalador[] Referencias = PadrePrefabInstalador.GetComponentsInChildren<ReferenciaInstalador>();
        for (int i = 0; i < Referencias.Length; i++)
        {
            if (Referencias[i].TogInstalador.isOn)
            {
                Application.OpenURL("tel://" + Referencias[i].InstaladorSeleccionado.TelefonoInstalador.Trim().Replace(" ", string.Empty));
                break;
            }
        }

    }

    public void EnviarSolicitudInstalador()
    {
        // Only the first row whose toggle is on is used.
        ReferenciaInstalador Referencia = null;
        ReferenciaInstalador[] Referencias = PadrePrefabInstalador.GetComponentsInChildren<ReferenciaInstalador>();
        for (int i = 0; i < Referencias.Length; i++)
        {
            if (Referencias[i].TogInstalador.isOn)
            {
                Referencia = Referencias[i];
                break;
            }
        }

        BodyPeticionInstalacion BodyPeticionInstalacion = new BodyPeticionInstalacion();
        BodyPeticionInstalacion.usuclave = Referencia.InstaladorSeleccionado.ClaveInstalador;
        // The address text also carries the exterior number, and numext and numint are sent
        // separately as well.
        BodyPeticionInstalacion.direccion = InputDireccion.text + "\n Número exterior: " + InputNumeroExterior.text;
        BodyPeticionInstalacion.numint = InputNumeroInterior.text;
        BodyPeticionInstalacion.numext = InputNumeroExterior.text;
        // Same invariant-culture coordinate format as in the search request.
        BodyPeticionInstalacion.coordenadas = Admin.LatitudObjetivo.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Admin.LongitudObjetivo.ToString(System.Globalization.CultureInfo.InvariantCulture);
        BodyPeticionInstalacion.contacto_id = _scriptRegistro.Id_User;
        BodyPeticionInstalacion.descripcion = InstanciaGuardada.NombreInstalacion.text;
        // Maps each product of the stored card, in order, to the request's product shape, copying
        // only the key fields.
        Producs[] arrayFinal = new Producs[InstanciaGuardada.ProductosDeEstaInstalacion.Length];
        Producs producto;
        for (int i = 0; i < InstanciaGuardada.ProductosDeEstaInstalacion.Length; i++)
        {
            producto = new Producs();
            producto.producto = InstanciaGuardada.ProductosDeEstaInstalacion[i].PRODUCTO;
            producto.artnum = InstanciaGuardada.ProductosDeEstaInstalacion[i].ARTNUM;
            producto.tipClave = InstanciaGuardada.ProductosDeEstaInstalacion[i].TIPCLAVE;
            producto.medClave = InstanciaGuardada.ProductosDeEstaInstalacion[i].MEDCLAVE;
            producto.gpoClave = InstanciaGuardada.ProductosDeEstaInstalacion[i].GPOCLAVE;
            producto.linClave = InstanciaGuardada.ProductosDeEstaInstalacion[i].LINCLAVE;
            arrayFinal[i] = producto;
        }
        BodyPeticionInstalacion.productos = arrayFinal;
        Debug.Log("EL JSON " + " de instalacion es: " + JsonUtility.ToJson(BodyPeticionInstalacion, true));
        // The user id goes both in the body as contacto_id and in the pContacto_id header.
        ConsultaGenerarInstalacion.ReemplazarCabecera("pContacto_id", _scriptRegistro.Id_User.ToString());
        ConsultaGenerarInstalacion.ConsultaHeadersYBody(JsonUtility.ToJson(BodyPeticionInstalacion));
        // Remembered after sending so InstalacionCreada can notify this installer.
        idInstaladorActivo = Referencia.InstaladorSeleccionado.ClaveInstalador;
    }

    public void InstalacionCreada()
    {
        // Marks the card as scheduled and disables its buttons and name field, so it cannot be
        // reopened or renamed.
        InstanciaGuardada.BotonVerProductos.image.color = Color.white;
        InstanciaGuardada.BotonVerProductos.interactable = false;
        InstanciaGuardada.BotonVerInstaladores.image.color = Color.white;
        InstanciaGuardada.BotonVerInstaladores.interactable = false;
        InstanciaGuardada.Agendado = true;
        InstanciaGuardada.NombreInstalacion.interactable = false;

        InstalacionCreadaExitosa instalacionCreadaExitosa = new InstalacionCreadaExitosa();
        // INSTALACION_ID from the reply is embedded in the notification data below.
        instalacionCreadaExitosa = JsonUtility.FromJson<InstalacionCreadaExitosa>(ConsultaGenerarInstalacion.Resultado);


        if (_gestorInstalaciones == null)
        {
            _gestorInstalaciones = FindObjectOfType<GestorInstalaciones>();
        }
        _gestorInstalaciones.MensajePendiente = "Has recibido una nueva solicitud de instalación de " + _scriptRegistro.NombreCompletoCliente;
        // Builds a JSON fragment without braces; an id of 42 gives "id": "42", "tipo" : "PE".
        _gestorInstalaciones.datosAdicionalesPendientes = "\"id\": \"" + instalacionCreadaExitosa.INSTALACION_ID.ToString() + "\", \"tipo\" : \"PE\"";
        // The installer lookup is keyed by the USUCLAVE kept in idInstaladorActivo.
        _gestorInstalaciones.ConsultaIdInstalador.ReemplazarCabecera("pUsuClave", idInstaladorActivo);
        _gestorInstalaciones.ConsultaIdInstalador.ConsultaConHeaders();



        // Counts scheduled cards; once every card is scheduled (0 of 0 also counts), consultaTODAS
        // runs instead of closing the pop-up and going back.
        int agendados = 0;
        for (int i = 0; i < ListaPosiblesInstaladores.Count; i++)
        {
            if (ListaPosiblesInstaladores[i].Agendado)
            {
                agendados++;
            }
        }
        if (agendados >= ListaPosiblesInstaladores.Count)
        {
            consultaTODAS.ConsultaConHeaders();
        }
        else
        {
            _viewsManager.hidePopUp();
            _view.goBack();
        }

    }

}
