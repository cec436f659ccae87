/*
 * Drives the client screens for installations. It builds API requests through the ConsultasAPI
 * fields: create a pending installation, list installations by state, reschedule, cancel, and
 * accept or reject photos. The public result handlers parse each request's Resultado JSON with
 * JsonUtility and rebuild list rows or calendar day markers. Picking a row or a marked calendar
 * day leads to LlenarCampos, which stores Id_InstalacionActiva and the coordinates that later
 * requests, the map coroutine and photo review reuse. Photo review moves entries from the pending
 * list Evidencias to EvidenciasAceptadas, whose atlas download fills the gallery slots through
 * ColocarFotosAceptadas.
 */
using PluginImagenes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Networking;

public class ScriptInstalaciones : MonoBehaviour
{
    /// <summary>
    /// ID of the installation on screen, written by LlenarCampos and VerPopUpInstalacion.
    /// AceptarFoto, RechazarFoto, ReagendarInstalacion and CancelarInstalacion send it as the
    /// pInstalacion_id header, so one of those two methods must have run before any of them.
    /// </summary>
    public string Id_InstalacionActiva;
    /// <summary>
    /// Passed to ManejaFotos.DescargaFotosConAtlas on every request for the accepted photos.
    /// </summary>
    public UnityEvent EventoDescargaFotosAceptadas;
    #region ConexionAPI
    /// <summary>
    /// Scene collaborators looked up in Start and not assigned anywhere else.
    /// </summary>
    private View V;
    private ViewsManager VM;
    private Administrador Admin;
    /// <summary>
    /// Each ConsultasAPI is one configured request; the matching handler reads its Resultado string
    /// as JSON.
    /// </summary>
    public ConsultasAPI ConsultaInstalacionPendiente;
    public ConsultasAPI ConsultaReagendar;
    public ConsultasAPI ConsultaInstalacionesPEAGRE;
    public ConsultasAPI ConsultaInstalacionesCU;
    public ConsultasAPI ConsultaInstalacionesTECA;
    public ConsultasAPI ConsultaInstalacionesAGRE;
    public ConsultasAPI consultaUnicaInstalacion;
    public ConsultasAPI consultaInstalacionConFotos;
    public ConsultasAPI consultaTODAS;
    public ConsultasAPI ConsultaAgenda;
    public ConsultasAPI ConsultaCargaImagenes;
    public ConsultasAPI ConsultaActualizaImagen;
    #endregion

    /// <summary>
    /// Supplies the installer row the user picked (InstanciaGuardada) and the container of
    /// installer rows that creation and the pending check walk.
    /// </summary>
    private ScriptInstalador ScriptBuscadorinstaladores;
    private ScriptRegistro scriptRegistro;

    /// <summary>
    /// Tint applied to the picked installer row once its installation is created.
    /// </summary>
    public Color ColorSeleccionado;

    public Button BotonAceptarInstalacion;

    /// <summary>
    /// Row prefabs, one per installation state, instantiated by the result handlers.
    /// </summary>
    public GameObject BotonPendiente;
    public GameObject BotonAgendada;
    public GameObject BotonRetrasada;
    public GameObject BotonCurso;
    public GameObject BotonTerminada;
    public GameObject BotonCancelada;

    /// <summary>
    /// List containers. PEAGRE gets pending, scheduled and late rows, CU gets in-progress rows, and
    /// TECA gets finished and cancelled rows; each is emptied before it is refilled.
    /// </summary>
    public Transform PadrePEAGRE;
    public Transform PadreCU;
    public Transform PadreTECA;

    #region Pantalla General De Instalaciones
    [Header("Objetos pantalla general")]
    public Color ColorPendiente;
    public Color ColorAgendado;
    public Color ColorRetrasado;
    public Color ColorEnCurso;
    public Color ColorTerminado;

    public Text Titulo;
    public Text TextoFechaAgenda;
    public Text NombreContactoInstalador;
    public Text LabelDireccion;
    public Image BarraSuperior;

    /// <summary>
    /// One product row per product, plus one document row for each product whose DOCUMENTO is not
    /// empty.
    /// </summary>
    public GameObject PrefabProducto;
    public GameObject PrefabDocumento;

    /// <summary>
    /// Its preferredHeight is set to 60 per product after the product list is rebuilt.
    /// </summary>
    public LayoutElement PadreProductos;

    /// <summary>
    /// Phone of the first installer of the last installation shown; MarcarInstalador dials it.
    /// </summary>
    String NumeroTelefonico;

    /// <summary>
    /// Sent as numint and numext in the creation body.
    /// </summary>
    public InputField CampoNumInt;
    public InputField CampoNumExt;

    #region Botones de pantalla general
    [Header("Botones de pantalla General")]
    public LayoutElement BotonCancelar;
    public LayoutElement BotonReagendar;
    public LayoutElement BotonFotos;
    public LayoutElement BotonEliminar;
    public LayoutElement BotonCambiarFecha;
    #endregion
    #region PopUp 
    [Header("Elementos de PopUp")]
    public Button BotonEnviarCancelacion;
    public Button botonEnviarCalificacion;
    #endregion
    #region Calendario
    [Header("Elementos del calendario")]
    public Calendario AgendaCliente;
    /// <summary>
    /// Last parsed schedule response; ConsultarMesAgenda reuses it, so
    /// ResultadoConsultaInstalacionesAGRE must have run before a month is painted.
    /// </summary>
    ResultadoInstalaciones ResultadoAgenda;
    #endregion
    #region PopUpInstalacion
    #region Elementos del PopUp
    [Header("Elementos del PopUp")]
    public Text FechaAgendadaPopUp;
    public Text NombreInstaladorPopUp;
    public VerticalLayoutGroup PadreProductosPopUp;
    public RectTransform PadrePopUp;

    /// <summary>
    /// Installation found for the tapped calendar day; ConsultarDia opens it on the full detail
    /// screen with EstadoPopUp.
    /// </summary>
    ArregloInstalaciones InstalacionTarget;
    EnumEstadoInstalacion EstadoPopUp;
    #endregion
    #endregion

    [Header("Elementos cancelar Instalacion")]
    public ConsultasAPI ConsultaCancelarInstalacion;
    public InputField CampoComentarios;
    #endregion
    #region Variables para el mapa de las instalaciones
    /// <summary>
    /// Raw strings from the two halves of COORDENADAS: the first half is stored as Longitud and the
    /// second as Latitud, and both go into the map URLs in that order.
    /// </summary>
    public string LongitudInstalacion;
    public string LatitudInstalacion;

    /// <summary>
    /// Starts as a 1x1 texture and is replaced by each successful map download.
    /// </summary>
    Texture2D ImagenMapa;

    public RawImage ImagenMapaInstalacion;
    public RawImage ImagenMapaInstalacionPopUp;

    /// <summary>
    /// Loading indicators turned on when a map download starts and turned off only when it
    /// succeeds.
    /// </summary>
    public GameObject objetoCargando;
    public GameObject objetoCargandoPoUp;
    #endregion

    /// <summary>
    /// Photos with status PA still awaiting review; index 0 is the one under review.
    /// </summary>
    public List<ArregloEvidencias> Evidencias;
    /// <summary>
    /// Photos with status AU; their order is the order of names sent to the atlas download, and
    /// ColocarFotosAceptadas pairs slot i with CoordenadasUV[i].
    /// </summary>
    public List<ArregloEvidencias> EvidenciasAceptadas;
    #region Variables para fotos de instalacion
    [Header("Variables para fotos de instalacion")]
    public RawImage ImagenAprobacion;
    int IndiceFotoPendiente;

    /// <summary>
    /// Hidden when the review popup opens.
    /// </summary>
    public GameObject NotificacionFotosPendientes;

    PluginImagenes.ManagerFotos ManejaFotos;
    #endregion

    #region Elementos para Reagendar Fecha
    /// <summary>
    /// Source of the date, hour and minute that ReagendarInstalacion sends.
    /// </summary>
    public Calendario CalendarioReagendador;
    public ScrollController ScrollHora;
    public ScrollController ScrollMin;
    #endregion
    #region Elementos de Galeria de Fotos
    public RawImage ImagenPreview;
    /// <summary>
    /// Gallery slots for the three photo groups; VerFoto, VerFotosDurante and VerFotosDespues read
    /// them, and ColocarFotosAceptadas fills only ImagenesAceptadas.
    /// </summary>
    public RawImage[] ImagenesAceptadas;
    public RawImage[] ImagenesAceptadasDurante;
    public RawImage[] ImagenesAceptadasDespues;
    /// <summary>
    /// Texture put into slots that have no accepted photo.
    /// </summary>
    public Texture2D SpritePlaceholder;
    public Button BotonAvanzarFoto;
    public Button BotonAtrasFoto;
    /// <summary>
    /// Receives the installation picked on the calendar; its ImagenPreviewDescargadas is the image
    /// that AvanzarFotoInstalaciones steps through.
    /// </summary>
    GestorInstalaciones _gestorInstalaciones;
    #endregion

    /// <summary>
    /// Caches scene objects with FindObjectOfType. Other methods use these references directly, so
    /// each component must exist in the scene when Start runs.
    /// </summary>
    void Start()
    {
        ScriptBuscadorinstaladores = FindObjectOfType<ScriptInstalador>();
        scriptRegistro = FindObjectOfType<ScriptRegistro>();
        Admin = FindObjectOfType<Administrador>();
        V = FindObjectOfType<View>();
        VM = FindObjectOfType<ViewsManager>();
        ManejaFotos = FindObjectOfType<ManagerFotos>();
        // Evidencias is not created here; it comes from the serialized field.
        EvidenciasAceptadas = new List<ArregloEvidencias>();

        LongitudInstalacion = string.Empty;
        LatitudInstalacion = string.Empty;
        ImagenMapa = new Texture2D(1, 1);
        IndiceFotoPendiente = 0;

        _gestorInstalaciones = FindObjectOfType<GestorInstalaciones>();
    }

    /// <summary>
    /// Builds the body for a new pending installation from the picked installer row, the address
    /// search text and target coordinates in Admin, the registered user id and the number fields,
    /// then sends it; CrearInstalacionPendienteExitosa reads the response from the same
    /// ConsultasAPI.
    /// </summary>
    public void CrearInstalacionPendiente()
    {
        BodyPeticionInstalacion _body = new BodyPeticionInstalacion();
        _body.usuclave = ScriptBuscadorinstaladores.InstanciaGuardada.ReferenciaInstalaciones.USUCLAVE;
        _body.direccion = Admin.BusquedaDirecciones.text;
        // InvariantCulture keeps a dot as the decimal separator on every device locale, so a
        // latitude of 19.5 and a longitude of -99.25 give "19.5,-99.25" and the comma stays the
        // only separator.
        _body.coordenadas = Admin.LatitudObjetivo.ToString(System.Globalization.CultureInfo.InvariantCulture) + "," + Admin.LongitudObjetivo.ToString(System.Globalization.CultureInfo.InvariantCulture);
        _body.contacto_id = scriptRegistro.Id_User;
        _body.numint = CampoNumInt.text;
        _body.numext = CampoNumExt.text;

        Debug.Log("EL JSON  de instalacion es: " + JsonUtility.ToJson(_body, true));

        ConsultaInstalacionPendiente.ConsultaHeadersYBody(JsonUtility.ToJson(_body));
    }

    /// <summary>
    /// Parses the created installation, requests its images, then marks the picked installer row as
    /// scheduled so it cannot be used again.
    /// </summary>
    public void CrearInstalacionPendienteExitosa()
    {
        InstalacionCreadaExitosa Resultado = new InstalacionCreadaExitosa();
        Resultado = JsonUtility.FromJson<InstalacionCreadaExitosa>(ConsultaInstalacionPendiente.Resultado);

        CargarImagen(Resultado.INSTALACION_ID.ToString());

        // GetComponentsInChildren also returns a LayoutElement on the container itself; the
        // InstanciaElementosInstaladores check below skips any element without that component.
        LayoutElement[] Hijos = ScriptBuscadorinstaladores.PadreInstalacionConProductos.GetComponentsInChildren<LayoutElement>();

        ScriptBuscadorinstaladores.InstanciaGuardada.GetComponent<Image>().color = ColorSeleccionado;
        for (int i = 0; i < Hijos.Length; i++)
        {
            InstanciaElementosInstaladores Target = Hijos[i].GetComponent<InstanciaElementosInstaladores>();
            if (Target != null)
            {
                // Rows are matched by GameObject name. A row with the same name but a different
                // USUCLAVE is destroyed, so only the saved installer's row survives under that
                // name.
                if (Hijos[i].name.Equals(ScriptBuscadorinstaladores.InstanciaGuardada.name))
                {
                    if (!Target.ReferenciaInstalaciones.USUCLAVE.Equals(ScriptBuscadorinstaladores.InstanciaGuardada.ReferenciaInstalaciones.USUCLAVE))
                    {
                        Destroy(Hijos[i].gameObject);
                        continue;
                    }
                    // Agendado is the flag ComprobarInstalacionesDesdePendientes checks. The row's
                    // buttons are disabled and their labels cleared so it cannot be scheduled a
                    // second time.
                    Target.Agendado = true;
                    Button[] BotonesHijo = Hijos[i].GetComponentsInChildren<Button>();
                    for (int j = 0; j < BotonesHijo.Length; j++)
                    {
                        BotonesHijo[j].interactable = false;
                        Text TextoHijoBoton = BotonesHijo[j].GetComponentInChildren<Text>();
                        if (TextoHijoBoton != null)
                        {
                            TextoHijoBoton.text = string.Empty;
                        }
                    }
                }
            }
        }

        BotonAceptarInstalacion.interactable = true;
    }

    /// <summary>
    /// Shows popup 2 and stays put while any installer row still has Agendado false. Otherwise it
    /// returns to view 0, which also happens when there are no rows.
    /// </summary>
    public void ComprobarInstalacionesDesdePendientes()
    {
        LayoutElement[] Hijos = ScriptBuscadorinstaladores.PadreInstalacionConProductos.GetComponentsInChildren<LayoutElement>();

        for (int i = 0; i < Hijos.Length; i++)
        {
            InstanciaElementosInstaladores Target = Hijos[i].GetComponent<InstanciaElementosInstaladores>();
            if (Target == null) continue;
            if (!Target.Agendado)
            {
                VM.showPopUp(2);
                return;
            }
        }

        V.goBackTo(0);
    }

    #region RespuestasConsultasAPI
    /// <summary>
    /// Rebuilds the pending, scheduled and late list. Destroy is deferred to the end of the frame,
    /// so the old rows are still present while the new ones are added.
    /// </summary>
    public void ResultadoConsultaInstalacionesPEAGRE()
    {
        LayoutElement[] Hijos = PadrePEAGRE.GetComponentsInChildren<LayoutElement>();
        for (int i = 0; i < Hijos.Length; i++)
        {
            Destroy(Hijos[i].gameObject);
        }

        ResultadoInstalaciones Resultado = new ResultadoInstalaciones();
        Resultado = JsonUtility.FromJson<ResultadoInstalaciones>(ConsultaInstalacionesPEAGRE.Resultado);


        // With all three arrays empty, popup 21 shows and the view does not change; the old rows
        // have already been cleared.
        if (Resultado.PENDIENTES.Length == 0 && Resultado.AGENDADAS.Length == 0 && Resultado.RETRASADAS.Length == 0)
        {
            Admin.ViewManager.showPopUp(21);
            return;
        }

        for (int i = 0; i < Resultado.PENDIENTES.Length; i++)
        {
            GameObject BotonNuevo = Instantiate(BotonPendiente, PadrePEAGRE, false);

            // Names longer than 22 characters are cut to 22 and "..." is added, so a 30-character
            // name shows as 25 characters.
            string Nombre = Resultado.PENDIENTES[i].INSTALADOR[0].NOMBRE;
            if (Nombre.Length > 22)
            {
                Nombre = Nombre.Substring(0, 22) + "...";
            }
            BotonNuevo.GetComponentInChildren<Text>().text = Nombre;
            // Copying into a local gives each lambda its own installation. A lambda reading
            // Resultado.PENDIENTES[i] would share the single loop variable and see its final
            // value.
            ArregloInstalaciones AI = Resultado.PENDIENTES[i];
            BotonNuevo.GetComponentInChildren<Button>().onClick.AddListener(() => LlenarCampos(EnumEstadoInstalacion.Pendiente, AI));
        }

        for (int i = 0; i < Resultado.AGENDADAS.Length; i++)
        {
            GameObject BotonNuevo = Instantiate(BotonAgendada, PadrePEAGRE, false);
            string Nombre = Resultado.AGENDADAS[i].INSTALADOR[0].NOMBRE;
            if (Nombre.Length > 22)
            {
                Nombre = Nombre.Substring(0, 22) + "...";
            }

            // Slashes in FECHAAGENDADA become dashes, and the date is written before the truncated
            // name.
            BotonNuevo.GetComponentInChildren<Text>().text = Resultado.AGENDADAS[i].FECHAAGENDADA.Replace("/", "-") + " " + Nombre;
            ArregloInstalaciones AI = Resultado.AGENDADAS[i];
            BotonNuevo.GetComponentInChildren<Button>().onClick.AddListener(() => LlenarCampos(EnumEstadoInstalacion.Agendada, AI));
        }

        for (int i = 0; i < Resultado.RETRASADAS.Length; i++)
        {
            GameObject BotonNuevo = Instantiate(BotonRetrasada, PadrePEAGRE, false);
            string Nombre = Resultado.RETRASADAS[i].INSTALADOR[0].NOMBRE;
            if (Nombre.Length > 22)
            {
                Nombre = Nombre.Substring(0, 22) + "...";
            }

            BotonNuevo.GetComponentInChildren<Text>().text = Resultado.RETRASADAS[i].FECHAAGENDADA.Replace("/", "-") + " " + Nombre;
            ArregloInstalaciones AI = Resultado.RETRASADAS[i];
            BotonNuevo.GetComponentInChildren<Button>().onClick.AddListener(() => LlenarCampos(EnumEstadoInstalacion.Retrasada, AI));
        }

        // The view switches only after the list is built.
        V.goToIndexNoMov(6);
    }

    /// <summary>
    /// Same flow for in-progress installations (CURSO), ending on view 8.
    /// </summary>
    public void ResultadoConsultaInstalacionesCU()
    {
        LayoutElement[] Hijos = PadreCU.GetComponentsInChildren<LayoutElement>();
        for (int i = 0; i < Hijos.Length; i++)
        {
            Destroy(Hijos[i].gameObject);
        }

        ResultadoInstalaciones Resultado = new ResultadoInstalaciones();
        Resultado = JsonUtility.FromJson<ResultadoInstalaciones>(ConsultaInstalacionesCU.Resultado);


        if (Resultado.CURSO.Length == 0)
        {
            Admin.ViewManager.showPopUp(21);
            return;
        }

        for (int i = 0; i < Resultado.CURSO.Length; i++)
        {
            GameObject BotonNuevo = Instantiate(BotonCurso, PadreCU, false);

            string Nombre = Resultado.CURSO[i].INSTALADOR[0].NOMBRE;
            if (Nombre.Length > 22)
            {
                Nombre = Nombre.Substring(0, 22) + "...";
            }

            BotonNuevo.GetComponentInChildren<Text>().text = Nombre;
            ArregloInstalaciones AI = Resultado.CURSO[i];
            BotonNuevo.GetComponentInChildren<Button>().onClick.AddListener(() => LlenarCampos(EnumEstadoInstalacion.EnCurso, AI));
        }

        V.goToIndexNoMov(8);
    }

    /// <summary>
    /// Same flow for finished and cancelled installations; only cancelled rows show the date, and
    /// it ends on view 10.
    /// </summary>
    public void ResultadoConsultaInstalacionesTECA()
    {
        LayoutElement[] Hijos = PadreTECA.GetComponentsInChildren<LayoutElement>();
        for (int i = 0; i < Hijos.Length; i++)
        {
            Destroy(Hijos[i].gameObject);
        }

        ResultadoInstalaciones Resultado = new ResultadoInstalaciones();
        Resultado = JsonUtility.FromJson<ResultadoInstalaciones>(ConsultaInstalacionesTECA.Resultado);

        if (Resultado.TERMINADAS.Length == 0 && Resultado.CANCELADAS.Length == 0)
        {
            Admin.ViewManager.showPopUp(21);
            return;
        }

        for (int i = 0; i < Resultado.TERMINADAS.Length; i++)
        {
            GameObject BotonNuevo = Instantiate(BotonTerminada, PadreTECA, false);

            string Nombre = Resultado.TERMINADAS[i].INSTALADOR[0].NOMBRE;
            if (Nombre.Length > 22)
            {
                Nombre = Nombre.Substring(0, 22) + "...";
            }

            BotonNuevo.GetComponentInChildren<Text>().text = Nombre;
            ArregloInstalaciones AI = Resultado.TERMINADAS[i];
            BotonNuevo.GetComponentInChildren<Button>().onClick.AddListener(() => LlenarCampos(EnumEstadoInstalacion.Terminada, AI));
        }

        for (int i = 0; i < Resultado.CANCELADAS.Length; i++)
        {
            GameObject BotonNuevo = Instantiate(BotonCancelada, PadreTECA, false);
            string Nombre = Resultado.CANCELADAS[i].INSTALADOR[0].NOMBRE;
            if (Nombre.Length > 22)
            {
                Nombre = Nombre.Substring(0, 22) + "...";
            }
            BotonNuevo.GetComponentInChildren<Text>().text = Resultado.CANCELADAS[i].FECHAAGENDADA.Replace("/", "-") + " " + Nombre;
            ArregloInstalaciones AI = Resultado.CANCELADAS[i];
            BotonNuevo.GetComponentInChildren<Button>().onClick.AddListener(() => LlenarCampos(EnumEstadoInstalacion.Cancelada, AI));
        }
        V.goToIndexNoMov(10);
    }
    #endregion

    /// <summary>
    /// Clears every day marker, stores the parsed schedule, then paints the month the calendar is
    /// showing.
    /// </summary>
    public void ResultadoConsultaInstalacionesAGRE()
    {
        for (int i = 0; i < AgendaCliente.BotonesCalendario.Length; i++)
        {
            // Child 0 of each day button is the marker toggled here.
            AgendaCliente.BotonesCalendario[i].transform.GetChild(0).gameObject.SetActive(false);
        }

        ResultadoAgenda = new ResultadoInstalaciones();
        ResultadoAgenda = JsonUtility.FromJson<ResultadoInstalaciones>(ConsultaInstalacionesAGRE.Resultado);

        ConsultarMesAgenda();
    }

    /// <summary>
    /// Repaints markers for AgendaCliente's current month and year from the stored ResultadoAgenda;
    /// it can be called again whenever the calendar changes month.
    /// </summary>
    public void ConsultarMesAgenda()
    {
        for (int i = 0; i < AgendaCliente.BotonesCalendario.Length; i++)
        {
            AgendaCliente.BotonesCalendario[i].transform.GetChild(0).gameObject.SetActive(false);
        }
        //Agendacion:
        for (int i = 0; i < ResultadoAgenda.AGENDADAS.Length; i++)
        {
            // Split on '/' gives day, month and a year part; Remove(4) keeps only the first four
            // characters of the year part, and a year part shorter than four characters throws.
            string[] Data = ResultadoAgenda.AGENDADAS[i].FECHAAGENDADA.Split('/');
            if (AgendaCliente.AnioActual == int.Parse(Data[2].Remove(4)) && AgendaCliente.MesActual == int.Parse(Data[1]))
            {
                // Buttons before the first one labelled "1" are skipped, so an earlier button
                // carrying the same day number is never marked.
                bool NoHay = true;
                for (int j = 0; j < AgendaCliente.BotonesCalendario.Length; j++)
                {
                    if (AgendaCliente.BotonesCalendario[j].GetComponent<Text>().text.Equals("1"))
                    {
                        NoHay = false;
                    }
                    if (NoHay) continue;

                    // Parsing and reprinting drops a leading zero, so "07" becomes "7" and matches
                    // the button text.
                    if (int.Parse(Data[0]).ToString().Equals(AgendaCliente.BotonesCalendario[j].GetComponent<Text>().text))
                    {
                        // Passing true includes inactive children, so the hidden marker is found
                        // before it is turned on.
                        AgendaCliente.BotonesCalendario[j].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                        AgendaCliente.BotonesCalendario[j].GetComponentInChildren<Image>(true).color = ColorAgendado;
                        break;
                    }
                }
            }
        }
        //Retrasadas:
        for (int i = 0; i < ResultadoAgenda.RETRASADAS.Length; i++)
        {
            string[] Data = ResultadoAgenda.RETRASADAS[i].FECHAAGENDADA.Split('/');
            if (AgendaCliente.AnioActual == int.Parse(Data[2].Remove(4)) && AgendaCliente.MesActual == int.Parse(Data[1]))
            {
                bool NoHay = true;
                for (int j = 0; j < AgendaCliente.BotonesCalendario.Length; j++)
                {
                    if (AgendaCliente.BotonesCalendario[j].GetComponent<Text>().text.Equals("1"))
                    {
                        NoHay = false;
                    }
                    if (NoHay) continue;

                    if (int.Parse(Data[0]).ToString().Equals(AgendaCliente.BotonesCalendario[j].GetComponent<Text>().text))
                    {
                        AgendaCliente.BotonesCalendario[j].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                        AgendaCliente.BotonesCalendario[j].GetComponentInChildren<Image>(true).color = ColorRetrasado;
                        break;
                    }
                }
            }
        }
    }
    #region Rutinas imagenes fotos

    /// <summary>
    /// The installation ID travels as a header; the one-byte body only fills the body parameter of
    /// ConsultaHeadersYBody.
    /// </summary>
    public void CargarImagen(string ID_Instalacion)
    {
        ConsultaCargaImagenes.ReemplazarCabecera("pInstalacion_id", ID_Instalacion);
        ConsultaCargaImagenes.ConsultaHeadersYBody(new byte[1]);
    }

    /// <summary>
    /// Splits evidence by status: PA goes to Evidencias and AU goes to EvidenciasAceptadas, and any
    /// other status is dropped. The accepted atlas is requested even when nothing is pending. The
    /// review popup opens only when at least one PA photo exists.
    /// </summary>
    public void MostrarFotosPendientes(ArregloEvidencias[] FotosEvidencias)
    {
        Evidencias.Clear();
        EvidenciasAceptadas.Clear();

        for (int i = 0; i < FotosEvidencias.Length; i++)
        {
            if (FotosEvidencias[i].STATUS.Equals("PA")) //Solo fotos pendientes
            {
                Evidencias.Add(FotosEvidencias[i]);
            }
            else if (FotosEvidencias[i].STATUS.Equals("AU"))//Solo fotos aceptadas
            {
                EvidenciasAceptadas.Add(FotosEvidencias[i]);
            }
        }

        DescargaFotosAutoriadas();

        if (Evidencias.Count == 0)
        {
            return; //Ya no hay fotos pendientes
        }
        NotificacionFotosPendientes.SetActive(false);
        VM.showPopUp(11);
        // Clears the earlier textures so TexturasBase[0] belongs to the first pending photo.
        ManejaFotos.LimpiarArregloTexturas();
        ManejaFotos.DescargarFotos(Evidencias[0].IMAGEN);
        ImagenAprobacion.texture = ManejaFotos.TexturasBase[0];
    }

    /// <summary>
    /// Moves the front pending photo into EvidenciasAceptadas, closes the popup when none remain or
    /// loads the next one, then requests the accepted atlas again so it includes the moved photo.
    /// Evidencias must not be empty when this is called.
    /// </summary>
    public void CargaSiguienteFoto()
    {
        EvidenciasAceptadas.Add(Evidencias[0]);
        Evidencias.RemoveAt(0);
        if (Evidencias.Count == 0)
        {
            VM.hidePopUp();
        }
        else
        {
            ManejaFotos.DescargarFotos(Evidencias[0].IMAGEN);
            ImagenAprobacion.texture = ManejaFotos.TexturasBase[0];
        }
        DescargaFotosAutoriadas();
    }

    /// <summary>
    /// Posts status AU for the front pending photo. The local lists are changed only by
    /// CargaSiguienteFoto.
    /// </summary>
    public void AceptarFoto()
    {
        ConsultaActualizaImagen.ReemplazarCabecera("pInstalacion_id", Id_InstalacionActiva);
        ConsultaActualizaImagen.ReemplazarCabecera("pImagen_id", Evidencias[0].IMAGEN_ID);
        ConsultaActualizaImagen.ReemplazarCabecera("pStatus", "AU");
        ConsultaActualizaImagen.ConsultaHeadersPost();
    }

    /// <summary>
    /// Same request as AceptarFoto, with status NA.
    /// </summary>
    public void RechazarFoto()
    {
        ConsultaActualizaImagen.ReemplazarCabecera("pInstalacion_id", Id_InstalacionActiva);
        ConsultaActualizaImagen.ReemplazarCabecera("pImagen_id", Evidencias[0].IMAGEN_ID);
        ConsultaActualizaImagen.ReemplazarCabecera("pStatus", "NA");
        ConsultaActualizaImagen.ConsultaHeadersPost();
    }

    /// <summary>
    /// Collects IMAGEN names in EvidenciasAceptadas order; an empty list sends an empty array.
    /// </summary>
    public void DescargaFotosAutoriadas()
    {
        List<string> Nombres = new List<string>();
        for (int i = 0; i < EvidenciasAceptadas.Count; i++)
        {
            Nombres.Add(EvidenciasAceptadas[i].IMAGEN);
        }
        ManejaFotos.DescargaFotosConAtlas(Nombres.ToArray(), EventoDescargaFotosAceptadas);
    }

    /// <summary>
    /// Slots below the accepted count share the atlas texture, each with its own UV rect, and the
    /// rest get the placeholder. If MaximoFotos were 5 with 2 accepted photos, slots 0 and 1 show
    /// atlas regions and slots 2 to 4 show SpritePlaceholder. ImagenesAceptadas needs at least
    /// MaximoFotos entries.
    /// </summary>
    public void ColocarFotosAceptadas()
    {
        for (int i = 0; i < ScriptFotosNativo.MaximoFotos; i++)
        {
            if (i < EvidenciasAceptadas.Count)
            {
                ImagenesAceptadas[i].texture = ManejaFotos.TexturaAtlas;
                ImagenesAceptadas[i].uvRect = ManejaFotos.CoordenadasUV[i];
            }
            else
            {
                ImagenesAceptadas[i].texture = SpritePlaceholder;
            }
        }
    }

    /// <summary>
    /// Acts only when the slot's texture name is empty; a slot whose texture has a name does
    /// nothing. It records the slot and the antes group for later stepping and copies texture, UV
    /// rect and aspect ratio into the preview.
    /// </summary>
    public void VerFoto(int Indice)
    {
        if (string.IsNullOrEmpty(ImagenesAceptadas[Indice].texture.name))
        {
            VM.showPopUp(22);
            indexFoto = Indice;
            estadosFotos = estadosFotosEnum.antes;
            ImagenPreview.texture = ImagenesAceptadas[Indice].texture;
            ImagenPreview.uvRect = ImagenesAceptadas[Indice].uvRect;

            // Aspect ratio uses the whole texture's width and height, not the size of the uvRect
            // region.
            ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadas[Indice].texture.width / (float)ImagenesAceptadas[Indice].texture.height;

            // Back is off at slot 0. The forward setting made here for slot 4 is replaced by the
            // count rule below.
            if (Indice == 0)
            {
                BotonAtrasFoto.interactable = false;
            }
            else
            {
                if (Indice == 4)
                {
                    BotonAvanzarFoto.interactable = false;
                }
                BotonAtrasFoto.interactable = true;
            }

            // Contador counts leading slots whose texture name is empty and stops at the first
            // named one. With 3 such slots, slot 1 gives 2 > 1 and forward is on, while slot 2
            // gives 2 > 2 and forward is off.
            int Contador = 0;
            for (int i = 0; i < ImagenesAceptadas.Length; i++)
            {
                if (string.IsNullOrEmpty(ImagenesAceptadas[i].texture.name))
                {
                    Contador++;
                }
                else
                {
                    break;
                }
            }

            BotonAvanzarFoto.interactable = (Contador - 1) > Indice;
        }
    }
    /// <summary>
    /// Same as VerFoto for the durante group. The count loop is bounded by
    /// ImagenesAceptadas.Length, so ImagenesAceptadasDurante must be at least that long.
    /// </summary>
    public void VerFotosDurante(int Indice)
    {
        if (string.IsNullOrEmpty(ImagenesAceptadasDurante[Indice].texture.name))
        {
            VM.showPopUp(22);
            indexFoto = Indice;
            estadosFotos = estadosFotosEnum.durante;
            ImagenPreview.texture = ImagenesAceptadasDurante[Indice].texture;
            ImagenPreview.uvRect = ImagenesAceptadasDurante[Indice].uvRect;

            ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadasDurante[Indice].texture.width / (float)ImagenesAceptadasDurante[Indice].texture.height;

            if (Indice == 0)
            {
                BotonAtrasFoto.interactable = false;
            }
            else
            {
                if (Indice == 4)
                {
                    BotonAvanzarFoto.interactable = false;
                }
                BotonAtrasFoto.interactable = true;
            }

            int Contador = 0;
            for (int i = 0; i < ImagenesAceptadas.Length; i++)
            {
                if (string.IsNullOrEmpty(ImagenesAceptadasDurante[i].texture.name))
                {
                    Contador++;
                }
                else
                {
                    break;
                }
            }

            BotonAvanzarFoto.interactable = (Contador - 1) > Indice;
        }
    }
    /// <summary>
    /// Same as VerFoto for the despues group, with the same length requirement on
    /// ImagenesAceptadasDespues.
    /// </summary>
    public void VerFotosDespues(int Indice)
    {
        if (string.IsNullOrEmpty(ImagenesAceptadasDespues[Indice].texture.name))
        {
            VM.showPopUp(22);
            indexFoto = Indice;
            estadosFotos = estadosFotosEnum.despues;
            ImagenPreview.texture = ImagenesAceptadasDespues[Indice].texture;
            ImagenPreview.uvRect = ImagenesAceptadasDespues[Indice].uvRect;

            ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadasDespues[Indice].texture.width / (float)ImagenesAceptadasDespues[Indice].texture.height;

            if (Indice == 0)
            {
                BotonAtrasFoto.interactable = false;
            }
            else
            {
                if (Indice == 4)
                {
                    BotonAvanzarFoto.interactable = false;
                }
                BotonAtrasFoto.interactable = true;
            }

            int Contador = 0;
            for (int i = 0; i < ImagenesAceptadas.Length; i++)
            {
                if (string.IsNullOrEmpty(ImagenesAceptadasDespues[i].texture.name))
                {
                    Contador++;
                }
                else
                {
                    break;
                }
            }

            BotonAvanzarFoto.interactable = (Contador - 1) > Indice;
        }
    }

    /// <summary>
    /// Record which group and slot the preview shows; the Ver methods set them and
    /// AvanzarFotoInstalaciones moves indexFoto.
    /// </summary>
    int indexFoto = 0;
    enum estadosFotosEnum { antes, durante, despues }
    estadosFotosEnum estadosFotos;

    /// <summary>
    /// Steps one slot forward or back within the current group and writes into
    /// _gestorInstalaciones.ImagenPreviewDescargadas. It relies on the button states, so forward
    /// needs indexFoto + 1 in range and back needs indexFoto &gt; 0.
    /// </summary>
    public void AvanzarFotoInstalaciones(bool Avanza)
    {
        if (Avanza)
        {
            switch (estadosFotos)
            {
                case estadosFotosEnum.antes:
                    _gestorInstalaciones.ImagenPreviewDescargadas.texture = ImagenesAceptadas[indexFoto + 1].texture;
                    _gestorInstalaciones.ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadas[indexFoto + 1].texture.width / (float)ImagenesAceptadas[indexFoto + 1].texture.height;
                    _gestorInstalaciones.ImagenPreviewDescargadas.uvRect = ImagenesAceptadas[indexFoto + 1].uvRect;

                    indexFoto++;

                    BotonAtrasFoto.interactable = true;
                    // Contador is declared here and reused by the later case sections, because all
                    // sections of a switch share one scope.
                    int Contador = 0;
                    for (int i = 0; i < ImagenesAceptadas.Length; i++)
                    {
                        if (string.IsNullOrEmpty(ImagenesAceptadas[i].texture.name))
                        {
                            Contador++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Same count rule as in VerFoto, applied to the new index.
                    BotonAvanzarFoto.interactable = Contador - 1 > indexFoto;

                    break;
                case estadosFotosEnum.durante:
                    _gestorInstalaciones.ImagenPreviewDescargadas.texture = ImagenesAceptadasDurante[indexFoto + 1].texture;
                    _gestorInstalaciones.ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadasDurante[indexFoto + 1].texture.width / (float)ImagenesAceptadasDurante[indexFoto + 1].texture.height;
                    _gestorInstalaciones.ImagenPreviewDescargadas.uvRect = ImagenesAceptadasDurante[indexFoto + 1].uvRect;

                    indexFoto++;

                    BotonAtrasFoto.interactable = true;
                    Contador = 0;
                    for (int i = 0; i < ImagenesAceptadasDurante.Length; i++)
                    {
                        if (string.IsNullOrEmpty(ImagenesAceptadasDurante[i].texture.name))
                        {
                            Contador++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    BotonAvanzarFoto.interactable = Contador - 1 > indexFoto;
                    break;
                case estadosFotosEnum.despues:
                    _gestorInstalaciones.ImagenPreviewDescargadas.texture = ImagenesAceptadasDespues[indexFoto + 1].texture;
                    _gestorInstalaciones.ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadasDespues[indexFoto + 1].texture.width / (float)ImagenesAceptadasDespues[indexFoto + 1].texture.height;
                    _gestorInstalaciones.ImagenPreviewDescargadas.uvRect = ImagenesAceptadasDespues[indexFoto + 1].uvRect;

                    indexFoto++;

                    BotonAtrasFoto.interactable = true;
                    Contador = 0;
                    for (int i = 0; i < ImagenesAceptadasDespues.Length; i++)
                    {
                        if (string.IsNullOrEmpty(ImagenesAceptadasDespues[i].texture.name))
                        {
                            Contador++;
                        }
                        else
                        {
                            break;
                        }
                    }
                    BotonAvanzarFoto.interactable = Contador - 1 > indexFoto;
                    break;
            }
        }
        else
        {
            switch (estadosFotos)
            {
                case estadosFotosEnum.antes:
                    _gestorInstalaciones.ImagenPreviewDescargadas.texture = ImagenesAceptadas[indexFoto - 1].texture;
                    _gestorInstalaciones.ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadas[indexFoto - 1].texture.width / (float)ImagenesAceptadas[indexFoto - 1].texture.height;
                    _gestorInstalaciones.ImagenPreviewDescargadas.uvRect = ImagenesAceptadas[indexFoto - 1].uvRect;

                    indexFoto--;

                    // Stepping back always re-enables forward and disables back once slot 0 is
                    // reached.
                    BotonAvanzarFoto.interactable = true;
                    BotonAtrasFoto.interactable = indexFoto > 0;
                    break;
                case estadosFotosEnum.durante:
                    _gestorInstalaciones.ImagenPreviewDescargadas.texture = ImagenesAceptadasDurante[indexFoto - 1].texture;
                    _gestorInstalaciones.ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadasDurante[indexFoto - 1].texture.width / (float)ImagenesAceptadasDurante[indexFoto - 1].texture.height;
                    _gestorInstalaciones.ImagenPreviewDescargadas.uvRect = ImagenesAceptadasDurante[indexFoto - 1].uvRect;

                    indexFoto--;

                    BotonAvanzarFoto.interactable = true;
                    BotonAtrasFoto.interactable = indexFoto > 0;
                    break;
                case estadosFotosEnum.despues:
                    _gestorInstalaciones.ImagenPreviewDescargadas.texture = ImagenesAceptadasDespues[indexFoto - 1].texture;
                    _gestorInstalaciones.ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenesAceptadasDespues[indexFoto - 1].texture.width / (float)ImagenesAceptadasDespues[indexFoto - 1].texture.height;
                    _gestorInstalaciones.ImagenPreviewDescargadas.uvRect = ImagenesAceptadasDespues[indexFoto - 1].uvRect;

                    indexFoto--;

                    BotonAvanzarFoto.interactable = true;
                    BotonAtrasFoto.interactable = indexFoto > 0;
                    break;
            }
        }
    }
    #endregion

    #region Funciones de Instalaciones Completas
    /// <summary>
    /// Takes the hour and minute text of each scroll's active child and builds a pFecha header in
    /// the form "dd-MM-yyyy HH:MM:00". Hour "09" and minute "30" produce the date followed by "
    /// 09:30:00".
    /// </summary>
    public void ReagendarInstalacion()
    {
        string Hora = ScrollHora.EsteScroll.content.GetChild(ScrollHora.IndiceHijoActivo).GetComponent<Text>().text + ":" + ScrollMin.EsteScroll.content.GetChild(ScrollMin.IndiceHijoActivo).GetComponent<Text>().text + ":00";
        ConsultaReagendar.ReemplazarCabecera("pFecha", CalendarioReagendador.FechaSeleccionada.ToString("dd-MM-yyyy") + " " + Hora);
        ConsultaReagendar.ReemplazarCabecera("pInstalacion_id", Id_InstalacionActiva);
        ConsultaReagendar.ConsultaHeadersPost();
    }

    /// <summary>
    /// Sends the comment text as pMotivo together with the active installation ID.
    /// </summary>
    public void CancelarInstalacion()
    {
        Debug.Log("Cancenaldno instalacion: " + Id_InstalacionActiva);
        ConsultaCancelarInstalacion.ReemplazarCabecera("pMotivo", CampoComentarios.text);
        ConsultaCancelarInstalacion.ReemplazarCabecera("pInstalacion_id", Id_InstalacionActiva);
        ConsultaCancelarInstalacion.ConsultaHeadersPost();
    }
    #endregion
    #region Funciones para el mostrado del PopUp del Calendario al ver una instalacion

    /// <summary>
    /// Looks up the installation for a tapped day in the calendar's own
    /// AgendaCliente.ResultadoAgenda, not this class's field. Scheduled entries are checked first
    /// and late entries second, so a late match overrides a scheduled one. TipoInstalacion is set
    /// to 1 for scheduled and 2 for late.
    /// </summary>
    public void VerPopUpInstalacion(int IndiceBotonPuchado)
    {
        // A new target has no FECHAAGENDADA, so an empty date at the check below means no match
        // and the popup stays closed.
        InstalacionTarget = new ArregloInstalaciones();


        #region Buscar en Agendadas
        for (int i = 0; i < AgendaCliente.ResultadoAgenda.AGENDADAS.Length; i++)
        {
            string[] Fecha = AgendaCliente.ResultadoAgenda.AGENDADAS[i].FECHAAGENDADA.Split('/');
            // Replace removes every '0' character from the day, so "05" becomes "5" and can match
            // the button text.
            if (Fecha[0].StartsWith("0"))
            {
                Fecha[0] = Fecha[0].Replace("0", string.Empty);
            }
            if (Fecha[0].Equals(AgendaCliente.BotonesCalendario[IndiceBotonPuchado].GetComponent<Text>().text))
            {
                // The month is padded to two digits (MesActual 3 becomes "03"), and only the first
                // four characters of the year part are compared.
                if (Fecha[1].Equals((AgendaCliente.MesActual < 10 ? "0" : string.Empty) + AgendaCliente.MesActual) && Fecha[2].Remove(4).Equals(AgendaCliente.AnioActual.ToString()))
                {
                    InstalacionTarget = AgendaCliente.ResultadoAgenda.AGENDADAS[i];
                    EstadoPopUp = EnumEstadoInstalacion.Agendada;
                    _gestorInstalaciones.InstalacionSeleccionada = AgendaCliente.ResultadoAgenda.AGENDADAS[i];
                    _gestorInstalaciones.InstalacionSeleccionada.TipoInstalacion = 1;
                    break;
                }
            }
        }
        #endregion

        #region Buscar en Retrasadas
        for (int i = 0; i < AgendaCliente.ResultadoAgenda.RETRASADAS.Length; i++)
        {
            string[] Fecha = AgendaCliente.ResultadoAgenda.RETRASADAS[i].FECHAAGENDADA.Split('/');
            if (Fecha[0].StartsWith("0"))
            {
                Fecha[0] = Fecha[0].Replace("0", string.Empty);
            }
            if (Fecha[0].Equals(AgendaCliente.BotonesCalendario[IndiceBotonPuchado].GetComponent<Text>().text) && Fecha[1].Equals((AgendaCliente.MesActual < 10 ? "0" : string.Empty) + AgendaCliente.MesActual) && Fecha[2].Remove(4).Equals(AgendaCliente.AnioActual.ToString()))
            {
                InstalacionTarget = AgendaCliente.ResultadoAgenda.RETRASADAS[i];
                EstadoPopUp = EnumEstadoInstalacion.Retrasada;
                _gestorInstalaciones.InstalacionSeleccionada = AgendaCliente.ResultadoAgenda.RETRASADAS[i];
                _gestorInstalaciones.InstalacionSeleccionada.TipoInstalacion = 2;
                break;
            }
        }
        #endregion
        if (string.IsNullOrEmpty(InstalacionTarget.FECHAAGENDADA))
        {
            return;
        }

        VM.showPopUp(10);

        // Destroys every object in the scene tagged "Labels" before new rows are added.
        GameObject[] Objetos = GameObject.FindGameObjectsWithTag("Labels");
        for (int i = 0; i < Objetos.Length; i++)
        {
            Destroy(Objetos[i]);
        }

        FechaAgendadaPopUp.text = "Fecha " + InstalacionTarget.FECHAAGENDADA.Replace("/", " - ");
        NombreInstaladorPopUp.text = InstalacionTarget.INSTALADOR[0].NOMBRE;

        // Height is 70 per product, so 3 products give 210.
        PadreProductosPopUp.GetComponentInParent<LayoutElement>().preferredHeight = InstalacionTarget.PRODUCTOS.Length * 70;

        for (int i = 0; i < InstalacionTarget.PRODUCTOS.Length; i++)
        {
            GameObject NuevoProducto = Instantiate(PrefabProducto, PadreProductosPopUp.transform, false);
            NuevoProducto.GetComponent<Text>().text = InstalacionTarget.PRODUCTOS[i].ARTNUM_NOMBRE;

            if (!string.IsNullOrEmpty(InstalacionTarget.PRODUCTOS[i].DOCUMENTO))
            {
                // Document rows go straight under PadrePopUp, outside the product layout.
                GameObject NuevoDocumento = Instantiate(PrefabDocumento, PadrePopUp, false);
                NuevoDocumento.GetComponent<Text>().text = InstalacionTarget.PRODUCTOS[i].DOCUMENTO;
            }
        }

        NumeroTelefonico = InstalacionTarget.INSTALADOR[0].TELEFONO;

        Id_InstalacionActiva = InstalacionTarget.INSTALACION_ID.ToString();
        // COORDENADAS must contain a comma, otherwise Coordenadas[1] throws.
        string[] Coordenadas = InstalacionTarget.COORDENADAS.Split(',');
        LongitudInstalacion = Coordenadas[0];
        LatitudInstalacion = Coordenadas[1];

        DescargarMapa();
    }
    #endregion

    /// <summary>
    /// Fills the detail screen for one installation. It stores coordinates and ID and starts the
    /// map download, then sets the title, colors and buttons for the state, rebuilds the product
    /// list and the phone number, and switches to view 7.
    /// </summary>
    public void LlenarCampos(EnumEstadoInstalacion TipoInstalacion, ArregloInstalaciones InstalacionObjetivo)
    {
        string[] Coordenadas = InstalacionObjetivo.COORDENADAS.Split(',');
        LongitudInstalacion = Coordenadas[0];
        LatitudInstalacion = Coordenadas[1];
        DescargarMapa();
        Id_InstalacionActiva = InstalacionObjetivo.INSTALACION_ID.ToString();

        // Cancel shows for pending, scheduled, late and in-progress; reschedule only for
        // scheduled; photos for in-progress and finished; delete for finished and cancelled;
        // change date only for late.
        switch (TipoInstalacion)
        {
            case EnumEstadoInstalacion.Pendiente:
                Titulo.text = "Instalación no agendada";
                Titulo.color = ColorPendiente;
                TextoFechaAgenda.text = string.Empty;
                BarraSuperior.color = ColorPendiente;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonCancelar.gameObject.SetActive(true);
                BotonReagendar.gameObject.SetActive(false);
                BotonFotos.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(false);
                BotonCambiarFecha.gameObject.SetActive(false);
                break;

            case EnumEstadoInstalacion.Agendada:
                Titulo.text = "Instalación agendada";
                Titulo.color = ColorAgendado;
                // The time text is always "00:00"; only the date comes from the data.
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorAgendado;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonCancelar.gameObject.SetActive(true);
                BotonReagendar.gameObject.SetActive(true);
                BotonFotos.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(false);
                BotonCambiarFecha.gameObject.SetActive(false);
                break;

            case EnumEstadoInstalacion.Retrasada:
                Titulo.text = "Instalación retrasada";
                Titulo.color = ColorRetrasado;
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorRetrasado;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonCancelar.gameObject.SetActive(true);
                BotonReagendar.gameObject.SetActive(false);
                BotonFotos.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(false);
                BotonCambiarFecha.gameObject.SetActive(true);
                break;

            case EnumEstadoInstalacion.EnCurso:
                Titulo.text = "Instalación en curso";
                Titulo.color = ColorEnCurso;
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorEnCurso;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonCancelar.gameObject.SetActive(true);
                BotonReagendar.gameObject.SetActive(false);
                BotonFotos.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                BotonCambiarFecha.gameObject.SetActive(false);
                // Loading evidence here can open the review popup before the screen switch at the
                // end of this method.
                MostrarFotosPendientes(InstalacionObjetivo.EVIDENCIA);
                break;

            case EnumEstadoInstalacion.Terminada:
                Titulo.text = "Instalación terminada";
                Titulo.color = ColorTerminado;
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorTerminado;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonCancelar.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonFotos.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(true);
                BotonCambiarFecha.gameObject.SetActive(false);
                break;

            case EnumEstadoInstalacion.Cancelada:
                Titulo.text = "Instalación cancelada";
                // Cancelled installations reuse ColorRetrasado for the title and bar.
                Titulo.color = ColorRetrasado;
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorRetrasado;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonCancelar.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonFotos.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(true);
                BotonCambiarFecha.gameObject.SetActive(false);
                break;

            default:
                break;
        }

        // Destroys every Text under PadreProductos' parent, which removes the old product and
        // document rows along with any other Text placed there.
        Text[] Textos = PadreProductos.transform.parent.GetComponentsInChildren<Text>();
        for (int i = 0; i < Textos.Length; i++)
        {
            Destroy(Textos[i].gameObject);
        }

        for (int i = 0; i < InstalacionObjetivo.PRODUCTOS.Length; i++)
        {
            // Products go under the first VerticalLayoutGroup inside PadreProductos and show
            // ARTNUM, while the popup shows ARTNUM_NOMBRE.
            GameObject NuevoProducto = Instantiate(PrefabProducto, PadreProductos.GetComponentInChildren<VerticalLayoutGroup>().transform, false);
            NuevoProducto.GetComponent<Text>().text = InstalacionObjetivo.PRODUCTOS[i].ARTNUM.ToString();

            if (!string.IsNullOrEmpty(InstalacionObjetivo.PRODUCTOS[i].DOCUMENTO))
            {
                GameObject NuevoDocumento = Instantiate(PrefabDocumento, PadreProductos.transform.parent, false);
                // The new document is the last child, so the target index is its own index minus
                // one. With 4 earlier children it lands at index 3 and the old last child moves to
                // 4.
                NuevoDocumento.transform.SetSiblingIndex(PadreProductos.transform.parent.GetChild(PadreProductos.transform.parent.childCount - 1).GetSiblingIndex() - 1); //Pone Documento en el penúltimo espacio
                NuevoDocumento.GetComponent<Text>().text = InstalacionObjetivo.PRODUCTOS[i].DOCUMENTO;
            }
        }

        // Height is 60 per product.
        PadreProductos.preferredHeight = InstalacionObjetivo.PRODUCTOS.Length * 60;

        NumeroTelefonico = InstalacionObjetivo.INSTALADOR[0].TELEFONO;
        V.goToIndex2Screens(7);
    }

    public void MarcarInstalador()
    {
        Application.OpenURL("tel://" + NumeroTelefonico.Trim().Replace(" ", string.Empty));
    }

    public void OcultarProductos(GameObject ContenedorProductos)
    {
        // Uses activeInHierarchy, so under an inactive parent the container reads as inactive and
        // is set active.
        ContenedorProductos.SetActive(!ContenedorProductos.activeInHierarchy);
    }

    /// <summary>
    /// The argument is adopted only while CampoComentarios is unset; after that it is ignored. Send
    /// is enabled only when the trimmed text is not empty.
    /// </summary>
    public void ComprobarInputVacio(InputField CampoComentario)
    {
        if (CampoComentarios == null)
        {
            CampoComentarios = CampoComentario;
        }
        BotonEnviarCancelacion.interactable = !string.IsNullOrEmpty(CampoComentarios.text.Trim());
    }

    public void ConsultarDia()
    {
        // Opens the popup's installation on the full detail screen with the state found for it.
        LlenarCampos(EstadoPopUp, InstalacionTarget);
    }

    public void DescargarMapa()
    {
        // The coroutine is started by its name string, which must match the method name. Each call
        // starts another download and earlier ones keep running.
        StartCoroutine("RutinaDescargaMapaGoogle");
    }

    public void AbrirUbicacion()
    {
        // Opens a Google Maps query with the stored pair in the same order used for the static
        // map.
        Application.OpenURL("https://www.google.com.mx/maps/?q=loc:" + LongitudInstalacion + "," + LatitudInstalacion);
    }

    /// <summary>
    /// Requests a 512x512 static map at zoom 18 with a red marker at the stored pair. On success
    /// both map images get the texture and the loaders hide; on error it only logs, so the loaders
    /// stay visible.
    /// </summary>
    private IEnumerator RutinaDescargaMapaGoogle()
    {
        objetoCargando.SetActive(true);
        objetoCargandoPoUp.SetActive(true);
        Debug.Log("https://maps.googleapis.com/maps/api/staticmap?center=" + LongitudInstalacion + "," + LatitudInstalacion + "&zoom=18&size=512x512&markers=color:red|" + LongitudInstalacion + "," + LatitudInstalacion);
        UnityWebRequest www = UnityWebRequest.GetTexture("https://maps.googleapis.com/maps/api/staticmap?center=" + LongitudInstalacion + "," + LatitudInstalacion + "&zoom=18&size=512x512&markers=color:red|" + LongitudInstalacion + "," + LatitudInstalacion);
        // Send and isError are the older UnityWebRequest names for sending a request and checking
        // its error state.
        yield return www.Send();

        if (!www.isError)
        {
            ImagenMapa = ((DownloadHandlerTexture)www.downloadHandler).texture;
            objetoCargando.SetActive(false);
            objetoCargandoPoUp.SetActive(false);
            ImagenMapaInstalacion.texture = ImagenMapa;
            ImagenMapaInstalacionPopUp.texture = ImagenMapa;
        }
        else
        {
            Debug.Log(www.error);
        }
        // Dispose runs on both paths and frees the request.
        www.Dispose();
    }

    /// <summary>
    /// The states handled by LlenarCampos; each result handler maps one JSON list to one value.
    /// </summary>
    public enum EnumEstadoInstalacion
    {
        Pendiente,
        Agendada,
        Retrasada,
        Cancelada,
        EnCurso,
        Terminada
    }
}
