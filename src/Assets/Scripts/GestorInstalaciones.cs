/*
 * Runs the client's installation screens: it polls the server for the user's installations, turns
 * the counts into badges, fills the requested, in-progress and finished lists, and builds a detail
 * screen with a map, products and buttons that depend on the installation's state. Each action
 * (cancel, reschedule, delete, rate, rename, approve evidence photos) sets headers on a
 * ConsultasAPI object and then issues its request. The results come back through public handlers
 * that read that query's Resultado or texturaResultado, so each handler relies on being called
 * after its query has finished. InstalacionSeleccionada is the shared state: LlenarCampos sets it
 * and almost every action and photo method reads it. Photo downloads run as a chain in which
 * DescargarFotos requests one image and FotoDescargada stores it and asks for the next, with
 * DescargaActual as the cursor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Xml.Serialization;
using System.IO;
using System;

/// <summary>
/// A Unity component whose public fields are serialized, so the prefabs, texts, buttons and
/// ConsultasAPI instances below are assigned in the scene rather than created in code.
/// </summary>
public class GestorInstalaciones : MonoBehaviour 
{
	/// <summary>
	/// Query that returns every installation for the user. Start sets its pContacto_id header and
	/// sends it, Update re-sends it about every 5 seconds, and LlenarInstalaciones parses its
	/// Resultado.
	/// </summary>
	public ConsultasAPI ConsultaCadaInstalacion;
	/// <summary>
	/// Query that looks up the installer's device by pUsuClave; EnviarNotificacion reads its
	/// Resultado as a DispositivoInstalador to get the device key to notify.
	/// </summary>
	public ConsultasAPI ConsultaIdInstalador;
	/// <summary>
	/// Badge counters. LlenarInstalaciones writes a count and toggles the Text's parent object, so
	/// the parent is the visible badge and an empty section hides it.
	/// </summary>
	public Text TextoInstalacionesSolicitadas;
	public Text TextoInstalacionesCurso;
	/// <summary>
	/// Shown when any in-progress installation has evidence with STATUS "PA";
	/// calificacionesPendientes is shown when any finished installation has an empty
	/// CALIFICACIONINS.
	/// </summary>
	public Image imagenPendientes;
	public Image calificacionesPendientes;
	public Text TextoInstalacionesTerminadas;
	/// <summary>
	/// Scene singletons resolved with FindObjectOfType in Start; each holds the first instance
	/// found, and the methods below use them without null checks.
	/// </summary>
	private View _view;
	private ViewsManager _viewManager;
	private ScriptRegistro _scriptRegistro;
	private Notificador _notificador;

	[Header("Variables para Pantallas de instalaciones")]
	public Transform[] LabelsInstalacionesSolicitadas;
	/// <summary>
	/// Header 0 precedes cancelled rows and header 1 precedes finished rows, with the same
	/// insert-after-header rule.
	/// </summary>
	public Transform[] LabelsInstalacionesTerminadas;
	public GameObject PrefabPendientes;
	public GameObject PrefabAgendada;
	public GameObject PrefabRetrasada;
	public GameObject PrefabEnCurso;
	public GameObject PrefabTerminada;
	public GameObject PrefabCancelada;
	public GameObject prefabReagendadas;
	public Transform PadreInstalacionesSolicitadas;
	public Transform PadreInstalacionesEnCurso;
	public Transform PadreInstalacionesTerminadas;
	/// <summary>
	/// Count of failed map downloads, shared by every instance because it is static. LlenarCampos
	/// resets it to 0 and RutinaDescargaMapaGoogle stops retrying when it reaches 10.
	/// </summary>
	private static int intentosDescargaMapa;
	/// <summary>
	/// Message staged by CancelarInstalacion and ReagendarInstalacion and sent by
	/// EnviarNotificacion once the installer's device is known.
	/// </summary>
	public string MensajePendiente = string.Empty;
	/// <summary>
	/// JSON members without braces, such as "id": "57", "tipo" : "CA", attached to the
	/// notification. EnviarNotificacion clears it after sending.
	/// </summary>
	public string datosAdicionalesPendientes = string.Empty;

	[Header("Variables de ayuda general")]
	public string LongitudInstalacion;
	public string LatitudInstalacion;
	public LayoutElement PadreProductos;				//Padre de los prefabs de productos de las instalaciones
	public GameObject PrefabProducto;
	public GameObject PrefabDocumento;
	/// <summary>
	/// Installation shown on the detail screen. Cancel, reschedule, delete, rating, rename and
	/// every photo method act on this one object.
	/// </summary>
	public ArregloInstalaciones InstalacionSeleccionada;//Estructura arreglo de la instalacion Seleccionada 
	public RawImage ImagenMapaInstalacion;
	/// <summary>
	/// Holds the last downloaded map. The coroutine destroys it before replacing it so old map
	/// textures do not pile up.
	/// </summary>
	private Texture2D ImagenMapa;//Texture2D que tendra la imagen del mapa descargado
	public Color ColorPendiente;
	public Color ColorAgendado;
	public Color ColorRetrasado;
	public Color ColorEnCurso;
	public Color ColorTerminado;
	public Color colorReagendado;
	public Text Titulo;
	public Text TextoFechaAgenda;
	public Text NombreContactoInstalador;
	public Text LabelDireccion;
	public Image BarraSuperior;
	/// <summary>
	/// Set true by RecibirNotificacion and false whenever a list is populated. LlenarCampos uses it
	/// to strip list screens 9, 10 and 11 from the back stack when the detail screen is opened from
	/// a notification.
	/// </summary>
	private bool abiertoDesdeNotificacion;

	[Header("Variables de cancelacion")]
	public ConsultasAPI ConsultaCancelarInstalacion;
	public InputField CampoComentarios;

	[Header("variables para reagendar")]
	public ConsultasAPI ConsultaReagendar;
	/// <summary>
	/// Source of the date for a reschedule; ScrollHora and ScrollMin supply the hour and minute
	/// texts.
	/// </summary>
	public Calendario CalendarioReagendador;
	public ScrollController ScrollHora;
	public ScrollController ScrollMin;

	[Header("variables para eliminar")]
	public ConsultasAPI consultaEliminar;

	[Header("Botones de pantalla General")]
	public LayoutElement BotonCancelar;
	public LayoutElement BotonReagendar;
	public LayoutElement BotonFotos;
	public LayoutElement BotonEliminar;
	public LayoutElement BotonCambiarFecha;
	/// <summary>
	/// Loading overlay on the map. LlenarCampos shows it and the map coroutine hides it only after
	/// a successful download.
	/// </summary>
	public GameObject ObjetoCargandoImagen;
	public Text labelCargandoImagen;

	[Header("Variables de descarga Fotos")]
	public ConsultasAPI ConsultaDescargaFoto;
	public ConsultasAPI consultaDescargaFotoIndividual;
	public ConsultasAPI ConsultaAutorizarFoto;
	public Text textoDescargaStatusImagen;
	public RawImage ImagenPreviewDescargadas;
	/// <summary>
	/// Thumbnail slots for before, during and after photos. A slot whose texture equals
	/// TexturaDefault counts as empty, both for filling and for enabling navigation.
	/// </summary>
	public RawImage[] DescargadasAntes;
	public RawImage[] DescargadasDurante;
	public RawImage[] DescargadasDespues;
	public Button BotonAvanzarFotoDescargada;
	public Button BotonAtrasFotoDescargada;
	private Texture2D TexturaPivote;
	/// <summary>
	/// Index into InstalacionSeleccionada.EVIDENCIA of the photo being downloaded; DescargarFotos
	/// and FotoDescargada advance it.
	/// </summary>
	private int DescargaActual;
	public Texture2D TexturaDefault;
	/// <summary>
	/// Which group the preview is browsing: 0 before, 1 during, 2 after. Set by the
	/// VerFotoDescargada methods and read by MostrarOtraFotoDescargada.
	/// </summary>
	public int IndiceTipoFotosCapturando;
	private int IndiceFoto;// Se ocupara para saber que foto se esta visualizando
	public Button BotonAvanzarFoto;
	public Button BotonAtrasFoto;
	public List<Texture2D> ListaFotosPendientes;
	/// <summary>
	/// Approve-or-reject decision that ActualizarStatusFotos applies to every pending photo in a
	/// batch.
	/// </summary>
	private bool PermitirFotos;
	/// <summary>
	/// Time of the last list refresh; Update compares it with Time.time to poll every 5 seconds.
	/// </summary>
	private float tiempoActualizacion;
	public GameObject[] objetosFotosDespues; //objeto para mostrar las fotos despues de la instalacion


	public RawImage imagenFotosIndividual;
	/// <summary>
	/// Cursor over EVIDENCIA for batch authorization. AutorizarFoto sets it to the array length so
	/// a later ActualizarStatusFotos call returns without sending anything.
	/// </summary>
	private int IndiceFotosPermitidas;
	/// <summary>
	/// IMAGEN_ID of the photo on screen for single review; AutorizarFoto matches against it.
	/// </summary>
	private string idFotoIndividual;
	/// <summary>
	/// Evidence array of the installation whose "PA" photos are being reviewed, set where a pending
	/// photo is found.
	/// </summary>
	public ArregloEvidencias[] arregloPivote;
	public Text textoProgresoFotoIndividual;
	private int progresoDescargaFotoIndividual;
	/// <summary>
	/// While true, Update keeps the single-photo download percentage visible and updated.
	/// </summary>
	private bool descargandoFoto;


	/// <summary>
	/// Textures allocated once in Start (MaximoFotos each) and reused. FotoDescargada treats any
	/// texture narrower than 10 pixels as free, and ComenzarDescargarFotos reloads each with a
	/// 1-byte buffer to return it to that state.
	/// </summary>
	public Texture2D[] arregloFotosAntes;
	public Texture2D[] arregloFotosDurante;
	public Texture2D[] arregloFotosDespues;

	[Header("variables para notificaciones")]
	public ConsultasAPI consultaUnaInstalacion;
	/// <summary>
	/// Installation id that ResultadoConsultaUnaInstalacion searches for in the single-installation
	/// result.
	/// </summary>
	public int id_InstalacionNotificacion;

	[Header("variables para calificaciones")]
	public ConsultasAPI consultaCalificacion;
	public ToggleGroup toggleCalificacion;
	public InputField inputComentariosCalificacion;

	[Header("variables para cambiar nombre")]
	public ConsultasAPI consultaCambioNombre;

	/// <summary>
	/// Loading indicators per slot. ComenzarDescargarFotos shows one for each approved photo of
	/// that moment, and FotoDescargada hides each as its photo lands.
	/// </summary>
	public Image[] imagenesCargandoAntes;
	public Image[] imagenesCargandoDurante;
	public Image[] imagenesCargandoDespues;



	/// <summary>
	/// Must run before any handler: it finds the singletons, sends the first installation query and
	/// allocates the reusable photo textures.
	/// </summary>
	void Start()
	{
		_view = FindObjectOfType<View>();
		_viewManager = FindObjectOfType<ViewsManager>();
		_scriptRegistro = FindObjectOfType<ScriptRegistro>();
		_notificador = FindObjectOfType<Notificador>();

		if(ConsultaCadaInstalacion != null)
		{
			//Llenar el header con el valor en el diccionario
			ConsultaCadaInstalacion.ReemplazarCabecera("pContacto_id",_scriptRegistro.Id_User.ToString());
			ConsultaCadaInstalacion.ConsultaConHeaders();
		}
		// A 1x1 placeholder so the first successful map download has something to destroy.
		ImagenMapa = new Texture2D(1,1);
		ListaFotosPendientes = new List<Texture2D>();
		tiempoActualizacion = Time.time;
		descargandoFoto = false;
		progresoDescargaFotoIndividual = 0;
		arregloFotosAntes = new Texture2D[ScriptFotosNativo.MaximoFotos];
		arregloFotosDurante = new Texture2D[ScriptFotosNativo.MaximoFotos];
		arregloFotosDespues = new Texture2D[ScriptFotosNativo.MaximoFotos];
		// Every slot starts as a 1x1 texture, which the width < 10 check in FotoDescargada treats
		// as free.
		for (int i = 0; i < ScriptFotosNativo.MaximoFotos; i++) {
			arregloFotosAntes [i] = new Texture2D (1,1);
			arregloFotosDurante [i] = new Texture2D (1, 1);
			arregloFotosDespues [i] = new Texture2D (1, 1);
		}
	}

	void Update()
	{
		//si el tiempo en pantalla de instalaciones actual menos el ultimo 
		//es mayor a 5 segundos se volvera a actualizar la lista de instalaciones
		if(Time.time - tiempoActualizacion > 5 && _view.activeView == 0 && System.IO.File.Exists(Application.persistentDataPath + "/usr.json"))
		{
			// The timestamp is reset before sending, so at most one request goes out per 5-second
			// interval.
			tiempoActualizacion = Time.time;
			ConsultaCadaInstalacion.ConsultaConHeaders();	
		}
		if(descargandoFoto)
		{
			textoProgresoFotoIndividual.gameObject.SetActive(true);
			if (consultaDescargaFotoIndividual.wwwImagen.downloadProgress * 100 > consultaDescargaFotoIndividual.wwwImagen.downloadProgress)
			{
				// downloadProgress runs from 0 to 1; for 0.437 the int cast truncates 43.7 to 43
				// and the label shows "43%".
				progresoDescargaFotoIndividual = (int)(consultaDescargaFotoIndividual.wwwImagen.downloadProgress*100);
				textoProgresoFotoIndividual.text = progresoDescargaFotoIndividual + "%";
			}
		}
	}
	/// <summary>
	/// Clears and hides all three badges, the same state LlenarInstalaciones leaves when every
	/// count is zero.
	/// </summary>
	public void LimpiarNotificacionesInstalaciones()
	{
		TextoInstalacionesSolicitadas.text = string.Empty;
		TextoInstalacionesSolicitadas.transform.parent.gameObject.SetActive(false);
		TextoInstalacionesCurso.text = string.Empty;
		TextoInstalacionesCurso.transform.parent.gameObject.SetActive(false);
		TextoInstalacionesTerminadas.text = string.Empty;
		TextoInstalacionesTerminadas.transform.parent.gameObject.SetActive(false);
	}
	/// <summary>
	/// Handler for ConsultaCadaInstalacion: it refreshes the badges and the two alert icons, then
	/// may move navigation to the main menu or screen 0.
	/// </summary>
	public void LlenarInstalaciones() 
	{
		tiempoActualizacion = Time.time;//Modificar el tiempo en la pantalla actual
		ResultadoInstalaciones Resultados = new ResultadoInstalaciones();
		Resultados = JsonUtility.FromJson<ResultadoInstalaciones>(ConsultaCadaInstalacion.Resultado);
		//Separa elementos teniendo en cuenta que el 0 es pendiente, 1 es agendada, 2 es retrasada
		//3 es en curso, 4 cancelada, y 5 terminada
		int contPAR = 0;
		// The requested badge adds three groups; for example 2 pending, 1 scheduled and 0 delayed
		// shows "3".
		contPAR += Resultados.PENDIENTES.Length + Resultados.AGENDADAS.Length + Resultados.RETRASADAS.Length;
		if(contPAR == 0)
		{
			TextoInstalacionesSolicitadas.text = string.Empty;
			TextoInstalacionesSolicitadas.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			TextoInstalacionesSolicitadas.text = contPAR.ToString();
			TextoInstalacionesSolicitadas.transform.parent.gameObject.SetActive(true);
		}
		if(Resultados.CURSO.Length == 0)
		{
			TextoInstalacionesCurso.text = string.Empty;
			TextoInstalacionesCurso.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			TextoInstalacionesCurso.text = Resultados.CURSO.Length.ToString();
			TextoInstalacionesCurso.transform.parent.gameObject.SetActive(true);
		}
		// Cancelled and finished share one badge, so 1 cancelled and 4 finished shows "5".
		int contCT = Resultados.CANCELADAS.Length + Resultados.TERMINADAS.Length;
		if(contCT == 0)
		{
			TextoInstalacionesTerminadas.text = string.Empty;
			TextoInstalacionesTerminadas.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			TextoInstalacionesTerminadas.text = contCT.ToString();
			TextoInstalacionesTerminadas.transform.parent.gameObject.SetActive(true);
		}

		// The icon is hidden first and shown again only if some evidence is still "PA", so it
		// clears once every photo has been decided.
		imagenPendientes.gameObject.SetActive(false);
		for (int i = 0; i < Resultados.CURSO.Length; i++) {
			for (int j = 0; j < Resultados.CURSO [i].EVIDENCIA.Length; j++) {
				if (Resultados.CURSO [i].EVIDENCIA [j].STATUS.Equals ("PA")) {
					imagenPendientes.gameObject.SetActive (true);
					break;
				}
			}
		}

		// Same pattern for ratings: the icon stays on while any finished installation lacks
		// CALIFICACIONINS.
		calificacionesPendientes.gameObject.SetActive(false);
		for (int k = 0; k < Resultados.TERMINADAS.Length; k++) {
			if (string.IsNullOrEmpty (Resultados.TERMINADAS [k].CALIFICACIONINS)) {
				calificacionesPendientes.gameObject.SetActive(true);
				break;
			}
		}

		// With no installations at all, the app goes to view 2 without a transition.
		if(contPAR + Resultados.CURSO.Length + Resultados.CANCELADAS.Length + Resultados.TERMINADAS.Length == 0)
		{
			_view.goToIndexNoMov(2);//Este es el menu principal
		}
		// Each refresh that finds more than two screens on the back stack returns to screen 0 and
		// closes any open pop-up.
		if(_view.PantallasAtras.Count > 2)
		{
			_view.goBackTo(0);
			_viewManager.hidePopUp();
		}
	}
	/// <summary>
	/// Rebuilds the requested list (pending, scheduled, delayed) from the given query's result,
	/// then shows screen 9, or pop-up 6 when the three groups are empty.
	/// </summary>
	public void PoblarListaSolicitadas(ConsultasAPI ConsultaInstalacionesPEAGRE)
	{
		//fijar la variable en falso
		abiertoDesdeNotificacion = false;
		//Limpiar la lista de hijos de la View si ya se tenia una instancia
		LayoutElement[] ListaInstancias = PadreInstalacionesSolicitadas.GetComponentsInChildren<LayoutElement>();
		//Destruir todos los objetos que estaban
		for (int i = 0; i < ListaInstancias.Length; i++) {
			if (ListaInstancias [i].tag.Equals("Instancias")) {
				Destroy (ListaInstancias [i].gameObject);
			}
		}
		//Llenar la lista con los diferentes objetos encontrados en el Array
		ResultadoInstalaciones Resultados = new ResultadoInstalaciones();
		Resultados = JsonUtility.FromJson<ResultadoInstalaciones>(ConsultaInstalacionesPEAGRE.Resultado);

		for(int i = 0; i < Resultados.PENDIENTES.Length; i++)
		{
			//Llenar la informacion necesaria en la lista
			GameObject nuevoElemento = Instantiate(PrefabPendientes,PadreInstalacionesSolicitadas,false) as GameObject;
			nuevoElemento.transform.SetSiblingIndex(LabelsInstalacionesSolicitadas[0].transform.GetSiblingIndex() + 1);
			string textoLimitado = Resultados.PENDIENTES[i].DESCRIPCION;
			// Pending titles are cut at 22 characters; a 25-character description becomes its
			// first 22 characters plus "...".
			if (textoLimitado.Length > 22) {
				textoLimitado = textoLimitado.Substring (0, 22) + "...";
			}
			nuevoElemento.GetComponentInChildren<Text>().text = textoLimitado;
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion = Resultados.PENDIENTES[i];
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion.TipoInstalacion = 0;
		}
		for(int i = 0; i < Resultados.AGENDADAS.Length; i++)
		{
			// A scheduled entry with a reschedule date and REAGENDO "CTE" goes under header 3 as
			// type 6 with a 30-character limit. Every other scheduled entry is type 1 and shows
			// the reschedule date if present, otherwise the scheduled date.
			if (!string.IsNullOrEmpty (Resultados.AGENDADAS [i].FECHAREAGENDA) && Resultados.AGENDADAS [i].REAGENDO.Equals ("CTE")) {
				//Llenar la informacion necesaria en la lista
				GameObject nuevoElemento = Instantiate (prefabReagendadas, PadreInstalacionesSolicitadas, false) as GameObject;
				nuevoElemento.transform.SetSiblingIndex (LabelsInstalacionesSolicitadas [3].transform.GetSiblingIndex () + 1);
				string textoLimitado = Resultados.AGENDADAS [i].DESCRIPCION;
				if (textoLimitado.Length > 30) {
					textoLimitado = textoLimitado.Substring (0, 30) + "...";
				}
				nuevoElemento.GetComponentInChildren<Text> ().text = textoLimitado;
				nuevoElemento.GetComponent<InstanciasInstalaciones> ().arregloInstalacion = Resultados.AGENDADAS [i];
				nuevoElemento.GetComponent<InstanciasInstalaciones> ().arregloInstalacion.TipoInstalacion = 6;
			} else {
				//Llenar la informacion necesaria en la lista
				GameObject nuevoElemento = Instantiate (PrefabAgendada, PadreInstalacionesSolicitadas, false) as GameObject;
				nuevoElemento.transform.SetSiblingIndex (LabelsInstalacionesSolicitadas [1].transform.GetSiblingIndex () + 1);
				string textoLimitado = Resultados.AGENDADAS [i].DESCRIPCION + " - " + ((string.IsNullOrEmpty (Resultados.AGENDADAS [i].FECHAREAGENDA)) ? Resultados.AGENDADAS [i].FECHAAGENDADA : Resultados.AGENDADAS [i].FECHAREAGENDA);
				nuevoElemento.GetComponentInChildren<Text> ().text = textoLimitado;
				nuevoElemento.GetComponent<InstanciasInstalaciones> ().arregloInstalacion = Resultados.AGENDADAS [i];
				nuevoElemento.GetComponent<InstanciasInstalaciones> ().arregloInstalacion.TipoInstalacion = 1;
			}
		}
		for(int i = 0; i < Resultados.RETRASADAS.Length; i++)
		{
			//Llenar la informacion necesaria en la lista
			GameObject nuevoElemento = Instantiate(PrefabRetrasada,PadreInstalacionesSolicitadas,false) as GameObject;
			nuevoElemento.transform.SetSiblingIndex(LabelsInstalacionesSolicitadas[2].transform.GetSiblingIndex() + 1);
			// Delayed rows show the date with '/' turned into '-', followed by the description and
			// the original date, so the date appears twice without truncation.
			string textoLimitado = Resultados.RETRASADAS[i].DESCRIPCION + " - " + Resultados.RETRASADAS[i].FECHAAGENDADA;
			nuevoElemento.GetComponentInChildren<Text>().text = Resultados.RETRASADAS[i].FECHAAGENDADA.Replace("/","-") + " " + textoLimitado;
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion = Resultados.RETRASADAS[i];
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion.TipoInstalacion = 2;
		}

		if (Resultados.PENDIENTES.Length + Resultados.AGENDADAS.Length + Resultados.RETRASADAS.Length == 0)
		{
			_viewManager.showPopUp(6); //Mensaje de pocos elementos
		}
		else
		{
			_view.goToIndexNoMov(9);
		}
	}
	/// <summary>
	/// Rebuilds the in-progress list and opens screen 11, or pop-up 6 when it is empty.
	/// </summary>
	public void PoblarListaEnCurso(ConsultasAPI ConsultaInstalacionesCU)
	{
		//fijar la variable en falso
		abiertoDesdeNotificacion = false;
		//Limpiar la lista de hijos de la View si ya se tenia una instancia
		LayoutElement[] ListaInstancias = PadreInstalacionesEnCurso.GetComponentsInChildren<LayoutElement>();
		//Destruir todos los objetos que estaban
		for (int i = 0; i < ListaInstancias.Length; i++) {
			if (ListaInstancias [i].tag.Equals("Instancias")) {
				Destroy (ListaInstancias [i].gameObject);
			}
		}
		//Llenar la lista con los diferentes objetos encontrados en el Array
		ResultadoInstalaciones Resultados = new ResultadoInstalaciones();
		Resultados = JsonUtility.FromJson<ResultadoInstalaciones>(ConsultaInstalacionesCU.Resultado);

		for(int i = 0; i < Resultados.CURSO.Length; i++)
		{
			//Llenar la informacion necesaria en la lista
			GameObject nuevoElemento = Instantiate(PrefabEnCurso,PadreInstalacionesEnCurso,false) as GameObject;
			// Reads INSTALADOR[0], so each in-progress entry needs at least one installer. The
			// combined text is cut at 30 characters.
			string texto = Resultados.CURSO[i].DESCRIPCION + " - " + Resultados.CURSO[i].INSTALADOR[0].NOMBRE;
			if (texto.Length > 30) {
				texto = texto.Substring (0, 30) + "...";
			}
			nuevoElemento.GetComponentInChildren<Text>().text = texto;
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion = Resultados.CURSO[i];
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion.TipoInstalacion = 3;//{0: pendiente, 1: agendada, 2: retardados, 3: En curso: 4: cancelada: 5: Terminada}

			// The second Image found in the row (index 1) is used as the pending-photo icon, so
			// the prefab's image order matters.
			GameObject iconoPendiente = nuevoElemento.GetComponentsInChildren<Image> () [1].gameObject;
			iconoPendiente.SetActive (false);
			for (int j = 0; j < Resultados.CURSO [i].EVIDENCIA.Length; j++) {
				if (Resultados.CURSO [i].EVIDENCIA [j].STATUS.Equals ("PA")) {
					iconoPendiente.SetActive (true);
					break;
				}
			}
		}
		if(Resultados.CURSO.Length == 0)
		{
			_viewManager.showPopUp(6); //Mensaje de pocos elementos
		}
		else
		{
			//Si todo esta bien nos mandamos a la pantalla de resultados
			_view.goToIndexNoMov(11);
		}
	}
	/// <summary>
	/// Rebuilds the cancelled and finished list and opens screen 10, or pop-up 6 when both groups
	/// are empty.
	/// </summary>
	public void PoblarListaTerminadas(ConsultasAPI ConsultaInstalacionesTECA)
	{
		//fijar la variable en falso
		abiertoDesdeNotificacion = false;
		//Limpiar la lista de hijos de la View si ya se tenia una instancia
		LayoutElement[] ListaInstancias = PadreInstalacionesTerminadas.GetComponentsInChildren<LayoutElement>();
		//Destruir todos los objetos que estaban
		for (int i = 0; i < ListaInstancias.Length; i++) 
		{
			if (ListaInstancias [i].tag.Equals("Instancias"))
			{
				Destroy (ListaInstancias [i].gameObject);
			}
		}
		//Llenar la lista con los diferentes objetos encontrados en el Array
		ResultadoInstalaciones Resultados = new ResultadoInstalaciones();
		Resultados = JsonUtility.FromJson<ResultadoInstalaciones>(ConsultaInstalacionesTECA.Resultado);
		//Pasadas

		for(int i = 0; i < Resultados.CANCELADAS.Length; i++)
		{
			//Llenar la informacion necesaria en la lista
			GameObject nuevoElemento = Instantiate(PrefabCancelada,PadreInstalacionesTerminadas,false) as GameObject;
			nuevoElemento.transform.SetSiblingIndex(LabelsInstalacionesTerminadas[0].transform.GetSiblingIndex() + 1);
			// Cancelled rows show only the installer's name, cut at 22 characters.
			string textoLimitado = Resultados.CANCELADAS[i].INSTALADOR[0].NOMBRE;
			if (textoLimitado.Length > 22) {
				textoLimitado = textoLimitado.Substring (0, 22) + "...";
			}
			nuevoElemento.GetComponentInChildren<Text>().text = textoLimitado;
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion = Resultados.CANCELADAS[i];
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion.TipoInstalacion = 4;
		}
		for(int i = 0; i < Resultados.TERMINADAS.Length; i++)
		{
			//Llenar la informacion necesaria en la lista
			GameObject nuevoElemento = Instantiate(PrefabTerminada,PadreInstalacionesTerminadas,false) as GameObject;
			nuevoElemento.transform.SetSiblingIndex(LabelsInstalacionesTerminadas[1].transform.GetSiblingIndex() + 1);
			// Finished rows use a 12-character name limit because the dashed date is placed before
			// it.
			string textoLimitado = Resultados.TERMINADAS[i].INSTALADOR[0].NOMBRE;
			if (textoLimitado.Length > 12) {
				textoLimitado = textoLimitado.Substring (0, 12) + "...";
			}
			nuevoElemento.GetComponentInChildren<Text>().text = Resultados.TERMINADAS[i].FECHAAGENDADA.Replace("/","-") + " " + textoLimitado;
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion = Resultados.TERMINADAS[i];
			nuevoElemento.GetComponent<InstanciasInstalaciones>().arregloInstalacion.TipoInstalacion = 5;

			// As in the in-progress list, Image index 1 is the icon; here it marks a missing
			// rating.
			GameObject iconoPendiente = nuevoElemento.GetComponentsInChildren<Image> () [1].gameObject;
			iconoPendiente.SetActive (false);
			if (string.IsNullOrEmpty (Resultados.TERMINADAS [i].CALIFICACIONINS)) {
				iconoPendiente.SetActive (true);
			}
		}
		if(Resultados.CANCELADAS.Length + Resultados.TERMINADAS.Length == 0)
		{
			_viewManager.showPopUp(6); //Mensaje de pocos elementos
		}
		else
		{
			//Si todo esta bien nos mandamos a la pantalla de resultados
			_view.goToIndexNoMov(10);
		}
	}
	/// <summary>
	/// Main entry to detail screen 12. It stores the selection, starts the map download, sets
	/// colours, date and buttons by TipoInstalacion, rebuilds the product rows and fixes the back
	/// stack.
	/// </summary>
	public void LlenarCampos(ArregloInstalaciones InstalacionObjetivo)
	{
		ObjetoCargandoImagen.SetActive (true);

		InstalacionSeleccionada = InstalacionObjetivo;
		// COORDENADAS needs at least one comma; without one, coordenadas[1] throws
		// IndexOutOfRangeException.
		string[] coordenadas = InstalacionSeleccionada.COORDENADAS.Split(',');
		LongitudInstalacion = coordenadas[0];
		LatitudInstalacion = coordenadas[1];
		// Stops any map retry chain for a previous installation before starting a new one with the
		// counter back at 0.
		StopAllCoroutines ();
		intentosDescargaMapa = 0;
		labelCargandoImagen.text = "Cargando imágen...";
		StartCoroutine("RutinaDescargaMapaGoogle");


		// Button matrix: cancel for types 0, 1, 2, 3 and 6; reschedule for 1 and 2; photos for 3
		// and 5; delete for 4 and 5. Every listed case hides BotonCambiarFecha.
		switch(InstalacionObjetivo.TipoInstalacion)
		{
		case 0: //Pendiente
			Titulo.text = InstalacionObjetivo.DESCRIPCION;
			Titulo.color = ColorPendiente;
			TextoFechaAgenda.text =string.Empty;
			TextoFechaAgenda.gameObject.SetActive(false);
			BarraSuperior.color = ColorPendiente;

			NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionObjetivo.DIRECCION;
			// The interior number is appended on a new line unless NUMINT equals "XXXXX".
			if (!InstalacionSeleccionada.NUMINT.Equals ("XXXXX")) {
				LabelDireccion.text = LabelDireccion.text + "\n Número interior: " + InstalacionSeleccionada.NUMINT;
			}

			BotonCancelar.gameObject.SetActive(true);
			BotonReagendar.gameObject.SetActive(false);
			BotonFotos.gameObject.SetActive(false);
			BotonEliminar.gameObject.SetActive(false);
			BotonCambiarFecha.gameObject.SetActive(false);
			break;
		case 1: //Agendada
			Titulo.text = InstalacionObjetivo.DESCRIPCION;
			Titulo.color = ColorAgendado;
			// A reschedule date, when present, replaces the original scheduled date in the header.
			TextoFechaAgenda.text =string.IsNullOrEmpty(InstalacionObjetivo.FECHAREAGENDA) ? InstalacionObjetivo.FECHAAGENDADA : InstalacionObjetivo.FECHAREAGENDA;
			TextoFechaAgenda.gameObject.SetActive(true);
			BarraSuperior.color = ColorAgendado;

			NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionObjetivo.DIRECCION;
			if (!InstalacionSeleccionada.NUMINT.Equals ("XXXXX")) {
				LabelDireccion.text = LabelDireccion.text + "\n Número interior: " + InstalacionSeleccionada.NUMINT;
			}

			BotonCancelar.gameObject.SetActive(true);
			BotonReagendar.gameObject.SetActive(true);
			BotonFotos.gameObject.SetActive(false);
			BotonEliminar.gameObject.SetActive(false);
			BotonCambiarFecha.gameObject.SetActive(false);
			break;
		case 2: //Retasada
			Titulo.text = InstalacionObjetivo.DESCRIPCION;
			Titulo.color = ColorRetrasado;
			TextoFechaAgenda.text =InstalacionObjetivo.FECHAAGENDADA;
			TextoFechaAgenda.gameObject.SetActive(true);
			BarraSuperior.color = ColorRetrasado;

			NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionObjetivo.DIRECCION;
			if (!InstalacionSeleccionada.NUMINT.Equals ("XXXXX")) {
				LabelDireccion.text = LabelDireccion.text + "\n Número interior: " + InstalacionSeleccionada.NUMINT;
			}
			
			BotonCancelar.gameObject.SetActive(true);
			BotonReagendar.gameObject.SetActive(true);
			BotonFotos.gameObject.SetActive(false);
			BotonEliminar.gameObject.SetActive(false);
			BotonCambiarFecha.gameObject.SetActive(false);
			break;
		case 3: //En curso
			Titulo.text = InstalacionObjetivo.DESCRIPCION;
			Titulo.color = ColorEnCurso;
			TextoFechaAgenda.text =InstalacionObjetivo.FECHAAGENDADA;
			TextoFechaAgenda.gameObject.SetActive(true);
			BarraSuperior.color = ColorEnCurso;

			NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionObjetivo.DIRECCION;
			if (!InstalacionSeleccionada.NUMINT.Equals ("XXXXX")) {
				LabelDireccion.text = LabelDireccion.text + "\n Número interior: " + InstalacionSeleccionada.NUMINT;
			}
			
			BotonCancelar.gameObject.SetActive(true);
			BotonReagendar.gameObject.SetActive(false);
			BotonFotos.gameObject.SetActive(true);
			BotonEliminar.gameObject.SetActive(false);
			BotonCambiarFecha.gameObject.SetActive(false);
			// An in-progress installation with any "PA" photo opens review pop-up 18 and records
			// its evidence in arregloPivote for MostrarFotosParaAutorizar.
			for(int i = 0; i < InstalacionObjetivo.EVIDENCIA.Length; i++)
			{
				if (InstalacionObjetivo.EVIDENCIA [i].STATUS.Equals ("PA")) {
					_viewManager.showPopUp (18);
					arregloPivote = InstalacionObjetivo.EVIDENCIA;
					break;
				}
			}
			break;
		case 4: //Cancelada
			Titulo.text = InstalacionObjetivo.DESCRIPCION;
			// Cancelled installations reuse the delayed colour and keep the date text but hide it.
			Titulo.color = ColorRetrasado;
			TextoFechaAgenda.text =InstalacionObjetivo.FECHAAGENDADA;
			TextoFechaAgenda.gameObject.SetActive(false);
			BarraSuperior.color = ColorRetrasado;

			NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionObjetivo.DIRECCION;
			if (!InstalacionSeleccionada.NUMINT.Equals ("XXXXX")) {
				LabelDireccion.text = LabelDireccion.text + "\n Número interior: " + InstalacionSeleccionada.NUMINT;
			}
			
			BotonCancelar.gameObject.SetActive(false);
			BotonReagendar.gameObject.SetActive(false);
			BotonFotos.gameObject.SetActive(false);
			BotonEliminar.gameObject.SetActive(true);
			BotonCambiarFecha.gameObject.SetActive(false);
			break;
		case 5: //Terminada
			Titulo.text = InstalacionObjetivo.DESCRIPCION;
			Titulo.color = ColorTerminado;
			TextoFechaAgenda.text =InstalacionObjetivo.FECHAAGENDADA;
			TextoFechaAgenda.gameObject.SetActive(true);
			BarraSuperior.color = ColorTerminado;

			NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionObjetivo.DIRECCION;
			if (!InstalacionSeleccionada.NUMINT.Equals ("XXXXX")) {
				LabelDireccion.text = LabelDireccion.text + "\n Número interior: " + InstalacionSeleccionada.NUMINT;
			}
			
			BotonCancelar.gameObject.SetActive(false);
			BotonReagendar.gameObject.SetActive(false);
			BotonFotos.gameObject.SetActive(true);
			BotonEliminar.gameObject.SetActive(true);
			BotonCambiarFecha.gameObject.SetActive(false);
			// A finished installation without a rating clears the comment field and toggles, then
			// asks for a rating with pop-up 31.
			if (string.IsNullOrEmpty (InstalacionSeleccionada.CALIFICACIONINS)) {
				inputComentariosCalificacion.text = string.Empty;
				toggleCalificacion.SetAllTogglesOff ();
				_viewManager.showPopUp (31);
			}
			break;
		case 6://reagendadas
			Titulo.text = InstalacionObjetivo.DESCRIPCION;
			Titulo.color = colorReagendado;
			TextoFechaAgenda.text =InstalacionObjetivo.FECHAREAGENDA;
			TextoFechaAgenda.gameObject.SetActive(true);
			BarraSuperior.color = colorReagendado;

			NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionObjetivo.DIRECCION;
			if (!InstalacionSeleccionada.NUMINT.Equals ("XXXXX")) {
				LabelDireccion.text = LabelDireccion.text + "\n Número interior: " + InstalacionSeleccionada.NUMINT;
			}

			BotonCancelar.gameObject.SetActive(true);
			BotonReagendar.gameObject.SetActive(false);
			BotonFotos.gameObject.SetActive(false);
			BotonEliminar.gameObject.SetActive(false);
			BotonCambiarFecha.gameObject.SetActive(false);
			break;
		default:
			break;
		}
		//Comenzar a llenar la lista de productos y acomodar las cosas
		PadreProductos.GetComponent<LayoutElement>().minHeight = 75 * InstalacionObjetivo.PRODUCTOS.Length;
		// Every Text under PadreProductos' parent is destroyed, inactive ones included, which
		// removes the previous product and document rows. That parent must therefore hold no other
		// Text that should stay.
		Text[] instanciasTexto = PadreProductos.transform.parent.GetComponentsInChildren<Text>(true);
		for (int i = 0; i < instanciasTexto.Length; i++)
		{
			Destroy(instanciasTexto[i].gameObject);
		}
		//Ahora sí agregar la informacion a las instancias
		for (int i = 0; i < InstalacionObjetivo.PRODUCTOS.Length; i++)
		{
			GameObject nuevoElemento = Instantiate(PrefabProducto,PadreProductos.GetComponentInChildren<VerticalLayoutGroup>(true).transform,false) as GameObject;
			// A product row shows ARTNUM_NOMBRE, or TIPO_NOMBRE when that is empty.
			nuevoElemento.GetComponent<Text>().text = string.IsNullOrEmpty(InstalacionObjetivo.PRODUCTOS[i].ARTNUM_NOMBRE) ? InstalacionObjetivo.PRODUCTOS[i].TIPO_NOMBRE : InstalacionObjetivo.PRODUCTOS[i].ARTNUM_NOMBRE;

			if(!string.IsNullOrEmpty(InstalacionObjetivo.PRODUCTOS[i].DOCUMENTO))
			{
				GameObject nuevoDocumento = Instantiate(PrefabDocumento,PadreProductos.transform.parent,false) as GameObject;

				// The new document row is the last child, so this moves it one place up. With
				// children [A, B, C] and new D, the order becomes [A, B, D, C], keeping the last
				// original child at the bottom.
				nuevoDocumento.transform.SetSiblingIndex(PadreProductos.transform.parent.GetChild(PadreProductos.transform.parent.childCount - 1).GetSiblingIndex() - 1);
				nuevoDocumento.GetComponent<Text>().text = InstalacionObjetivo.PRODUCTOS[i].DOCUMENTO;
			}
		}

		//Tama;o de los productos
		PadreProductos.preferredHeight = 60 * InstalacionObjetivo.PRODUCTOS.Length;
		// A vertical normalized position of 1 scrolls the detail screen back to the top.
		_view.childrenViews [12].GetComponentInChildren<ScrollRect> ().verticalNormalizedPosition = 1f;
		// When not already on screen 12, it navigates there and strips screens 9 to 11 only if
		// opened from a notification. When already on 12, those screens are always removed from
		// the back stack.
		if (_view.activeView != 12) {
			_view.goToIndex2Screens (12);
			if (abiertoDesdeNotificacion) {
				if (_view.PantallasAtras.Contains(9))
				{
					_view.PantallasAtras.Remove(9);
				}
				if (_view.PantallasAtras.Contains(10))
				{
					_view.PantallasAtras.Remove(10);
				}
				if (_view.PantallasAtras.Contains(11))
				{
					_view.PantallasAtras.Remove(11);
				}
			}
		} else {
			if (_view.PantallasAtras.Contains (9)) {
				_view.PantallasAtras.Remove (9);
			}
			if (_view.PantallasAtras.Contains (10)) {
				_view.PantallasAtras.Remove (10);
			}
			if (_view.PantallasAtras.Contains (11)) {
				_view.PantallasAtras.Remove (11);
			}
		}

		_view.BotonAtras.gameObject.SetActive(true);
	}

	/// <summary>
	/// Refresh overload for the current InstalacionSeleccionada. It restarts the map and rebuilds
	/// the products, but only types 1 and 2 update the header and buttons; for any other type they
	/// keep what they last showed.
	/// </summary>
	public void LlenarCampos()
	{
		string[] coordenadas = InstalacionSeleccionada.COORDENADAS.Split(',');
		LongitudInstalacion = coordenadas[0];
		LatitudInstalacion = coordenadas[1];
		StopAllCoroutines ();
		intentosDescargaMapa = 0;
		labelCargandoImagen.text = "Cargando imágen...";
		StartCoroutine("RutinaDescargaMapaGoogle");

		switch(InstalacionSeleccionada.TipoInstalacion)
		{
			
		case 1: //Agendada
			Titulo.text = InstalacionSeleccionada.DESCRIPCION;
			Titulo.color = ColorAgendado;
			TextoFechaAgenda.text =string.IsNullOrEmpty(InstalacionSeleccionada.FECHAREAGENDA) ? InstalacionSeleccionada.FECHAAGENDADA : InstalacionSeleccionada.FECHAREAGENDA;
			BarraSuperior.color = ColorAgendado;

			NombreContactoInstalador.text = InstalacionSeleccionada.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
			
			BotonCancelar.gameObject.SetActive(true);
			BotonReagendar.gameObject.SetActive(true);
			BotonFotos.gameObject.SetActive(false);
			BotonEliminar.gameObject.SetActive(false);
			BotonCambiarFecha.gameObject.SetActive(false);
			break;
		case 2: //Retasada
			Titulo.text = InstalacionSeleccionada.DESCRIPCION;
			Titulo.color = ColorRetrasado;
			TextoFechaAgenda.text =InstalacionSeleccionada.FECHAAGENDADA;
			BarraSuperior.color = ColorRetrasado;

			NombreContactoInstalador.text = InstalacionSeleccionada.INSTALADOR[0].NOMBRE;
			LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
			
			BotonCancelar.gameObject.SetActive(true);
			BotonReagendar.gameObject.SetActive(true);
			BotonFotos.gameObject.SetActive(false);
			BotonEliminar.gameObject.SetActive(false);
			BotonCambiarFecha.gameObject.SetActive(false);
			break;

		default:
			break;
		}
		Text[] instanciasTexto = PadreProductos.transform.parent.GetComponentsInChildren<Text>(true);
		for (int i = 0; i < instanciasTexto.Length; i++)
		{
			Destroy(instanciasTexto[i].gameObject);
		}
		//Ahora sí agregar la informacion a las instancias
		for (int i = 0; i < InstalacionSeleccionada.PRODUCTOS.Length; i++)
		{
			GameObject nuevoElemento = Instantiate(PrefabProducto,PadreProductos.GetComponentInChildren<VerticalLayoutGroup>(true).transform,false) as GameObject;
			nuevoElemento.GetComponent<Text>().text = string.IsNullOrEmpty(InstalacionSeleccionada.PRODUCTOS[i].ARTNUM_NOMBRE) ? InstalacionSeleccionada.PRODUCTOS[i].TIPO_NOMBRE : InstalacionSeleccionada.PRODUCTOS[i].ARTNUM_NOMBRE;
			if(!string.IsNullOrEmpty(InstalacionSeleccionada.PRODUCTOS[i].DOCUMENTO))
			{
				GameObject nuevoDocumento = Instantiate(PrefabDocumento,PadreProductos.transform.parent,false) as GameObject;

				nuevoDocumento.transform.SetSiblingIndex(PadreProductos.transform.parent.GetChild(PadreProductos.transform.parent.childCount - 1).GetSiblingIndex() - 1);
				nuevoDocumento.GetComponent<Text>().text = InstalacionSeleccionada.PRODUCTOS[i].DOCUMENTO;
			}
		}

		//Tamaño de los productos
		PadreProductos.preferredHeight = 60 * InstalacionSeleccionada.PRODUCTOS.Length;
		// Navigates only when screen 12 is not already active; the back stack is left unchanged
		// here.
		if (_view.activeView != 12) {
			_view.goToIndex2Screens (12);
		}
	}
	/// <summary>
	/// Sends the cancellation with the comment as its reason, then stages a "CA" notification and
	/// starts the installer device lookup. EnviarNotificacion completes the notification when that
	/// lookup returns.
	/// </summary>
	public void CancelarInstalacion()
	{
		//Pasar los datos entrantes desde el body y enviar consulta
		ConsultaCancelarInstalacion.ReemplazarCabecera("pMotivo",CampoComentarios.text);
		ConsultaCancelarInstalacion.ReemplazarCabecera("pInstalacion_id",InstalacionSeleccionada.INSTALACION_ID.ToString());
		ConsultaCancelarInstalacion.ConsultaHeadersPost();
		//Mandar notificacion al instalador informando cancelacion
		//Primero investigar el dispositivo del instalador
		MensajePendiente = _scriptRegistro.NombreCompletoCliente + " ha cancelado la instalación: " + InstalacionSeleccionada.DESCRIPCION;
		// For installation 57 this builds "id": "57", "tipo" : "CA", which EnviarNotificacion
		// passes on as extra data.
		datosAdicionalesPendientes = "\"id\": \"" + InstalacionSeleccionada.INSTALACION_ID.ToString() + "\", \"tipo\" : \"CA\" ";
		ConsultaIdInstalador.ReemplazarCabecera("pUsuClave",InstalacionSeleccionada.INSTALADOR[0].USUCLAVE);
		ConsultaIdInstalador.ConsultaConHeaders();
	}

	/// <summary>
	/// Sends the delete request for the selected installation and the current user; no local list
	/// is changed here.
	/// </summary>
	public void EliminarInstalacion()
	{
		//Enviar los datos al servidor
		consultaEliminar.ReemplazarCabecera ("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString ());
		consultaEliminar.ReemplazarCabecera ("pContacto_id", _scriptRegistro.Id_User.ToString ());
		consultaEliminar.ConsultaHeadersPost ();
	}

	public void AbrirUbicacion()
	{
		//Mostrar ubicacion de InstalacionSeleccionada.INSTALACION_ID
		//Abrir ubicacion con app de google maps con la longitud y la latitud de la posición de trabajo
		Application.OpenURL("https://www.google.com.mx/maps/?q=loc:"+ LongitudInstalacion + ","+ LatitudInstalacion);
	}
	public void MarcarInstalador()
	{
		// Spaces are removed, so a TELEFONO of " 12 34 56 " dials "123456". INSTALADOR[0] must
		// exist.
		Application.OpenURL("tel://" + InstalacionSeleccionada.INSTALADOR[0].TELEFONO.Trim().Replace(" ", string.Empty));
	}

	/// <summary>
	/// Sends the new date and time for the selected installation and stages an "AG" notification
	/// with the same date text for the installer.
	/// </summary>
	public void ReagendarInstalacion()
	{
		//Pasar los datos entrantes desde el body y enviar consulta
		string hora = ScrollHora.EsteScroll.content.GetChild (ScrollHora.IndiceHijoActivo + 1).GetComponent<Text> ().text + ":" + ScrollMin.EsteScroll.content.GetChild (ScrollMin.IndiceHijoActivo + 1).GetComponent<Text> ().text + ":00";
		// The date is formatted day-month-year with dashes and joined to the time by a space.
		ConsultaReagendar.ReemplazarCabecera("pFecha",CalendarioReagendador.FechaSeleccionada.ToString("dd-MM-yyyy") + " " + hora);
		ConsultaReagendar.ReemplazarCabecera("pInstalacion_id",InstalacionSeleccionada.INSTALACION_ID.ToString());
		ConsultaReagendar.ReemplazarCabecera("pContacto_id", _scriptRegistro.Id_User.ToString());
		ConsultaReagendar.ConsultaHeadersPost();
		MensajePendiente = _scriptRegistro.NombreCompletoCliente + " ha solicitado reagendar la instalación con fecha: " + CalendarioReagendador.FechaSeleccionada.ToString("dd-MM-yyyy") + " " + hora;
		datosAdicionalesPendientes = "\"id\": \"" + InstalacionSeleccionada.INSTALACION_ID.ToString() + "\", \"tipo\" : \"AG\" ";
		ConsultaIdInstalador.ReemplazarCabecera("pUsuClave",InstalacionSeleccionada.INSTALADOR[0].USUCLAVE);
	}

	/// <summary>
	/// Re-requests the selected installation through the single-installation query with an empty
	/// pStatus; ResultadoConsultaUnaInstalacion then matches it by id.
	/// </summary>
	public void ActualizarInstalacion()
	{
		consultaUnaInstalacion.ReemplazarCabecera ("pStatus", string.Empty);
		id_InstalacionNotificacion = InstalacionSeleccionada.INSTALACION_ID;
		consultaUnaInstalacion.ConsultaConHeaders ();
	}

	/// <summary>
	/// Only sets the contact id header on the given query; sending it is left to the caller.
	/// </summary>
	public void ConsultarCambiosEnFotosPendientes(ConsultasAPI consultaInstalacionFotos)
	{
		consultaInstalacionFotos.ReemplazarCabecera("pContacto_id",_scriptRegistro.Id_User.ToString());
	}

	/// <summary>
	/// Handler for an installation query run while viewing photos. It updates the selected
	/// installation's evidence and either reopens review of pending photos or shows screen 15 and
	/// starts downloading the approved ones.
	/// </summary>
	public void ConsultarFotosPendientes(ConsultasAPI consultaInstalacionFotos)
	{
		//1.-Obtener resultados
		ResultadoInstalaciones Resultados = new ResultadoInstalaciones ();
		Resultados = JsonUtility.FromJson<ResultadoInstalaciones> (consultaInstalacionFotos.Resultado);
		//2.-encontrar instalacion en proceso
		for (int i = 0; i < Resultados.CURSO.Length; i++) {
			// If the selected installation is no longer in CURSO, its previous EVIDENCIA is kept
			// unchanged.
			if (Resultados.CURSO [i].INSTALACION_ID.Equals (InstalacionSeleccionada.INSTALACION_ID)) {
				InstalacionSeleccionada.EVIDENCIA = Resultados.CURSO [i].EVIDENCIA;
				break;
			}
		}
		//3.-obtener imagenes de la instalacion en proceso
		for(int i = 0; i < InstalacionSeleccionada.EVIDENCIA.Length; i++)
		{
			// A single "PA" photo is enough to send the user to review pop-up 18 instead of the
			// gallery.
			if (InstalacionSeleccionada.EVIDENCIA [i].STATUS.Equals ("PA")) {
				_viewManager.showPopUp (18);
				arregloPivote = InstalacionSeleccionada.EVIDENCIA;
				return;
			}
		}
		// Screen 15 is removed from the back stack first so entering it again does not stack a
		// duplicate.
		if (_view.PantallasAtras.Contains (15)) {
			_view.RemoveScreen (15);
		}
		_view.goToIndexNoMov(15);
		ComenzarDescargarFotos ();
	}

	//Metodo que envia el request para descargar el mapa de google de una instalacion
	private IEnumerator RutinaDescargaMapaGoogle() 
	{
		//Creamos una solicitud para descargar el mapa estatico de la instalacion
		UnityWebRequest www = UnityWebRequest.GetTexture("https://maps.googleapis.com/maps/api/staticmap?center=" + LongitudInstalacion + "," + LatitudInstalacion + "&zoom=18&size=640x640" + "&markers=color:red|" + LongitudInstalacion + ","+ LatitudInstalacion);
		yield return www.Send();
		bool cargadoCorrectamente = false;
		// En caso de que una imagen se carge correctamente
		if(!www.isError)
		{
			//Oculta la pantalla de carga una vez que se descarga completamente la imagen
			ObjetoCargandoImagen.SetActive(false);
			// The old texture is destroyed before the new one is assigned to free it.
			Destroy(ImagenMapa);
			ImagenMapa = ((DownloadHandlerTexture)www.downloadHandler).texture;
			ImagenMapaInstalacion.texture = ImagenMapa;
			cargadoCorrectamente = true;
		}
		else 
		{
			Debug.Log(www.error);
		}
		Debug.Log(www.downloadHandler.text);
		// The request is disposed before any retry, so each attempt owns a fresh request.
		www.Dispose();
		//Por si nada funcionó se intenta otra vez
		if (!cargadoCorrectamente) {
			// The counter goes up after each failure and a retry starts while it is below 10. The
			// 10th failure brings it to 10 and shows the tap-to-open message instead.
			intentosDescargaMapa++;
			if (intentosDescargaMapa < 10) {
				StartCoroutine ("RutinaDescargaMapaGoogle");
			} else {
				labelCargandoImagen.text = "Hubo un error al cargar la imágen, presiona aquí para ver la ubicación";
			}
		}
	}

	//Funcion para llenar las imagenes con las que se tiene que tener cuidado
	public void MostrarFotosParaAutorizar()
	{
		descargandoFoto = true;
		textoProgresoFotoIndividual.gameObject.SetActive (true);
		textoProgresoFotoIndividual.text = "0%";
		progresoDescargaFotoIndividual = 0;
		imagenFotosIndividual.gameObject.SetActive (false);

		// AutorizarFoto sets each decided photo to "AU" or "NA" before calling back here, so each
		// call moves on to the next pending photo.
		for (int i = 0; i < arregloPivote.Length; i++) {
			if (arregloPivote [i].STATUS.Equals ("PA")) {
				consultaDescargaFotoIndividual.DireccionAPI = arregloPivote [i].IMAGEN;
				consultaDescargaFotoIndividual.ConsultaImagenHeadersPost ();
				Debug.Log ("El estatus de la foto es: " + arregloPivote [i].MOMENTO);
				if (arregloPivote [i].MOMENTO.Equals ("AN")) {
					textoDescargaStatusImagen.text = "Imágen enviada por el instalador \n Antes de la instalación";
				} else if (arregloPivote [i].MOMENTO.Equals ("DU")) {
					textoDescargaStatusImagen.text = "Imágen enviada por el instalador \n Durante la instalación";
				} else {
					textoDescargaStatusImagen.text = "Imágen enviada por el instalador \n Después de la instalación";
				}
				_view.ActivarPantallaBloqueo ("Cargando imagen...");
				idFotoIndividual = arregloPivote [i].IMAGEN_ID;
				return;
			}
		}
		_viewManager.hidePopUp ();
		descargandoFoto = false;
		textoProgresoFotoIndividual.gameObject.SetActive (false);
	}

	/// <summary>
	/// Handler for the single-photo download. A null result, or one narrower than 100 pixels, is
	/// ignored and the lock screen stays up.
	/// </summary>
	public void ActualizarFotoIndividual()
	{
		if (consultaDescargaFotoIndividual.texturaResultado == null) {
			Debug.Log ("Aqui fue nulo");
			return;
		}
		if (consultaDescargaFotoIndividual.texturaResultado.width < 100) {
			Debug.Log ("imagen muy pequenia " + consultaDescargaFotoIndividual.texturaResultado.width);
			return;
		}
		textoProgresoFotoIndividual.text = "0%";
		imagenFotosIndividual.gameObject.SetActive (true);
		imagenFotosIndividual.texture = consultaDescargaFotoIndividual.texturaResultado;
		// The aspect ratio is width over height, so a 1200x900 photo gives 1.333.
		imagenFotosIndividual.GetComponent<AspectRatioFitter> ().aspectRatio = (float)consultaDescargaFotoIndividual.texturaResultado.width / (float)consultaDescargaFotoIndividual.texturaResultado.height;
		_view.DesactivarPantallaBloqueo ();
	}

	//Funcion para actualizar la informacion de la foto con POST
	public void AutorizarFoto(bool autorizar)
	{
		for (int i = 0; i < InstalacionSeleccionada.EVIDENCIA.Length; i++) {
			if(arregloPivote[i].IMAGEN_ID.Equals(idFotoIndividual))
			{
				arregloPivote [i].STATUS = autorizar ? "AU" : "NA";
				ConsultaAutorizarFoto.ReemplazarCabecera ("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString ());
				ConsultaAutorizarFoto.ReemplazarCabecera ("pImagen_id", arregloPivote [i].IMAGEN_ID);
				ConsultaAutorizarFoto.ReemplazarCabecera ("pStatus", autorizar ? "AU" : "NA");
				//La respuesta de una sola foto no sigue el recorrido de AutorizarFotos
				IndiceFotosPermitidas = InstalacionSeleccionada.EVIDENCIA.Length;
				ConsultaAutorizarFoto.ConsultaHeadersPost ();

				InstalacionSeleccionada.EVIDENCIA = arregloPivote;
				break;
			}
		}
		MostrarFotosParaAutorizar ();
	}

	//Con este metodo cambiar el estatus de las fotos pendientes
	public void AutorizarFotos(bool Permitir)
	{
		//Comenzar con recorrido de la lista de fotos
		IndiceFotosPermitidas = 0;
		PermitirFotos = Permitir;
		//Metodo para actualizar el estatus de la foto
		ActualizarStatusFotos();
	}

	//Metodo para actualizar el estatus de las fotos
	public void ActualizarStatusFotos()
	{
		//Las que ya no estan pendientes se saltan
		while (IndiceFotosPermitidas < InstalacionSeleccionada.EVIDENCIA.Length && !InstalacionSeleccionada.EVIDENCIA [IndiceFotosPermitidas].STATUS.Equals ("PA"))
			IndiceFotosPermitidas++;
		// The local STATUS is not changed here; the cursor alone keeps a photo from being sent
		// twice.
		if(IndiceFotosPermitidas >= InstalacionSeleccionada.EVIDENCIA.Length)
		{
			return;
		}
		if (InstalacionSeleccionada.EVIDENCIA [IndiceFotosPermitidas].STATUS.Equals ("PA")) {
			Debug.Log ("Autorizando foto " + InstalacionSeleccionada.EVIDENCIA [IndiceFotosPermitidas].IMAGEN_ID);
			ConsultaAutorizarFoto.ReemplazarCabecera ("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString ());
			ConsultaAutorizarFoto.ReemplazarCabecera ("pImagen_id", InstalacionSeleccionada.EVIDENCIA [IndiceFotosPermitidas].IMAGEN_ID);
			ConsultaAutorizarFoto.ReemplazarCabecera ("pStatus", PermitirFotos ? "AU" : "NA");
			ConsultaAutorizarFoto.ConsultaHeadersPost ();

			IndiceFotosPermitidas++;
		}
	}
	//Metodo para descargar las fotos de la instalacion
	public void ComenzarDescargarFotos()
	{
		DescargaActual = 0;

		//Volver a poner una textura default en las fotos anteriormente descargadas
		for (int i = 0; i < DescargadasAntes.Length; i++)
		{
			DescargadasAntes[i].texture = TexturaDefault;
		}
		//Reset de las fotos durante
		for (int i = 0; i < DescargadasDurante.Length; i++)
		{
			DescargadasDurante[i].texture = TexturaDefault;
		}
		//Reset de las fotos despues
		for (int i = 0; i < DescargadasDespues.Length; i++)
		{
			DescargadasDespues[i].texture = TexturaDefault;
		}

		// los arreglos de texturas regresan a su estado default
		Resources.UnloadUnusedAssets();
		for (int i = 0; i < ScriptFotosNativo.MaximoFotos; i++) {
			// A 1-byte buffer is not a valid image, which leaves each texture below the 10-pixel
			// width that marks it free.
			arregloFotosAntes [i].LoadImage (new byte[1]);
			arregloFotosDurante [i].LoadImage (new byte[1]);
			arregloFotosDespues [i].LoadImage (new byte[1]);
		}

		int antesCuantos = 0;
		int duranteCuantos = 0;
		int despuesCuantos = 0;
		// Counts only "AU" photos per moment. For AN-AU, AN-PA and DU-AU this gives 1 before and 1
		// during, so one indicator shows in each of those groups.
		for (int i = 0; i < InstalacionSeleccionada.EVIDENCIA.Length; i++) {
			if (InstalacionSeleccionada.EVIDENCIA [i].MOMENTO.Equals ("AN") && InstalacionSeleccionada.EVIDENCIA [i].STATUS.Equals ("AU")) {
				antesCuantos++;
			} 
			if (InstalacionSeleccionada.EVIDENCIA [i].MOMENTO.Equals ("DU") && InstalacionSeleccionada.EVIDENCIA [i].STATUS.Equals ("AU")) {
				duranteCuantos++;
			} 
			if (InstalacionSeleccionada.EVIDENCIA [i].MOMENTO.Equals ("DE") && InstalacionSeleccionada.EVIDENCIA [i].STATUS.Equals ("AU")) {
				despuesCuantos++;
			} 
		}
		//Configurar imagenes cargando para fotos autorizadas
		for(int i = 0; i < imagenesCargandoAntes.Length; i++)
		{
			imagenesCargandoAntes [i].gameObject.SetActive ((i < antesCuantos));
		}
		for(int i = 0; i < imagenesCargandoDurante.Length; i++)
		{
			imagenesCargandoDurante [i].gameObject.SetActive ((i < duranteCuantos));
		}
		for(int i = 0; i < imagenesCargandoDespues.Length; i++)
		{
			imagenesCargandoDespues [i].gameObject.SetActive ((i < despuesCuantos));
		}

		DesactivarFotosDespues();
		DescargarFotos ();
	}

	/// <summary>
	/// The after-installation photo objects are shown only for finished installations (type 5).
	/// </summary>
	public void DesactivarFotosDespues()
	{
		for (int i = 0; i < objetosFotosDespues.Length; i++) {
			objetosFotosDespues [i].SetActive (InstalacionSeleccionada.TipoInstalacion == 5);
		}
	}

	/// <summary>
	/// Moves DescargaActual to the next downloadable photo and requests it. Photos that are not
	/// "AU", and "DE" photos unless the installation is finished, are skipped.
	/// </summary>
	public void DescargarFotos()
	{ 
		if (InstalacionSeleccionada.EVIDENCIA.Length == 0) {
			return;
		}

		// For [PA, AU-AN] starting at 0: index 0 is not "AU" so the cursor becomes 1, then index 1
		// is an "AN" photo and the loop stops, so photo 1 is requested.
		for(int i = DescargaActual; i < InstalacionSeleccionada.EVIDENCIA.Length;i++)
		{
			if (InstalacionSeleccionada.EVIDENCIA [i].STATUS.Equals ("AU")) {
				if ((InstalacionSeleccionada.EVIDENCIA [DescargaActual].MOMENTO.Equals ("DE") && InstalacionSeleccionada.TipoInstalacion != 5)) {
					DescargaActual++;
				} else {
					break;
				}
			} else {
				DescargaActual++;
			}
		}
		// When nothing remains, the cursor is held at the last index and no request is sent, which
		// ends the chain.
		if (DescargaActual >= InstalacionSeleccionada.EVIDENCIA.Length) {
			DescargaActual = InstalacionSeleccionada.EVIDENCIA.Length - 1;
			return;
		}

		ConsultaDescargaFoto.DireccionAPI = InstalacionSeleccionada.EVIDENCIA[DescargaActual].IMAGEN;
		ConsultaDescargaFoto.ConsultaImagenHeadersPost();
	}
	/// <summary>
	/// Handler for each chained download. It places the image in the first empty slot of its
	/// moment, hides that slot's indicator, then requests the next photo while any remain. A null
	/// or under-100-pixel result is skipped and the chain continues.
	/// </summary>
	public void FotoDescargada()
	{
		if(ConsultaDescargaFoto.texturaResultado == null)
		{
			Debug.Log("Aqui fue nulo");
			DescargaActual++;
			DescargarFotos();
			return;
		}
		if(ConsultaDescargaFoto.texturaResultado.width < 100)
		{
			Debug.Log("imagen muy pequenia " + ConsultaDescargaFoto.texturaResultado.width);
			DescargaActual++;
			DescargarFotos();
			return;
		}
		if (InstalacionSeleccionada.EVIDENCIA [DescargaActual].MOMENTO.Equals ("AN")) {
			for (int i = 0; i < DescargadasAntes.Length; i++) {
				if (DescargadasAntes [i].texture.Equals (TexturaDefault)) {
					for (int j = 0; j < arregloFotosAntes.Length; j++) {
						if (arregloFotosAntes [j].width < 10) {
							// Loads the raw downloaded bytes into a reusable free texture rather
							// than keeping texturaResultado. If no free texture is found, the slot
							// keeps TexturaDefault but its indicator is still hidden.
							arregloFotosAntes [j].LoadImage (ConsultaDescargaFoto.wwwImagen.downloadHandler.data);
							DescargadasAntes [i].texture = arregloFotosAntes [j];
							break;
						}
					}

					DescargadasAntes [i].GetComponentInChildren<Image>(true).gameObject.SetActive (false);
					break;
				}
			}
		} else if(InstalacionSeleccionada.EVIDENCIA[DescargaActual].MOMENTO.Equals("DU"))
		{
			for (int i = 0; i < DescargadasDurante.Length; i++)
			{
				if (DescargadasDurante[i].texture.Equals(TexturaDefault))
				{
					for (int j = 0; j < arregloFotosDurante.Length; j++)
					{
						if (arregloFotosDurante[j].width < 10)
						{
							arregloFotosDurante[j].LoadImage(ConsultaDescargaFoto.wwwImagen.downloadHandler.data);
							DescargadasDurante[i].texture = arregloFotosDurante[j];
							break;
						}

					}
					DescargadasDurante[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
					break;
				}
			}
		}else if(InstalacionSeleccionada.EVIDENCIA[DescargaActual].MOMENTO.Equals("DE"))
		{
			for (int i = 0; i < DescargadasDespues.Length; i++)
			{
				if (DescargadasDespues[i].texture.Equals(TexturaDefault))
				{
					for (int j = 0; j < arregloFotosDespues.Length; j++)
					{
						if (arregloFotosDespues[j].width < 10)
						{
							arregloFotosDespues[j].LoadImage(ConsultaDescargaFoto.wwwImagen.downloadHandler.data);
							DescargadasDespues[i].texture = arregloFotosDespues[j];
							break;
						}
					}
					DescargadasDespues[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
					break;
				}
			}
		}
		// The cursor advances after every photo, stored or not, so one failed image does not stop
		// the rest.
		DescargaActual++;
		if (DescargaActual < InstalacionSeleccionada.EVIDENCIA.Length)
		{
			DescargarFotos();
		}
	}

	//Mostrar la imagen anterior o la siguiente
	public void MostrarOtraFotoDescargada(bool Avanza)
	{
		//tomar en cuenta quien esta pidiendo la foto
		if (Avanza)
		{
			switch (IndiceTipoFotosCapturando)
			{
			case 0:
				ImagenPreviewDescargadas.texture = DescargadasAntes[IndiceFoto + 1].texture;
				ImagenPreviewDescargadas.uvRect = DescargadasAntes[IndiceFoto + 1].uvRect;
				IndiceFoto++;

				//Revisar los estatus de los botones para poder avanzar o retroceder
				BotonAtrasFotoDescargada.interactable = true;
				// Forward is turned off at the last slot or when the next slot is still empty.
				// With 5 slots, moving from 3 to 4 reaches 4 >= 4 and disables it.
				if (IndiceFoto >= DescargadasAntes.Length - 1)
				{
					BotonAvanzarFotoDescargada.interactable = false;
				}
				else
				{
					BotonAvanzarFotoDescargada.interactable = !DescargadasAntes[IndiceFoto + 1].texture.Equals(TexturaDefault);
				}
				break;
			case 1:
				ImagenPreviewDescargadas.texture = DescargadasDurante[IndiceFoto + 1].texture;
				ImagenPreviewDescargadas.uvRect = DescargadasDurante[IndiceFoto + 1].uvRect;
				IndiceFoto++;
				//Revisar los estatus de los botones para poder avanzar o retroceder
				BotonAtrasFotoDescargada.interactable = true;
				if (IndiceFoto >= DescargadasDurante.Length - 1)
				{
					BotonAvanzarFotoDescargada.interactable = false;
				}
				else
				{
					BotonAvanzarFotoDescargada.interactable = !DescargadasDurante[IndiceFoto + 1].texture.Equals(TexturaDefault);
				}
				break;
			case 2:
				ImagenPreviewDescargadas.texture = DescargadasDespues[IndiceFoto + 1].texture;
				ImagenPreviewDescargadas.uvRect = DescargadasDespues[IndiceFoto + 1].uvRect;
				IndiceFoto++;
				//Revisar los estatus de los botones para poder avanzar o retroceder
				BotonAtrasFotoDescargada.interactable = true;
				if (IndiceFoto >= DescargadasDespues.Length - 1)
				{
					BotonAvanzarFotoDescargada.interactable = false;
				}
				else
				{
					BotonAvanzarFotoDescargada.interactable = !DescargadasDespues[IndiceFoto + 1].texture.Equals(TexturaDefault);
				}
				break;
			}
		}
		else
		{
			switch (IndiceTipoFotosCapturando)
			{
			case 0:
				ImagenPreviewDescargadas.texture = DescargadasAntes[IndiceFoto - 1].texture;
				ImagenPreviewDescargadas.uvRect = DescargadasAntes[IndiceFoto - 1].uvRect;
				IndiceFoto--;
				//Revisar los estatus de los botones para poder avanzar o retroceder
				if (IndiceFoto <= 0)
				{
					BotonAtrasFotoDescargada.interactable = false;
				}
				BotonAvanzarFotoDescargada.interactable = true;


				break;
			case 1:
				ImagenPreviewDescargadas.texture = DescargadasDurante[IndiceFoto - 1].texture;
				ImagenPreviewDescargadas.uvRect = DescargadasDurante[IndiceFoto - 1].uvRect;
				IndiceFoto--;
				//Revisar los estatus de los botones para poder avanzar o retroceder
				if (IndiceFoto <= 0)
				{
					BotonAtrasFotoDescargada.interactable = false;
				}
				BotonAvanzarFotoDescargada.interactable = true;
				break;
			case 2:
				ImagenPreviewDescargadas.texture = DescargadasDespues[IndiceFoto - 1].texture;
				ImagenPreviewDescargadas.uvRect = DescargadasDespues[IndiceFoto - 1].uvRect;
				IndiceFoto--;
				//Revisar los estatus de los botones para poder avanzar o retroceder
				if (IndiceFoto <= 0)
				{
					BotonAtrasFotoDescargada.interactable = false;
				}
				BotonAvanzarFotoDescargada.interactable = true;
				break;
			}
		}
	}
	//Metodo para ver la imagen que tenemos de antes
	public void VerFotoDescargadaAntes(int Indice)
	{
		if (!DescargadasAntes[Indice].texture.Equals(TexturaDefault))
		{
			IndiceFoto = Indice;
			IndiceTipoFotosCapturando = 0;
			_viewManager.showPopUp(22);
			ImagenPreviewDescargadas.texture = DescargadasAntes[Indice].texture;
			ImagenPreviewDescargadas.uvRect = DescargadasAntes[Indice].uvRect;
			//Eliminar los botones de avance o retroceso de no ser necesario			
			//si hay otra imagen en el siguiente indice activamos el boton
			if (Indice == 0)
			{
				BotonAvanzarFoto.interactable = !DescargadasAntes[Indice + 1].texture.Equals(TexturaDefault);
				BotonAtrasFoto.interactable = false;
			}
			else if (Indice == 4)
			{
				BotonAvanzarFoto.interactable = false;
				BotonAtrasFoto.interactable = true;
			}
			else
			{
				BotonAvanzarFoto.interactable = !DescargadasAntes[Indice + 1].texture.Equals(TexturaDefault);
				BotonAtrasFoto.interactable = true;
			}
		}
	}
	/// <summary>
	/// Same as VerFotoDescargadaAntes for the during group (type 1).
	/// </summary>
	public void VerFotoDescargadaDurante(int Indice)
	{
		if (!DescargadasDurante[Indice].texture.Equals(TexturaDefault))
		{
			IndiceFoto = Indice;
			IndiceTipoFotosCapturando = 1;
			_viewManager.showPopUp(22);
			ImagenPreviewDescargadas.texture = DescargadasDurante[Indice].texture;
			ImagenPreviewDescargadas.uvRect = DescargadasDurante[Indice].uvRect;
			//Eliminar los botones de avance o retroceso de no ser necesario			
			//si hay otra imagen en el siguiente indice activamos el boton
			if (Indice == 0)
			{
				BotonAvanzarFoto.interactable = !DescargadasDurante[Indice + 1].texture.Equals(TexturaDefault);
				BotonAtrasFoto.interactable = false;
			}
			else if (Indice == 4)
			{
				BotonAvanzarFoto.interactable = false;
				BotonAtrasFoto.interactable = true;
			}
			else
			{
				BotonAvanzarFoto.interactable = !DescargadasDurante[Indice + 1].texture.Equals(TexturaDefault);
				BotonAtrasFoto.interactable = true;
			}
		}
	}
	/// <summary>
	/// Same as VerFotoDescargadaAntes for the after group (type 2).
	/// </summary>
	public void VerFotoDescargadaDespues(int Indice)
	{
		if (!DescargadasDespues[Indice].texture.Equals(TexturaDefault))
		{
			IndiceFoto = Indice;
			IndiceTipoFotosCapturando = 2;
			_viewManager.showPopUp(22);
			ImagenPreviewDescargadas.texture = DescargadasDespues[Indice].texture;
			ImagenPreviewDescargadas.uvRect = DescargadasDespues[Indice].uvRect;
			//Eliminar los botones de avance o retroceso de no ser necesario			
			//si hay otra imagen en el siguiente indice activamos el boton
			if (Indice == 0)
			{
				BotonAvanzarFoto.interactable = !DescargadasDespues[Indice + 1].texture.Equals(TexturaDefault);
				BotonAtrasFoto.interactable = false;
			}
			else if (Indice == 4)
			{
				BotonAvanzarFoto.interactable = false;
				BotonAtrasFoto.interactable = true;
			}
			else
			{
				BotonAvanzarFoto.interactable = !DescargadasDespues[Indice + 1].texture.Equals(TexturaDefault);
				BotonAtrasFoto.interactable = true;
			}
		}
	}

	/// <summary>
	/// Handler for the installer device lookup. It sends MensajePendiente to that device's
	/// DISPCLAVE with the staged extra data, then clears that data so it cannot attach to a later
	/// message.
	/// </summary>
	public void EnviarNotificacion()
	{
		//1.- convertir a clase dispositivo
		DispositivoInstalador JsonResultados = new DispositivoInstalador ();
		JsonResultados = JsonUtility.FromJson<DispositivoInstalador> (ConsultaIdInstalador.Resultado);
		Debug.Log ("Va a enviar a " + JsonResultados.DISPCLAVE);
		//2.- mandar la notificacion al instalador
		if (string.IsNullOrEmpty (datosAdicionalesPendientes)) {
			_notificador.EnviarNotificacion(JsonResultados.DISPCLAVE, MensajePendiente, string.Empty);
		} else {
			_notificador.EnviarNotificacion(JsonResultados.DISPCLAVE, MensajePendiente, datosAdicionalesPendientes);
		}
		datosAdicionalesPendientes = string.Empty;
	}

	//Metodo para volver a jalar la informacion del servidor despues de una notificacion
	public void RecibirNotificacion(OSNotificationOpenedResult resultado)
	{	
		foreach(var item in resultado.notification.payload.additionalData)
		{
			Debug.Log (item.Key + " " + item.Value.ToString ());
		}
		id_InstalacionNotificacion = int.Parse (resultado.notification.payload.additionalData ["id"].ToString ());
		consultaUnaInstalacion.ConsultaConHeaders ();
		// The flag is read later by LlenarCampos when the single-installation result arrives, so
		// the list screens are dropped from the back stack.
		abiertoDesdeNotificacion = true;
	}

	/// <summary>
	/// Handler for the single-installation query. Valores[2] picks which group to search for
	/// id_InstalacionNotificacion. The match, typed 0, 1, 3, 4 or 5, goes to LlenarCampos.
	/// </summary>
	public void ResultadoConsultaUnaInstalacion()
	{
		ResultadoInstalaciones Resultados = new ResultadoInstalaciones();
		Resultados = JsonUtility.FromJson<ResultadoInstalaciones>(consultaUnaInstalacion.Resultado);
		ArregloInstalaciones instalacion = new ArregloInstalaciones ();

		//0 por el estado "PE"
		if (consultaUnaInstalacion.Valores [2].Equals ("PE")) {
			for (int i = 0; i < Resultados.PENDIENTES.Length; i++) {
				if (Resultados.PENDIENTES [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.PENDIENTES [i];
					instalacion.TipoInstalacion = 0;
					break;
				}
			}
		}
		//1 por agendadas

		if (consultaUnaInstalacion.Valores [2].Equals ("AG")) {
			for (int i = 0; i < Resultados.AGENDADAS.Length; i++) {
				if (Resultados.AGENDADAS [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.AGENDADAS [i];
					instalacion.TipoInstalacion = 1;
					break;
				}
			}
		}
		//3 por en curso
		if (consultaUnaInstalacion.Valores [2].Equals ("CU")) {
			for (int i = 0; i < Resultados.CURSO.Length; i++) {
				if (Resultados.CURSO [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.CURSO [i];
					instalacion.TipoInstalacion = 3;
					break;
				}
			}
		}
		//4 por canceladas
		if (consultaUnaInstalacion.Valores [2].Equals ("CA")) {
			for (int i = 0; i < Resultados.CANCELADAS.Length; i++) {
				if (Resultados.CANCELADAS [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.CANCELADAS [i];
					instalacion.TipoInstalacion = 4;
					break;
				}
			}
		}
		//5 por terminadas
		if (consultaUnaInstalacion.Valores [2].Equals ("TE")) {
			for (int i = 0; i < Resultados.TERMINADAS.Length; i++) {
				if (Resultados.TERMINADAS [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.TERMINADAS [i];
					instalacion.TipoInstalacion = 5;
					break;
				}
			}
		}
		// With no status, every group is searched in order and a later match overwrites an earlier
		// one. RETRASADAS is not searched by any branch, and with no match the freshly constructed
		// ArregloInstalaciones is passed on.
		if (string.IsNullOrEmpty (consultaUnaInstalacion.Valores [2])) {
			//si no esta en estado mandar cualquiera segun el indice por favor, con el case de cada uno
			//0 por el estado "PE"
			for (int i = 0; i < Resultados.PENDIENTES.Length; i++) {
				if (Resultados.PENDIENTES [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.PENDIENTES [i];
					instalacion.TipoInstalacion = 0;
					break;
				}
			}
			//1 por agendadas
			for (int i = 0; i < Resultados.AGENDADAS.Length; i++) {
				if (Resultados.AGENDADAS [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.AGENDADAS [i];
					if (!string.IsNullOrEmpty (Resultados.AGENDADAS [i].FECHAREAGENDA) && Resultados.AGENDADAS [i].REAGENDO.Equals ("CTE")) {
						instalacion.TipoInstalacion = 6;
					} else {
						instalacion.TipoInstalacion = 1;
					}
					break;
				}
			}

			//3 por en curso
			for (int i = 0; i < Resultados.CURSO.Length; i++) {
				if (Resultados.CURSO [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.CURSO [i];
					instalacion.TipoInstalacion = 3;
					break;
				}
			}

			//4 por canceladas
			for (int i = 0; i < Resultados.CANCELADAS.Length; i++) {
				if (Resultados.CANCELADAS [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.CANCELADAS [i];
					instalacion.TipoInstalacion = 4;
					break;
				}
			}
			//5 por terminadas
			for (int i = 0; i < Resultados.TERMINADAS.Length; i++) {
				if (Resultados.TERMINADAS [i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
				{
					instalacion = Resultados.TERMINADAS [i];
					instalacion.TipoInstalacion = 5;
					break;
				}
			}
		}
		_view.BotonAtras.gameObject.SetActive(true);
		LlenarCampos (instalacion);
	}

	public void ComprobarInputVacioCalificacion(Button botonEnviarCalificacion)
	{
		// Sending a rating needs a non-blank comment after trimming and at least one toggle on.
		botonEnviarCalificacion.interactable = !string.IsNullOrEmpty(inputComentariosCalificacion.text.Trim()) && toggleCalificacion.AnyTogglesOn();
	}

	/// <summary>
	/// Posts the rating and comment for the selected installation and raises the lock screen until
	/// the response is handled.
	/// </summary>
	public void EnviarCalificacion()
	{

		consultaCalificacion.ReemplazarCabecera ("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString ());

		int calificacion = 0;
		foreach (Toggle toggle in toggleCalificacion.ActiveToggles ()) {
			// The score is twice the first active toggle's sibling index, so the fifth child
			// (index 4) sends 8 and no active toggle sends 0. Any other sibling before the toggles
			// shifts the score.
			calificacion = toggle.transform.GetSiblingIndex () * 2;
			break;
		}
		Debug.Log ("Se envio una calificacion de " + calificacion.ToString ());
		consultaCalificacion.ReemplazarCabecera ("pCalificacion", calificacion.ToString ());
		consultaCalificacion.ReemplazarCabecera ("pComentarios", inputComentariosCalificacion.text);
		consultaCalificacion.ConsultaHeadersPost ();

		_view.ActivarPantallaBloqueo ("Enviando calificacion");
	}

	public void CalificacionEnviada()
	{
		// Any non-empty value stops LlenarCampos from reopening the rating pop-up for this object;
		// the stored "10" is not the score that was sent.
		InstalacionSeleccionada.CALIFICACIONINS = "10";
	}

	//Eventos relacionados al cambio de nombre y descripcion de la instalacion
	public void PopupNombreInstalacion(InputField entradaTexto)
	{
		// Pre-fills the rename field with the current description.
		entradaTexto.text = InstalacionSeleccionada.DESCRIPCION;
	}

	public void CambioNombreInstalacion(InputField entradaTexto)
	{
		// Only changes the title on screen; InstalacionSeleccionada.DESCRIPCION is not updated
		// here.
		Titulo.text = entradaTexto.text;
	}

	public void ComprobarPopUp(InputField entradaTexto)
	{
		// An empty name closes the pop-up without sending anything; otherwise the new description
		// is posted and the lock screen stays up until the response.
		if (string.IsNullOrEmpty (entradaTexto.text)) {
			_viewManager.hidePopUp ();
			return;
		}
		consultaCambioNombre.ReemplazarCabecera ("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString ());
		consultaCambioNombre.ReemplazarCabecera ("pDescripcion", entradaTexto.text);
		consultaCambioNombre.ConsultaHeadersPost ();

		_view.ActivarPantallaBloqueo ("Cambiando nombre");
	}
}
