/*
 * Runs the installer side of the app from one Unity component. It restores or creates a login
 * session kept in instalador.json, polls the server for the installer's installations, fills the
 * list, calendar pop-up and detail screens, sends scheduling and status requests, and moves
 * evidence photos up and down. Each server call goes through a ConsultasAPI object whose headers
 * are rewritten here just before the request, and a matching handler method here parses its
 * Resultado afterwards. InstalacionSeleccionada is the shared state most actions read, so a list,
 * calendar or notification handler must set it before any detail-screen button is used. Actions
 * that change an installation also prepare MensajePendiente and datosAdicionalesPendientes and
 * request the client's device, so that EnviarNotificacion can push the message once that reply
 * arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;
using Facebook.Unity;
using System.IO;
using System;
/// <summary>
/// Across the class, TipoInstalacion is a small code that picks colours, buttons and texts: 0
/// pending, 1 scheduled, 2 late, 3 in progress, 4 cancelled, 5 finished and 6 scheduled with a
/// client-proposed date. The list handlers, the calendar pop-up and the notification handler each
/// stamp this code onto the record before the detail screen is filled.
/// </summary>
public class AdminInstalador : MonoBehaviour {
    /// <summary>
    /// Id_InstalacionActiva and NumeroTelefonico are written by VerPopUpInstalacion and by the enum
    /// overload of LlenarCampos. NombreCompletoInstalador opens every notification text built in
    /// this class, so it must be filled from the login record before any action that notifies the
    /// client.
    /// </summary>
    public string Id_InstalacionActiva, NumeroTelefonico,NombreCompletoInstalador;
    public Text textoNombreInstalador, textoNombreInstalador1;
    /// <summary>
    /// Passed to ManagerFotos.DescargaFotosConAtlas as the event to raise when the authorised
    /// photos have been downloaded into an atlas.
    /// </summary>
    public UnityEngine.Events.UnityEvent EventoDescargaFotosAceptadas;
    /// <summary>
    /// One capture script per moment of the job: before, during and after.
    /// IndiceTipoFotosCapturando 0, 1 or 2 chooses which of them the shared photo methods address.
    /// </summary>
    public ScriptFotosNativo ScriptFotos,ScriptFotosDurante,ScriptFotosDespues;
    public ConsultasAPI ConsultaToken;
    /// <summary>
    /// Holds the summary parsed by LlenarInstalaciones. VerPopUpInstalacion copies product lists
    /// from its AGENDADAS array, so that summary must have arrived before a calendar day is opened.
    /// </summary>
    InstalacionesClientes resInst;
    View _view;
    ViewsManager _viewManager;
    Notificador _notificador;
    /// <summary>
    /// Filled by each action that changes an installation and consumed by EnviarNotificacion when
    /// the client's device reply arrives. Only datosAdicionalesPendientes is cleared after sending;
    /// MensajePendiente keeps its last text until the next action overwrites it.
    /// </summary>
    string MensajePendiente = string.Empty;
    string datosAdicionalesPendientes = string.Empty;
    public string TokenSeguridad = string.Empty;
    /// <summary>
    /// Reads the token response into a Tokens object and keeps its Token in TokenSeguridad. It then
    /// walks every ConsultasAPI object FindObjectsOfType returns and writes an Authorization value
    /// into each. Objects that are inactive at that moment are not returned by FindObjectsOfType
    /// and keep whatever headers they had.
    /// </summary>
    public void TokenConvertirAJSON()
    {
        Tokens sesion = new Tokens();
        sesion = JsonUtility.FromJson<Tokens>(ConsultaToken.Resultado);
        TokenSeguridad = sesion.Token;
        ConsultasAPI[] ListaConsultas = FindObjectsOfType<ConsultasAPI>();
        foreach (ConsultasAPI consulta in ListaConsultas)
        {
            // Cabeceras and Valores are parallel lists paired by index. An existing Authorization
            // entry therefore has its value replaced at the same position, and a missing one is
            // appended to both lists together so the pairing stays aligned.
            if (consulta.Cabeceras.Contains("Authorization"))
            {
                consulta.Valores[consulta.Cabeceras.IndexOf("Authorization")] = "Basic BASIC_AUTH_PLACEHOLDER";
            }
            else
            {
                consulta.Cabeceras.Add("Authorization");
                consulta.Valores.Add("Basic BASIC_AUTH_PLACEHOLDER");
            }
        }
    }
    
    // Use this for initialization
    IEnumerator Start () {
        // ManagerFotos is looked up once here and given five texture slots.
        // DescargaFotosAutoriadas looks it up again if it is still null, because that method can
        // run before this point.
        ManejaFotos = FindObjectOfType<PluginImagenes.ManagerFotos>();
        ManejaFotos.CrearArregloTexturas(5);
        logInInstalador = new LoginInstalador();
        ImagenMapa = new Texture2D(1, 1);
        PuedeTomarFotos = true;
        TexturaPivote = new Texture2D(1, 1);
        _view = FindObjectOfType<View>();
        _viewManager = FindObjectOfType<ViewsManager>();
        _notificador = FindObjectOfType<Notificador>();
        // The presence of instalador.json is the only session marker. Without it the login screen
        // and pop-up 24 are shown. With it, the stored record is restored and the installation
        // summary is requested at once. Update uses the same test to decide whether it may poll.
        if (!File.Exists(Application.persistentDataPath + "/instalador.json"))
        {
            PantallaLogin.SetActive(true);
            _viewManager.showPopUp(24);
        }
        else
        {
            PantallaLogin.SetActive(false);
            logInInstalador = JsonUtility.FromJson<LoginInstalador>(File.ReadAllText(Application.persistentDataPath + "/instalador.json"));
            textoNombreInstalador.text = logInInstalador.NOMBRE;
            textoNombreInstalador1.text = logInInstalador.NOMBRE;
            // PASS in the file holds the PBKDF2 fingerprint written by GuardarInstaladorEnLocal or
            // ContraseniaCambiada, not the typed password. PassActual is compared against
            // HuellaContrasenia output when the password is changed.
            PassActual = logInInstalador.PASS;
            NombreCompletoInstalador = logInInstalador.NOMBRE;
            ConsultarCadaInstalacion();
            // The calendar query needs the installer's key as the pUsuClave header before it can
            // return that installer's agenda.
            ConsultaAgendaInstalador.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
        }
        // The token request's header lists are rebuilt from scratch on every start, so entries set
        // in the Inspector are discarded. The two lists are built in the same order so that
        // pClaveApp and Authorization line up with their values.
        ConsultaToken.Cabeceras = new List<string>();
        ConsultaToken.Cabeceras.Add("pClaveApp");
        ConsultaToken.Cabeceras.Add("Authorization");
        ConsultaToken.Valores = new List<string>();
        ConsultaToken.Valores.Add("APP_KEY_PLACEHOLDER");
        ConsultaToken.Valores.Add("Basic BASIC_AUTH_PLACEHOLDER");
        ConsultaToken.ConsultaConHeaders();
        // Three pools of MaximoFotos tiny 1x1 textures, one per moment. FotoDescargada reuses
        // these instead of allocating a texture per download, and it treats any pool texture
        // narrower than 10 pixels as free.
        arregloFotosAntes = new Texture2D[ScriptFotosNativo.MaximoFotos];
        arregloFotosDurante = new Texture2D[ScriptFotosNativo.MaximoFotos];
        arregloFotosDespues = new Texture2D[ScriptFotosNativo.MaximoFotos];
       for(int i = 0; i < ScriptFotosNativo.MaximoFotos; i++)
        {
            arregloFotosAntes[i] = new Texture2D(1, 1);
            arregloFotosDurante[i] = new Texture2D(1, 1);
            arregloFotosDespues[i] = new Texture2D(1, 1);
        }
        // Waits one frame so the scene's other components have run their own start code before the
        // location service is queried.
        yield return new WaitForEndOfFrame();
        // Check if the user has location service enabled.
        if (!Input.location.isEnabledByUser)
        {
            yield break;
        }
        else
        {
            // Starts the location service.
            Input.location.Start();
            // Waits until the location service initializes
            int maxWait = 20;
            // Polls once per second while the service reports Initializing. The wait is bounded by
            // maxWait, so at most 20 one-second waits pass before giving up.
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                yield return new WaitForSeconds(1);
                maxWait--;
            }

            // If the service didn't initialize in 20 seconds this cancels location service use.
            if (maxWait < 1)
            {
                print("Timed out");
                yield break;
            }

            // If the connection failed this cancels location service use.
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                print("Unable to determine device location");
                yield break;
            }
            else
            {
                // If the service has started then
                // access the location.
                print("Location: " +
                        Input.location.lastData.latitude + " " +
                        Input.location.lastData.longitude + " " +
                        Input.location.lastData.altitude + " " +
                        Input.location.lastData.horizontalAccuracy + " " +
                        Input.location.lastData.timestamp);
            }
        }
        // Reached only when the location service started. Any yield break above skips these two
        // lines, and in that case ConsultaLogin.Elementos[6] only receives the device id later, in
        // ComprobarLogin.
        Application.runInBackground = true;
        ConsultaLogin.Elementos[6].Cadena = _notificador.Id_dispositivo;
    }
    /// <summary>
    /// Time of the last summary poll. It starts at 0, so the first poll happens once the game clock
    /// passes 5 seconds.
    /// </summary>
    float tiempoActualizacion;
	// Update is called once per frame
	void Update () {
        // Re-requests the installation summary every 5 seconds, but only while the main menu (view
        // 0) is showing and a session file exists. This reuses the pUsuClave header that
        // ConsultarCadaInstalacion set, so that method must have run once in this session first.
        if (Time.time - tiempoActualizacion > 5 && _view.activeView == 0 && File.Exists(Application.persistentDataPath + "/instalador.json"))
        {
            ConsultaCadaInstalacion.ConsultaConHeaders();
            tiempoActualizacion = Time.time;
        }
    }
    /// <summary>
    /// View.InicioTransicion and View.InicioRegreso are reached through the type name. Subscribing
    /// here and unsubscribing in OnDisable keeps those events from calling this component while it
    /// is disabled or after it is destroyed.
    /// </summary>
    private void OnEnable()
    {
        View.InicioTransicion += ListenerTransicion;
        View.InicioRegreso += ListenerRegresarPantallas;
    }
    private void OnDisable()
    {
        View.InicioTransicion -= ListenerTransicion;
        View.InicioRegreso -= ListenerRegresarPantallas;
    }
    //usa el evento de navegacion, aun no se usa
    public void ListenerTransicion()
    {
    }
    /// <summary>
    /// Going back from a screen stops all three cameras and redraws the current gallery's
    /// thumbnails from the capture script's saved photos.
    /// </summary>
    public void ListenerRegresarPantallas()
    {
        LlenarConFotosCapturadas();
    }
    //cambia a la pantalla de perfil
    public void IrAEditarCuenta(Toggle Tog)
    {
        if (_view.activeView == 5)
        {
            return;
        }
        if (Tog.isOn)
        {
            _view.goToIndexNoMov(5);
            Tog.interactable = false;
        }
        // Views 5 and 4 are removed from the back stack, so a later back press does not return
        // into the profile screens.
        if (_view.PantallasAtras.Contains(5))
        {
            _view.PantallasAtras.Remove(5);
        }
        if (_view.PantallasAtras.Contains(4))
        {
            _view.PantallasAtras.Remove(4);
        }
    }
    //regresa al menu principal desde la pantalla de perfil
    public void IrAMenu(Toggle tog)
    {
        if (tog.isOn)
        {
            if (_view.activeView == 5 || _view.activeView == 4 || _view.activeView == 12)
            {
                _view.PantallasAtras.Remove(5);
                _view.PantallasAtras.Remove(4);
                _view.goBack();
            }
        }
    }
    
    /// <summary>
    /// Opens the calendar pop-up for the day button that was pressed. It finds the installation
    /// whose stored date matches that day, month and year, first among scheduled records (type 1)
    /// and then among late ones (type 2). The pop-up's products, documents and map image are then
    /// rebuilt for that record.
    /// </summary>
    public void VerPopUpInstalacion(int IndiceBotonPuchado)
    {
        InstalacionSeleccionada = new ArregloInstalacionesInstalador();
        ObjetoCargandoImagenPopUp.SetActive(true);
        for(int i = 0; i < AgendaInstalador.ResultadoAgendaInstalador.AGENDADAS.Length; i++)
        {
            string[] fecha = AgendaInstalador.ResultadoAgendaInstalador.AGENDADAS[i].FECHAAGENDADA.Split('/');
            // The stored day may carry a leading zero while the calendar button text does not. For
            // example, day part "05" becomes "5" so it can equal a button labelled "5".
            if (fecha[0].StartsWith("0"))
            {
                fecha[0] = fecha[0].Replace("0", string.Empty);
            }
            if (fecha[0].Equals(AgendaInstalador.BotonesCalendario[IndiceBotonPuchado].GetComponent<Text>().text))
            {
                // The month is zero-padded to two digits: MesActual 3 compares as "03", and 11 as
                // "11". The third part is cut to its first four characters, so any time that
                // follows the year is ignored.
                if (fecha[1].Equals(((AgendaInstalador.MesActual < 10) ? "0" : string.Empty) + AgendaInstalador.MesActual.ToString()) && fecha[2].Remove(4).Equals(AgendaInstalador.AnioActual.ToString()))
                {
                    InstalacionSeleccionada = AgendaInstalador.ResultadoAgendaInstalador.AGENDADAS[i];
                    InstalacionSeleccionada.TipoInstalacion = 1;
                    break;
                }
            }
        }
        // The late list is searched after the scheduled list and is not skipped when a match was
        // already found. A late installation on the same day therefore replaces a scheduled one.
        for(int i = 0; i < AgendaInstalador.ResultadoAgendaInstalador.RETRASADAS.Length; i++)
        {
            string[] fecha = AgendaInstalador.ResultadoAgendaInstalador.RETRASADAS[i].FECHAAGENDADA.Split('/');
            if (fecha[0].StartsWith("0"))
            {
                fecha[0] = fecha[0].Replace("0", string.Empty);
            }
            if (fecha[0].Equals(AgendaInstalador.BotonesCalendario[IndiceBotonPuchado].GetComponent<Text>().text))
            {
                if (fecha[1].Equals(((AgendaInstalador.MesActual < 10) ? "0" : string.Empty) + AgendaInstalador.MesActual.ToString()) && fecha[2].Remove(4).Equals(AgendaInstalador.AnioActual.ToString()))
                {
                    InstalacionSeleccionada = AgendaInstalador.ResultadoAgendaInstalador.RETRASADAS[i];
                    InstalacionSeleccionada.TipoInstalacion = 2;
                    break;
                }
            }
        }
        // A fresh record has no FECHAAGENDADA. Finding it still empty here means no installation
        // matched the day, so the pop-up is not shown.
        if (string.IsNullOrEmpty(InstalacionSeleccionada.FECHAAGENDADA))
        {
            return;
        }

        _viewManager.showPopUp(19);
        GameObject[] ListaDestruir;
        //Destruir productos e instalaciones agendadas anteriormente
        ListaDestruir = GameObject.FindGameObjectsWithTag("Labels");
        for (int i = 0; i < ListaDestruir.Length; i++)
        {
            Destroy(ListaDestruir[i]);
        }
        FechaAgendadaPopUp.text = "Fecha " + InstalacionSeleccionada.FECHAAGENDADA.Replace("/", " - ");
        NombreInstaladorPopUp.text = InstalacionSeleccionada.CLIENTE[0].NOMBRE;
        NumeroTelefonico = InstalacionSeleccionada.CLIENTE[0].TELEFONO;
        Id_InstalacionActiva = InstalacionSeleccionada.INSTALACION_ID.ToString();
        // The calendar's records are refreshed with the product list from the summary kept in
        // resInst, matched by INSTALACION_ID. Without a matching id, the products already on the
        // calendar record stay in place.
        for(int i = 0; i < resInst.AGENDADAS.Length; i++)
        {
            if (resInst.AGENDADAS[i].INSTALACION_ID == InstalacionSeleccionada.INSTALACION_ID)
            {
                InstalacionSeleccionada.PRODUCTOS = resInst.AGENDADAS[i].PRODUCTOS;
            }
        }
        // The product area grows by 70 units per product. For example, three products give a
        // preferred height of 210.
        PadreProductosPopUp.GetComponentInParent<LayoutElement>().preferredHeight = 70 * InstalacionSeleccionada.PRODUCTOS.Length;
        GameObject InstanciaProducto = null;
        GameObject InstanciaDocumentoPopUp = null;
        //Llenar producto
        for (int i = 0; i < InstalacionSeleccionada.PRODUCTOS.Length; i++)
        {
            //producto
            InstanciaProducto = (GameObject)Instantiate(PrefabProducto, PadreProductosPopUp.transform, false);
            InstanciaProducto.GetComponent<Text>().text = InstalacionSeleccionada.PRODUCTOS[i].ARTNUM_NOMBRE;
            if (!string.IsNullOrEmpty(InstalacionSeleccionada.PRODUCTOS[i].DOCUMENTO))
            {
                InstanciaDocumentoPopUp = (GameObject)Instantiate(PrefabDocumento, PadrePopUpDocumentos, false);
                InstanciaDocumentoPopUp.GetComponent<Text>().text = InstalacionSeleccionada.PRODUCTOS[i].DOCUMENTO;
            }
        }
        // COORDENADAS is split on the comma. The first part goes to LongitudInstalacion and the
        // second to LatitudInstalacion, and they are used in that same order in the map URLs. Any
        // value with fewer than two parts falls back to "0","0".
        string[] coordenadas = InstalacionSeleccionada.COORDENADAS.Split(',');
        LongitudInstalacion = coordenadas.Length < 2 ? "0" : coordenadas[0];
        LatitudInstalacion = coordenadas.Length < 2 ? "0" : coordenadas[1];

        // StopAllCoroutines stops every coroutine on this component, including a previous map
        // retry chain and a Start still waiting on location. The retry counter is reset so the new
        // download gets its full number of attempts.
        StopAllCoroutines();
        intentosDescargaMapa = 0;
        labelCargandoImagen.text = "Cargando imágen...";
        StartCoroutine("RutinaDescargaMapaGoogle");
    }

    
    //Comrueba la existencia del login
    //Comprueba la consistencia de los datos del login
    //lanza la peticion de consulta a la API
    public void ComprobarLogin()
    {
        // Both fields are trimmed only for this emptiness check. A field holding only spaces
        // counts as empty and shows pop-up 2. The password itself is sent untrimmed.
        if (string.IsNullOrEmpty(inputUser.text.Trim()) || string.IsNullOrEmpty(inputPassword.text.Trim()))
        {
            _viewManager.showPopUp(2);
        }
        else
        {
            // Login payload slots are fixed by index: 1 the Base64 of the password's UTF-8 bytes,
            // 4 the device type, 5 the operating system text, and 6 the notifier's device id.
            ConsultaLogin.Elementos[1].Cadena = Convert.ToBase64String(Encoding.UTF8.GetBytes(inputPassword.text));

            ConsultaLogin.Elementos[4].Cadena = SystemInfo.deviceType.ToString(); //tipodispca
            ConsultaLogin.Elementos[5].Cadena = SystemInfo.operatingSystem; // SO
            // Operating system strings longer than 50 characters are cut. For example, a
            // 60-character string becomes its first 49 characters.
            if (ConsultaLogin.Elementos[5].Cadena.Length > 50)
            {
                ConsultaLogin.Elementos[5].Cadena = ConsultaLogin.Elementos[5].Cadena.Substring(0, 49);
            }
            ConsultaLogin.Elementos[6].Cadena = _notificador.Id_dispositivo; //AppID

            // Shows the "Cargando" lock screen before the POST, so the user cannot trigger a
            // second login while the first is in flight.
            _view.ActivarPantallaBloqueo("Cargando");
            ConsultaLogin.ConsultaHeadersPost();
        }
    }
    /// <summary>
    /// metodo que se llama al terminar la consulta a la API en el login
    /// </summary>
    public void GuardarInstaladorEnLocal()
    {
        // The server reply is parsed first because HuellaContrasenia salts with USUCLAVE. The
        // fingerprint must be computed with the key of the record just received, not with the
        // previous session's key.
        logInInstalador = JsonUtility.FromJson<LoginInstalador>(ConsultaLogin.Resultado);
        PassActual = HuellaContrasenia(inputPassword.text);
        logInInstalador.PASS = PassActual;
        NombreCompletoInstalador = logInInstalador.NOMBRE;
        textoNombreInstalador.text = logInInstalador.NOMBRE;
        textoNombreInstalador1.text = logInInstalador.NOMBRE;
        PlayerPrefs.SetString("PasswordActual", PassActual);
        // The file is written with the fingerprint in PASS, in indented JSON. Start reads it back
        // on the next launch, so its existence is what keeps the installer logged in.
        File.WriteAllText(Application.persistentDataPath + "/instalador.json", JsonUtility.ToJson(logInInstalador, true));
        ConsultaAgendaInstalador.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
        Debug.Log(ConsultaLogin.Resultado);
        Debug.Log("Archivo escrito exitosamente en: " + Application.persistentDataPath + "/instalador.json");
        PantallaLogin.SetActive(false);
        // The summary is requested right after login so the menu badges fill without waiting for
        // Update's 5-second poll.
        ConsultarCadaInstalacion();

    }
    /// <summary>
    /// metodo para cerrar sesion
    /// </summary>
    public void CerrarSesion()
    {
        // Deleting the session file stops Update's polling and makes the next Start show the login
        // screen.
        File.Delete(Application.persistentDataPath + "/instalador.json");
        _view.PantallasAtras.Clear();
        PantallaLogin.SetActive(true);
        // DeleteAll erases every PlayerPrefs key the app stores, not only PasswordActual.
        PlayerPrefs.DeleteAll();
    }
    /// <summary>
    /// metodo para recuperar contrasenia
    /// </summary>
    /// <param name="inputMailPass"></param>
    public void RecuperarContrasenia(InputField inputMailPass)
    {
        // The email is sent exactly as typed, with no trimming or format check here.
        ConsultaOlvidarPass.ReemplazarCabecera("pEmail", inputMailPass.text);
        ConsultaOlvidarPass.ConsultaHeadersPost();

    }
    //Inputs destinados a recibir la contraseña
    public InputField PassAnterior, PassNueva, PassConfirmar;
    public Text TextoNotificacion;
    /// <summary>
    /// Checks run in a fixed order and only the first failing one is reported through pop-up 3. The
    /// old password must hash to PassActual. Both new fields must have at least 6 characters after
    /// trimming. The two new fields must then be equal as typed, so "abcdef " and "abcdef" pass the
    /// length check but fail the equality check.
    /// </summary>
    public void ComprobarCambioContrasenia()
    {
        if (! HuellaContrasenia(PassAnterior.text).Equals(PassActual))
        {
            TextoNotificacion.text = "Tu contraseña anterior no coincide";
            _viewManager.showPopUp(3);
        }else if(PassNueva.text.Trim().Length < 6 || PassConfirmar.text.Trim().Length < 6)
        {
            TextoNotificacion.text = "La contraseña debe tener al menos 6 caracteres";
            _viewManager.showPopUp(3);
        }else if (!PassNueva.text.Equals(PassConfirmar.text))
        {
            TextoNotificacion.text = "La nueva contraseña no coincide con la confirmación";
            _viewManager.showPopUp(3);
        }else
        {
            // Both passwords are sent the same way the login sends them, as Base64 of their UTF-8
            // bytes, together with the installer's key.
            ConsultaCambiaPass.ReemplazarCabecera("pContrasenaAnt", Convert.ToBase64String(Encoding.UTF8.GetBytes(PassAnterior.text)));
            ConsultaCambiaPass.ReemplazarCabecera("pContrasenaNva", Convert.ToBase64String(Encoding.UTF8.GetBytes(PassNueva.text)));
            ConsultaCambiaPass.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
            ConsultaCambiaPass.ConsultaHeadersPost();
            
        }
    }
    /// <summary>
    /// metodo que se llama cuando la API confirma el cambio de contraseña: guarda la nueva en local
    /// </summary>
    public void ContraseniaCambiada()
    {
        // Re-hashes the text still in PassNueva, so that field must not be cleared before this
        // handler runs. The fingerprint replaces PASS both in PlayerPrefs and in instalador.json.
        PassActual = HuellaContrasenia(PassNueva.text);
        logInInstalador.PASS = PassActual;
        PlayerPrefs.SetString("PasswordActual", PassActual);
        File.WriteAllText(Application.persistentDataPath + "/instalador.json", JsonUtility.ToJson(logInInstalador, true));
    }
    /// <summary>
    /// huella (PBKDF2 con la clave del instalador como sal) que se guarda en local en lugar de la contraseña
    /// </summary>
    string HuellaContrasenia(string pass)
    {
        return Convert.ToBase64String(System.Security.Cryptography.Rfc2898DeriveBytes.Pbkdf2(pass, Encoding.UTF8.GetBytes("Syrorel" + logInInstalador.USUCLAVE), 100000, System.Security.Cryptography.HashAlgorithmName.SHA256, 32));
    }
    /// <summary>
    /// metodo para consultar todas las instalaciones del instalador
    /// </summary>
    public void ConsultarCadaInstalacion()
    {
        // Sets the installer key before the request. Update later re-sends this same query without
        // touching its headers.
        ConsultaCadaInstalacion.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
        ConsultaCadaInstalacion.ConsultaConHeaders();
    }
    /// <summary>
    /// tokenizar la cadena que llega en el metodo ConsultarCadaInstalacion
    /// </summary>
    public void LlenarInstalaciones()
    {
        // The summary is also kept in resInst for VerPopUpInstalacion's product lookup.
        resInst = new InstalacionesClientes();
        resInst = JsonUtility.FromJson<InstalacionesClientes>(ConsultaCadaInstalacion.Resultado);
        int totalSolicitadas = 0;

        totalSolicitadas = resInst.PENDIENTES.Length + resInst.AGENDADAS.Length + resInst.RETRASADAS.Length;
        if (totalSolicitadas == 0)
        {
            TextoInstalacionesSolicitadas.text = string.Empty;
            TextoInstalacionesSolicitadas.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            TextoInstalacionesSolicitadas.text = totalSolicitadas.ToString();
            TextoInstalacionesSolicitadas.transform.parent.gameObject.SetActive(true);
        }
        if (resInst.CURSO.Length == 0)
        {
            TextoInstalacionesCurso.text = string.Empty;
            TextoInstalacionesCurso.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            TextoInstalacionesCurso.text = resInst.CURSO.Length.ToString();
            TextoInstalacionesCurso.transform.parent.gameObject.SetActive(true);
        }
        totalSolicitadas = resInst.CANCELADAS.Length + resInst.TERMINADAS.Length;
        if (totalSolicitadas == 0)
        {
            TextoInstalacionesTerminadas.text = string.Empty;
            TextoInstalacionesTerminadas.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            TextoInstalacionesTerminadas.text = totalSolicitadas.ToString();
            TextoInstalacionesTerminadas.transform.parent.gameObject.SetActive(true);
        }
    }

    public void ConsultarSolicitadas()
    {
        // The pending, scheduled and late query. Its reply is read by
        // ResultadoConsultaInstalacionesPEAGRE.
        ConsultaInstalacionesPEAGRE.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
        ConsultaInstalacionesPEAGRE.ConsultaConHeaders();
    }
    public void ConsultarEnCurso()
    {
        // The in-progress query. Its reply is read by ResultadoConsultaInstalacionesCU.
        ConsultaInstalacionesCU.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
        ConsultaInstalacionesCU.ConsultaConHeaders();
    }
    public void ConsultarTerminadas()
    {
        // The cancelled and finished query. Its reply is read by
        // ResultadoConsultaInstalacionesTECA.
        ConsultaInstalacionesTECA.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
        ConsultaInstalacionesTECA.ConsultaConHeaders();
    }
    //Referencia a pantalla instalaciones Solicitadas
    public Transform PadreInstalacionesSolicitadas, PadreInstalacionesEnCurso, PadreInstalacionesTerminadas;
    public GameObject PrefabPendientes,PrefabReagendada, PrefabAgendada,PrefabRetrasada, PrefabEnCurso, PrefabCancelada, PrefabTerminada;
    /// <summary>
    /// Section headers used as insertion points. For the requested list, index 0 is pending, 1
    /// scheduled, 2 rescheduled by the client and 3 late. For the finished list, 0 is cancelled and
    /// 1 finished. The arrays must keep at least that many entries.
    /// </summary>
    public Text[] LabelsInstalacionesSolicitadas, LabelsInstalacionesTerminadas;
    /// <summary>
    /// Set only by RecibirNotificacion and cleared by each list handler. The detail screen uses it
    /// to trim list screens from the back stack when it was opened from a push notification.
    /// </summary>
    bool abiertoDesdeNotificacion = false;
    /// <summary>
    /// lleenar lista de pantalla InstalacionesSolicitadas
    /// </summary>
    public void ResultadoConsultaInstalacionesPEAGRE()
    {
        abiertoDesdeNotificacion = false;
        // Only objects tagged Instancias are destroyed, so section labels and other children
        // survive. Destroy takes effect at the end of the frame, so the old rows are still present
        // while the new ones are added.
        LayoutElement[] LE = PadreInstalacionesSolicitadas.GetComponentsInChildren<LayoutElement>();
        for (int i = 0; i < LE.Length; i++)
        {
            if (LE[i].tag.Equals("Instancias"))
            {
                Destroy(LE[i].gameObject);
            }
        }
        InstalacionesClientes resInst;
        resInst = new InstalacionesClientes();
        resInst = JsonUtility.FromJson<InstalacionesClientes>(ConsultaInstalacionesPEAGRE.Resultado);
        GameObject instancia;
        for (int i = 0; i < resInst.PENDIENTES.Length; i++)
        {
            instancia = (GameObject)Instantiate(PrefabPendientes, PadreInstalacionesSolicitadas, false);
            // Each row is inserted directly under its section label. Later items therefore end up
            // above earlier ones: with A then B, B appears first.
            instancia.transform.SetSiblingIndex(LabelsInstalacionesSolicitadas[0].transform.GetSiblingIndex() + 1);
            string textoInstancia = resInst.PENDIENTES[i].DESCRIPCION;
            // Text longer than 30 characters is cut to its first 30 and followed by "...", giving
            // 33 characters on screen.
            if (textoInstancia.Length > 30)
            {
                textoInstancia = textoInstancia.Substring(0, 30) + "...";
            }
            instancia.GetComponentInChildren<Text>().text = textoInstancia;
            instancia.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador = resInst.PENDIENTES[i];
            instancia.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador.TipoInstalacion = 0;

        }
        GameObject instancia1;
        for (int i = 0; i < resInst.AGENDADAS.Length; i++)
        {
            // A scheduled item counts as rescheduled by the client (type 6) only when all three
            // hold. FECHAREAGENDA must not be blank. Its part before the first space must differ
            // from that of FECHAAGENDADA, so a new time on the same day is not enough. REAGENDO
            // must contain "CTE". Everything else is listed as scheduled (type 1).
            if (!string.IsNullOrEmpty(resInst.AGENDADAS[i].FECHAREAGENDA.Trim()) && !resInst.AGENDADAS[i].FECHAREAGENDA.Split(' ')[0].Equals(resInst.AGENDADAS[i].FECHAAGENDADA.Split(' ')[0]) && resInst.AGENDADAS[i].REAGENDO.Contains("CTE"))
            {
                instancia1 = (GameObject)Instantiate(PrefabReagendada, PadreInstalacionesSolicitadas, false);
                instancia1.transform.SetSiblingIndex(LabelsInstalacionesSolicitadas[2].transform.GetSiblingIndex() + 1);
                string textoInstancia1 = resInst.AGENDADAS[i].DESCRIPCION + " " + resInst.AGENDADAS[i].FECHAREAGENDA;
                if (textoInstancia1.Length > 30)
                {
                    textoInstancia1 = textoInstancia1.Substring(0, 30) + "...";
                }
                instancia1.GetComponentInChildren<Text>().text = textoInstancia1;
                instancia1.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador = resInst.AGENDADAS[i];
                instancia1.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador.TipoInstalacion = 6;
            }
            else
            {
                instancia1 = (GameObject)Instantiate(PrefabAgendada, PadreInstalacionesSolicitadas, false);
                instancia1.transform.SetSiblingIndex(LabelsInstalacionesSolicitadas[1].transform.GetSiblingIndex() + 1);
                string textoInstancia1 = resInst.AGENDADAS[i].DESCRIPCION + " " + resInst.AGENDADAS[i].FECHAAGENDADA;
                if (textoInstancia1.Length > 30)
                {
                    textoInstancia1 = textoInstancia1.Substring(0, 30) + "...";
                }
                instancia1.GetComponentInChildren<Text>().text = textoInstancia1;
                instancia1.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador = resInst.AGENDADAS[i];
                instancia1.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador.TipoInstalacion = 1;
            }
        }
        GameObject instancia2;
        for (int i = 0; i < resInst.RETRASADAS.Length; i++)
        {
            instancia2 = (GameObject)Instantiate(PrefabRetrasada, PadreInstalacionesSolicitadas, false);
            instancia2.transform.SetSiblingIndex(LabelsInstalacionesSolicitadas[3].transform.GetSiblingIndex() + 1);
            string textoInstancia2 = resInst.RETRASADAS[i].DESCRIPCION + " " + resInst.RETRASADAS[i].FECHAAGENDADA;
            if (textoInstancia2.Length > 30)
            {
                textoInstancia2 = textoInstancia2.Substring(0, 30) + "...";
            }
            instancia2.GetComponentInChildren<Text>().text = textoInstancia2;
            instancia2.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador = resInst.RETRASADAS[i];
            instancia2.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador.TipoInstalacion = 2;
        }
        if (resInst.PENDIENTES.Length + resInst.AGENDADAS.Length + resInst.RETRASADAS.Length == 0)
        {
            _viewManager.showPopUp(21);
        }
        else
        {
        _view.goToIndexNoMov(1);
        }
    }
    /// <summary>
    /// llenar lista de pantalla InstalacionesEnCurso
    /// </summary>
    public void ResultadoConsultaInstalacionesCU()
    {
        abiertoDesdeNotificacion = false;
        LayoutElement[] LE = PadreInstalacionesEnCurso.GetComponentsInChildren<LayoutElement>();
        for (int i = 0; i < LE.Length; i++)
        {
            if (LE[i].tag.Equals("Instancias"))
            {
                Destroy(LE[i].gameObject);
            }
        }
        InstalacionesClientes resInst;
        resInst = new InstalacionesClientes();
        resInst = JsonUtility.FromJson<InstalacionesClientes>(ConsultaInstalacionesCU.Resultado);
        for (int i = 0; i < resInst.CURSO.Length; i++)
        {
            GameObject instancia = (GameObject)Instantiate(PrefabEnCurso, PadreInstalacionesEnCurso, false);
            string textoInstancia = resInst.CURSO[i].DESCRIPCION + " " + resInst.CURSO[i].FECHAAGENDADA;
            if (textoInstancia.Length > 30)
            {
                textoInstancia = textoInstancia.Substring(0, 30) + "...";
            }
            instancia.GetComponentInChildren<Text>().text = textoInstancia;
            instancia.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador = resInst.CURSO[i];
            instancia.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador.TipoInstalacion = 3;
            // Removes the second Image component found in the new row's hierarchy, so in-progress
            // rows are drawn without that element.
            Destroy(instancia.GetComponentsInChildren<Image>()[1].gameObject);
        }
        if (resInst.CURSO.Length == 0)
        {
            _viewManager.showPopUp(21);
        }
        else
        {
        _view.goToIndexNoMov(2);
        }
    }
    /// <summary>
    /// llenar lista de pantalla InstalacionesTerminadas
    /// </summary>
    public void ResultadoConsultaInstalacionesTECA()
    {
        abiertoDesdeNotificacion = false;
        LayoutElement[] LE = PadreInstalacionesTerminadas.GetComponentsInChildren<LayoutElement>();
        for (int i = 0; i < LE.Length; i++)
        {
            if (LE[i].tag.Equals("Instancias"))
            {
                Destroy(LE[i].gameObject);
            }
        }
        InstalacionesClientes resInst;
        resInst = new InstalacionesClientes();
        resInst = JsonUtility.FromJson<InstalacionesClientes>(ConsultaInstalacionesTECA.Resultado);
        for (int i = 0; i < resInst.CANCELADAS.Length; i++)
        {
            GameObject instancia = (GameObject)Instantiate(PrefabCancelada, PadreInstalacionesTerminadas, false);
            instancia.transform.SetSiblingIndex(LabelsInstalacionesTerminadas[0].transform.GetSiblingIndex() + 1);
            string textoInstancia = resInst.CANCELADAS[i].DESCRIPCION;
            if (textoInstancia.Length > 30)
            {
                textoInstancia = textoInstancia.Substring(0, 30) + "...";
            }
            instancia.GetComponentInChildren<Text>().text = textoInstancia;
            instancia.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador = resInst.CANCELADAS[i];
            instancia.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador.TipoInstalacion = 4;
        }
        for (int i = 0; i < resInst.TERMINADAS.Length; i++)
        {
            GameObject instancia = (GameObject)Instantiate(PrefabTerminada, PadreInstalacionesTerminadas, false);
            instancia.transform.SetSiblingIndex(LabelsInstalacionesTerminadas[1].transform.GetSiblingIndex() + 1);
            string textoInstancia = resInst.TERMINADAS[i].DESCRIPCION + " " + resInst.TERMINADAS[i].FECHAAGENDADA;
            if (textoInstancia.Length > 30)
            {
                textoInstancia = textoInstancia.Substring(0, 30) + "...";
            }
            instancia.GetComponentInChildren<Text>().text = textoInstancia;
            instancia.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador = resInst.TERMINADAS[i];
            instancia.GetComponent<InstanciasInstalaciones>().arregloInstalacionInstalador.TipoInstalacion = 5;
        }
        if (resInst.CANCELADAS.Length + resInst.TERMINADAS.Length == 0)
        {
            _viewManager.showPopUp(21);
        }
        else
        {
            _view.goToIndexNoMov(3);
        }
    }

    //Variables que hacen referencia a la pantalla de instalaciones ("instalacionPediente.json")
    public Color ColorPendiente, ColorAgendado, ColorRetrasado, ColorEnCurso, ColorTerminado, colorReagendado;
    /// <summary>
    /// Kept as the raw text from COORDENADAS, or "0" when unusable. They are shared by the map
    /// coroutine and AbrirUbicacion, so whichever screen last set them decides which place both
    /// show.
    /// </summary>
    string LongitudInstalacion, LatitudInstalacion;
    public Text Titulo, TextoFechaAgenda, NombreContactoInstalador, LabelDireccion;
    public Image BarraSuperior;
    public GameObject ObjetoCargandoImagen;
    Texture2D ImagenMapa;
    public RawImage ImagenMapaInstalacion;
    public LayoutElement PadreProductos, BotonAsignarFecha, BotonReagendar, BotonIniciarInsalacion, BotonPDF, BotonAgregarFotos, BotonTerminarInstalacion, BotonVerFotos, BotonCancelar, BotonEliminar, botonPoponerNuevaFecha, botonAceptarFechaPropuesta;
    public GameObject PrefabProducto, PrefabDocumento;
    [Header("Variables de referencia a pantalla de Instalaciones")]
    public ArregloInstalacionesInstalador InstalacionSeleccionada,instalacionSeleccionadaPopUp;
    /// <summary>
    /// Refills the detail screen from the current InstalacionSeleccionada. It restarts the map
    /// download, sets title, colours and buttons by TipoInstalacion, rebuilds the product and
    /// document rows, and opens view 9 unless it is already showing.
    /// </summary>
    public void LlenarCampos()
    {

        ObjetoCargandoImagen.SetActive(true);
        string[] coordenadas = InstalacionSeleccionada.COORDENADAS.Split(',');
        if (coordenadas.Length < 2)
        {
            LongitudInstalacion = "0";
            LatitudInstalacion = "0";
        }
        else
        {
            LongitudInstalacion = coordenadas[0];
            LatitudInstalacion = coordenadas[1];
        }
        
        StopAllCoroutines();
        intentosDescargaMapa = 0;
        labelCargandoImagen.text = "Cargando imágen...";
        StartCoroutine("RutinaDescargaMapaGoogle");


        TextoFechaAgenda.gameObject.SetActive(true);
        // A type outside 0–6 matches no case, leaving titles and buttons as they were from the
        // previous installation.
        switch (InstalacionSeleccionada.TipoInstalacion)
        {
            case 0:
                Titulo.text = InstalacionSeleccionada.DESCRIPCION;
                Titulo.color = ColorPendiente;
                TextoFechaAgenda.text = string.Empty;
                TextoFechaAgenda.gameObject.SetActive(false);
                BarraSuperior.color = ColorPendiente;
                NombreContactoInstalador.text = InstalacionSeleccionada.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(true);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 1:
                Titulo.text = InstalacionSeleccionada.DESCRIPCION;
                Titulo.color = ColorAgendado;
                TextoFechaAgenda.text = InstalacionSeleccionada.FECHAAGENDADA;
                BarraSuperior.color = ColorAgendado;
                TextoFechaAgenda.gameObject.SetActive(true);
                NombreContactoInstalador.text = InstalacionSeleccionada.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(true);
                BotonIniciarInsalacion.gameObject.SetActive(true);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 2:
                Titulo.text = InstalacionSeleccionada.DESCRIPCION;
                Titulo.color = ColorRetrasado;
                TextoFechaAgenda.text = InstalacionSeleccionada.FECHAAGENDADA;
                BarraSuperior.color = ColorRetrasado;
                TextoFechaAgenda.gameObject.SetActive(true);
                NombreContactoInstalador.text = InstalacionSeleccionada.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(true);
                BotonIniciarInsalacion.gameObject.SetActive(true);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 3:
                Titulo.text = InstalacionSeleccionada.DESCRIPCION;
                Titulo.color = ColorEnCurso;
                TextoFechaAgenda.text = InstalacionSeleccionada.FECHAAGENDADA;
                BarraSuperior.color = ColorEnCurso;
                TextoFechaAgenda.gameObject.SetActive(false);
                NombreContactoInstalador.text = InstalacionSeleccionada.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(true);
                BotonTerminarInstalacion.gameObject.SetActive(true);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                // For an installation in progress, its evidence is split into pending and
                // authorised photos, and the authorised ones start downloading.
                MostrarFotosPendientes(InstalacionSeleccionada.EVIDENCIA);
                break;
            case 4:
                Titulo.text = InstalacionSeleccionada.DESCRIPCION;
                Titulo.color = ColorRetrasado;
                TextoFechaAgenda.text = InstalacionSeleccionada.FECHAAGENDADA;
                BarraSuperior.color = ColorRetrasado;
                TextoFechaAgenda.gameObject.SetActive(false);
                NombreContactoInstalador.text = InstalacionSeleccionada.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(true);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 5:
                Titulo.text = InstalacionSeleccionada.DESCRIPCION;
                Titulo.color = ColorTerminado;
                TextoFechaAgenda.text = InstalacionSeleccionada.FECHAAGENDADA;
                BarraSuperior.color = ColorTerminado;
                TextoFechaAgenda.gameObject.SetActive(true);
                NombreContactoInstalador.text = InstalacionSeleccionada.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(true);
                BotonCancelar.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(true);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            // In this overload, type 6 stays on the detail screen, showing the client's proposed
            // date with the propose and accept buttons. The other overload opens pop-up 18
            // instead.
            case 6:
                _view.BotonAtras.gameObject.SetActive(true);
                Titulo.text = InstalacionSeleccionada.DESCRIPCION;
                Titulo.color = colorReagendado;
                TextoFechaAgenda.text = InstalacionSeleccionada.FECHAREAGENDA;
                BarraSuperior.color = colorReagendado;
                TextoFechaAgenda.gameObject.SetActive(true);
                NombreContactoInstalador.text = InstalacionSeleccionada.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionSeleccionada.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(true);
                botonAceptarFechaPropuesta.gameObject.SetActive(true);
                break;
        }

        // Every Text under the product area's parent is destroyed, which removes both the product
        // rows and the document labels left from the last installation.
        Text[] ListaDestruir;
        //Destruir productos e instalaciones agendadas anteriormente
        ListaDestruir = PadreProductos.transform.parent.GetComponentsInChildren<Text>();

        for (int i = 0; i < ListaDestruir.Length; i++)
        {
            Destroy(ListaDestruir[i].gameObject);
        }
        GameObject InstanciaProducto = null;
        for (int i = 0; i < InstalacionSeleccionada.PRODUCTOS.Length; i++)
        {
            //producto
            InstanciaProducto = (GameObject)Instantiate(PrefabProducto, PadreProductos.GetComponentInChildren<VerticalLayoutGroup>().transform, false);
            InstanciaProducto.GetComponent<Text>().text = InstalacionSeleccionada.PRODUCTOS[i].ARTNUM_NOMBRE.ToString();
            if (!string.IsNullOrEmpty(InstalacionSeleccionada.PRODUCTOS[i].DOCUMENTO))
            {
                GameObject InstanciaDocumento;
                InstanciaDocumento = (GameObject)Instantiate(PrefabDocumento, PadreProductos.transform.parent, false);
                // Just after Instantiate the new document is the last child. If the parent held n
                // children before, the last one's index is n, so n - 1 moves the document just
                // above the child that was last before it was added.
                InstanciaDocumento.transform.SetSiblingIndex(PadreProductos.transform.parent.GetChild(PadreProductos.transform.parent.childCount - 1).GetSiblingIndex()-1);
                InstanciaDocumento.GetComponent<Text>().text = InstalacionSeleccionada.PRODUCTOS[i].DOCUMENTO;
            }
        }
        // Product height here is 60 per product; for example, four products give 240.
        PadreProductos.preferredHeight = 60 * InstalacionSeleccionada.PRODUCTOS.Length;
        if (_view.activeView != 9)
        {
        _view.goToIndex2Screens(9);
        }
    }
    /// <summary>
    /// Same screen fill, but for a record passed in, which also becomes InstalacionSeleccionada.
    /// Callers are the calendar-independent paths: RecargarInstalacion and the notification
    /// handler. Unlike the no-argument version, it also resets the scroll position and trims the
    /// back stack.
    /// </summary>
    public void LlenarCampos(ArregloInstalacionesInstalador InstalacionObjetivo)
    {
        //tipo 0=solicitadas pedientes, 1=solicitadas agendadas, 2= solicitadas retrasadas, 3=en curso, 4=terminadas canceladas, 5=termindas terminadas
        ObjetoCargandoImagen.SetActive(true);
        InstalacionSeleccionada = InstalacionObjetivo;

        string[] coordenadas = InstalacionSeleccionada.COORDENADAS.Split(',');
        LongitudInstalacion = coordenadas.Length < 2 ? "0" : coordenadas[0];
        LatitudInstalacion = coordenadas.Length < 2 ? "0" : coordenadas[1];
        StopAllCoroutines();
        intentosDescargaMapa = 0;
        labelCargandoImagen.text = "Cargando imágen...";
        StartCoroutine("RutinaDescargaMapaGoogle");
        TextoFechaAgenda.gameObject.SetActive(true);
        switch (InstalacionObjetivo.TipoInstalacion)
        {
            case 0:
                Titulo.text = InstalacionObjetivo.DESCRIPCION;
                Titulo.color = ColorPendiente;
                TextoFechaAgenda.text = string.Empty;
                TextoFechaAgenda.gameObject.SetActive(false);
                BarraSuperior.color = ColorPendiente;
                NombreContactoInstalador.text = InstalacionObjetivo.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(true);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 1:
                Titulo.text = InstalacionObjetivo.DESCRIPCION;
                Titulo.color = ColorAgendado;
                TextoFechaAgenda.text = InstalacionObjetivo.FECHAAGENDADA;
                BarraSuperior.color = ColorAgendado;
                NombreContactoInstalador.text = InstalacionObjetivo.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(true);
                BotonIniciarInsalacion.gameObject.SetActive(true);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 2:
                Titulo.text = InstalacionObjetivo.DESCRIPCION;
                Titulo.color = ColorRetrasado;
                TextoFechaAgenda.text = InstalacionObjetivo.FECHAAGENDADA;
                BarraSuperior.color = ColorRetrasado;
                NombreContactoInstalador.text = InstalacionObjetivo.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(true);
                BotonIniciarInsalacion.gameObject.SetActive(true);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 3:
                Titulo.text = InstalacionObjetivo.DESCRIPCION;
                Titulo.color = ColorEnCurso;
                TextoFechaAgenda.text = InstalacionObjetivo.FECHAAGENDADA;
                BarraSuperior.color = ColorEnCurso;
                NombreContactoInstalador.text = InstalacionObjetivo.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(true);
                BotonTerminarInstalacion.gameObject.SetActive(true);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 4:
                Titulo.text = InstalacionObjetivo.DESCRIPCION;
                Titulo.color = ColorRetrasado;
                TextoFechaAgenda.text = InstalacionObjetivo.FECHAAGENDADA;
                BarraSuperior.color = ColorRetrasado;
                NombreContactoInstalador.text = InstalacionObjetivo.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(true);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case 5:
                Titulo.text = InstalacionObjetivo.DESCRIPCION;
                Titulo.color = ColorTerminado;
                TextoFechaAgenda.text = InstalacionObjetivo.FECHAAGENDADA;
                BarraSuperior.color = ColorTerminado;
                NombreContactoInstalador.text = InstalacionObjetivo.CLIENTE[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonAsignarFecha.gameObject.SetActive(false);
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonPDF.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                BotonVerFotos.gameObject.SetActive(true);
                BotonCancelar.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(true);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            // Type 6 only fills the proposed-date pop-up (18) and returns. Products, scroll
            // position and navigation are left untouched.
            case 6:
                LabelFechaPropuesta.text = InstalacionObjetivo.FECHAREAGENDA;
                LabelNombreCliente.text = InstalacionObjetivo.CLIENTE[0].NOMBRE;
                _viewManager.showPopUp(18);
                botonPoponerNuevaFecha.gameObject.SetActive(true);
                botonAceptarFechaPropuesta.gameObject.SetActive(true);
                return;
        }
        // This overload sets minHeight at 75 per product, so three products reserve 225.
        PadreProductos.GetComponent<LayoutElement>().minHeight = 75 * InstalacionObjetivo.PRODUCTOS.Length;
        Text[] ListaDestruir;
        //Destruir productos e instalaciones agendadas anteriormente
        ListaDestruir = PadreProductos.transform.parent.GetComponentsInChildren<Text>();

        for (int i = 0; i < ListaDestruir.Length; i++)
        {
            Destroy(ListaDestruir[i].gameObject);
        }
        GameObject InstanciaProducto = null;
        for (int i = 0; i < InstalacionObjetivo.PRODUCTOS.Length; i++)
        {
            //producto
            InstanciaProducto = (GameObject)Instantiate(PrefabProducto, PadreProductos.GetComponentInChildren<VerticalLayoutGroup>().transform, false);
            // When ARTNUM_NOMBRE is empty the product's TIPO_NOMBRE is shown instead, so a row is
            // never blank while a type name exists.
            InstanciaProducto.GetComponent<Text>().text = string.IsNullOrEmpty(InstalacionObjetivo.PRODUCTOS[i].ARTNUM_NOMBRE) ? InstalacionObjetivo.PRODUCTOS[i].TIPO_NOMBRE : InstalacionObjetivo.PRODUCTOS[i].ARTNUM_NOMBRE;
            if (!string.IsNullOrEmpty(InstalacionObjetivo.PRODUCTOS[i].DOCUMENTO))
            {
                GameObject InstanciaDocumento;
                InstanciaDocumento = (GameObject)Instantiate(PrefabDocumento, PadreProductos.transform.parent, false);
                InstanciaDocumento.transform.SetSiblingIndex(PadreProductos.transform.parent.GetChild(PadreProductos.transform.parent.childCount - 1).GetSiblingIndex() - 1);
                InstanciaDocumento.GetComponent<Text>().text = InstalacionObjetivo.PRODUCTOS[i].DOCUMENTO;
            }
        }
        // Scrolls the detail view back to the top, so a new installation never opens at the
        // previous scroll offset.
        _view.childrenViews[9].GetComponentInChildren<ScrollRect>().verticalNormalizedPosition = 1;
        if (_view.activeView != 9)
        {
            _view.goToIndex2Screens(9);
            // Opened from a notification, list views 1–3 are dropped from the back stack, so back
            // does not return to a list that was never shown. When view 9 was already active the
            // same views are dropped on every refill.
            if (abiertoDesdeNotificacion)
            {
                if (_view.PantallasAtras.Contains(1))
                {
                    _view.PantallasAtras.Remove(1);
                }
                if (_view.PantallasAtras.Contains(2))
                {
                    _view.PantallasAtras.Remove(2);
                }
                if (_view.PantallasAtras.Contains(3))
                {
                    _view.PantallasAtras.Remove(3);
                }
            }
        }
        else
        {
            if (_view.PantallasAtras.Contains(1))
            {
                _view.PantallasAtras.Remove(1);
            }
            if (_view.PantallasAtras.Contains(2))
            {
                _view.PantallasAtras.Remove(2);
            }
            if (_view.PantallasAtras.Contains(3))
            {
                _view.PantallasAtras.Remove(3);
            }
        }
    }
    //Sobrecargmos el metodo, el tipo es mas complejo pero se usa para los casos en donde no viene de alguna pantalla de instalaciones solicitadas, como en notificacion
    public void LlenarCampos(ScriptInstalaciones.EnumEstadoInstalacion TipoInstalacion, ArregloInstalaciones InstalacionObjetivo)
    {
        //Conf Mapa de google
        string[] coordenadas = InstalacionObjetivo.COORDENADAS.Split(',');
        LongitudInstalacion = coordenadas.Length < 2 ? "0" : coordenadas[0];
        LatitudInstalacion = coordenadas.Length < 2 ? "0" : coordenadas[1];
        // Starts the map download through DescargarMapa, which also stops any other coroutine on
        // this component.
        DescargarMapa();
        Id_InstalacionActiva = InstalacionObjetivo.INSTALACION_ID.ToString();
        TextoFechaAgenda.gameObject.SetActive(true);
        switch (TipoInstalacion)
        {
            case ScriptInstalaciones.EnumEstadoInstalacion.Pendiente:
                Titulo.text = "Instalación no agendada";
                Titulo.color = ColorPendiente;
                TextoFechaAgenda.text = string.Empty;
                BarraSuperior.color = ColorPendiente;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonReagendar.gameObject.SetActive(true);
                BotonIniciarInsalacion.gameObject.SetActive(false);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);

                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case ScriptInstalaciones.EnumEstadoInstalacion.Agendada:
                Titulo.text = "Instalación agendada";
                Titulo.color = ColorAgendado;
                // Slashes in the date become " - ", and the hour text is a fixed suffix. A stored
                // "dd/MM/yyyy" date therefore shows as "Fecha dd - MM - yyyy  Hora 00:00".
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorAgendado;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonReagendar.gameObject.SetActive(true);
                BotonIniciarInsalacion.gameObject.SetActive(true);
                BotonAgregarFotos.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);

                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case ScriptInstalaciones.EnumEstadoInstalacion.Retrasada:
                Titulo.text = "Instalación retrasada";
                Titulo.color = ColorRetrasado;
                TextoFechaAgenda.text ="Fecha "+ InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorRetrasado;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonReagendar.gameObject.SetActive(true);
                BotonIniciarInsalacion.gameObject.SetActive(true);
                BotonAgregarFotos.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);

                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case ScriptInstalaciones.EnumEstadoInstalacion.EnCurso:
                Titulo.text = "Instalación en curso";
                Titulo.color = ColorEnCurso;
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorEnCurso;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);

                BotonAgregarFotos.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(false);
                BotonCancelar.gameObject.SetActive(true);
                BotonAgregarFotos.gameObject.SetActive(true);
                BotonTerminarInstalacion.gameObject.SetActive(true);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                MostrarFotosPendientes(InstalacionObjetivo.EVIDENCIA);
                break;
            case ScriptInstalaciones.EnumEstadoInstalacion.Terminada:
                Titulo.text = "Instalación terminada";
                Titulo.color = ColorTerminado;
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorTerminado;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);

                BotonAgregarFotos.gameObject.SetActive(true);
                BotonEliminar.gameObject.SetActive(true);
                BotonCancelar.gameObject.SetActive(false);


                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
            case ScriptInstalaciones.EnumEstadoInstalacion.Cancelada:
                Titulo.text = "Instalación cancelada";
                Titulo.color = ColorRetrasado;
                TextoFechaAgenda.text = "Fecha " + InstalacionObjetivo.FECHAAGENDADA.Replace("/", " - ") + "  Hora 00:00";
                BarraSuperior.color = ColorRetrasado;
                NombreContactoInstalador.text = InstalacionObjetivo.INSTALADOR[0].NOMBRE;
                LabelDireccion.text = InstalacionObjetivo.DIRECCION;
                BotonReagendar.gameObject.SetActive(false);
                BotonIniciarInsalacion.gameObject.SetActive(false);

                BotonAgregarFotos.gameObject.SetActive(false);
                BotonEliminar.gameObject.SetActive(true);
                BotonCancelar.gameObject.SetActive(false);

                BotonAgregarFotos.gameObject.SetActive(false);
                BotonTerminarInstalacion.gameObject.SetActive(false);
                botonPoponerNuevaFecha.gameObject.SetActive(false);
                botonAceptarFechaPropuesta.gameObject.SetActive(false);
                break;
        }
        Text[] ListaDestruir;
        //Destruir productos e instalaciones agendadas anteriormente
        ListaDestruir = PadreProductos.transform.parent.GetComponentsInChildren<Text>();

        for (int i = 0; i < ListaDestruir.Length; i++)
        {
            Destroy(ListaDestruir[i].gameObject);
        }
        GameObject InstanciaProducto = null;
        for (int i = 0; i < InstalacionObjetivo.PRODUCTOS.Length; i++)
        {
            //producto
            InstanciaProducto = (GameObject)Instantiate(PrefabProducto, PadreProductos.GetComponentInChildren<VerticalLayoutGroup>().transform, false);
            InstanciaProducto.GetComponent<Text>().text = InstalacionObjetivo.PRODUCTOS[i].ARTNUM.ToString();
            if (!string.IsNullOrEmpty(InstalacionObjetivo.PRODUCTOS[i].DOCUMENTO))
            {
                GameObject InstanciaDocumento;
                InstanciaDocumento = (GameObject)Instantiate(PrefabDocumento, PadreProductos.transform.parent, false);
                InstanciaDocumento.transform.SetSiblingIndex(PadreProductos.transform.parent.GetChild(PadreProductos.transform.parent.childCount - 1).GetSiblingIndex() - 1);
                InstanciaDocumento.GetComponent<Text>().text = InstalacionObjetivo.PRODUCTOS[i].DOCUMENTO;
            }
        }
        PadreProductos.preferredHeight = 60 * InstalacionObjetivo.PRODUCTOS.Length;
        // The phone kept here comes from INSTALADOR[0], unlike MarcarCliente, which dials
        // CLIENTE[0].
        NumeroTelefonico = InstalacionObjetivo.INSTALADOR[0].TELEFONO;
        _view.goToIndex2Screens(9);
    }

    public void AbrirUbicacion()
    {
        // Opens a Google Maps query with the two coordinate parts in the order they were stored.
        // When the coordinates were unusable this points at "0,0".
        Application.OpenURL("https://www.google.com.mx/maps/?q=loc:" + LongitudInstalacion + "," + LatitudInstalacion);
    }
    public void MarcarCliente()
    {
        Application.OpenURL("tel://" + InstalacionSeleccionada.CLIENTE[0].TELEFONO.Trim().Replace(" ", string.Empty));
    }
    /// <summary>
    /// Cancels every coroutine on this component, resets the retry count and restarts the static
    /// map download for the current coordinates.
    /// </summary>
    public void DescargarMapa()
    {
        StopAllCoroutines();
        intentosDescargaMapa = 0;
        labelCargandoImagen.text = "Cargando imágen...";
        StartCoroutine("RutinaDescargaMapaGoogle");
        Debug.Log("quiere descargar mapa");
    }
    public Text labelCargandoImagen;
    public Text LabelFechaPropuesta, LabelNombreCliente;
    /// <summary>
    /// Downloads a 512x512 static Google map at zoom 18 with a red marker on the stored
    /// coordinates. On success the same texture is shown on both the detail screen and the calendar
    /// pop-up, and both loading indicators are hidden. On failure it starts itself again.
    /// intentosDescargaMapa goes 1, 2 … 10 after each failure, so the tenth failed attempt stops
    /// and shows the error text instead.
    /// </summary>
    IEnumerator RutinaDescargaMapaGoogle()
    {
        Debug.Log("https://maps.googleapis.com/maps/api/staticmap?center=" + LongitudInstalacion + "," + LatitudInstalacion + "&zoom=18&size=512x512&markers=color:red|" + LongitudInstalacion + "," + LatitudInstalacion);
        UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequest.GetTexture("https://maps.googleapis.com/maps/api/staticmap?center=" + LongitudInstalacion + "," + LatitudInstalacion + "&zoom=18&size=512x512&markers=color:red|" + LongitudInstalacion + "," + LatitudInstalacion);
        yield return www.Send();
        bool cargadoCorrectamente = false;
        if (!www.isError)
        {
            ObjetoCargandoImagen.SetActive(false);
            ObjetoCargandoImagenPopUp.SetActive(false);
            ImagenMapa = ((UnityEngine.Networking.DownloadHandlerTexture)www.downloadHandler).texture;
            ImagenMapaInstalacion.texture = ImagenMapa;
            imagenGooglePopUp.texture = ImagenMapa;
            cargadoCorrectamente = true;
        }
        else
        {
            Debug.Log(www.error);
        }
        Debug.Log(www.downloadHandler.text);
        // The request is disposed after the texture is taken. The RawImages keep the Texture2D
        // reference taken from the handler.
        www.Dispose();
        if (!cargadoCorrectamente)
        {
            intentosDescargaMapa++;
            if (intentosDescargaMapa < 10)
            {
                StartCoroutine("RutinaDescargaMapaGoogle");
            }
            else
            {
                labelCargandoImagen.text = "Hubo un error al cargar la imágen, presiona aquí para ver la ubicación";
            }
        }
    }
    /// <summary>
    /// Static, so the count is shared by every instance of this component and persists across scene
    /// loads. Each method that starts the coroutine resets it to 0 first.
    /// </summary>
    private static int intentosDescargaMapa = 0;

    #region pantalla popUpInstalador
    //Variables para referenciar la pantalla del popup
    public Text FechaAgendadaPopUp, NombreInstaladorPopUp;
    public VerticalLayoutGroup PadreProductosPopUp;
    public RectTransform PadrePopUpDocumentos;
    public RawImage imagenGooglePopUp;
    public GameObject ObjetoCargandoImagenPopUp;
    #endregion

    #region pantalla escogerNuevaFecha
    public InputField campoEntradaHora,campoEntradaMinutos;
    public ScrollController scrollHora,scrollMinuto;
    /// <summary>
    /// Text that is not an integer, or is above 23, is reset to "12". For example, "7" stays, while
    /// "24" or "ab" become "12".
    /// </summary>
    public void ArreglarFormatosHoras(InputField inputHoras)
    {
        if (!int.TryParse(inputHoras.text, out int horas) || horas > 23)
        {
            inputHoras.text = "12";
        }
    }
    /// <summary>
    /// Text that is not an integer, or is above 59, is reset to "00". For example, "45" stays,
    /// while "75" becomes "00".
    /// </summary>
    public void ArreglarFormatosMinutos(InputField inputMinutos)
    {
        if (!int.TryParse(inputMinutos.text, out int minutos) || minutos > 59)
        {
            inputMinutos.text = "00";
        }
    }
    #endregion

    #region pantalla cancelarInstalacion
    public InputField CampoComentarios;
    #endregion

    #region pantalla FotosHechas
    [Header("Variables de pantalla Fotos")]
    public ConsultasAPI ConsultaSubirFotos;
    /// <summary>
    /// Set true in Start and read by the VerFoto methods. While true, tapping an empty slot opens
    /// the camera instead of the preview.
    /// </summary>
    bool PuedeTomarFotos;
    public Texture2D TexturaDefault;
    public List<ArregloEvidencias> Evidencias, EvidenciasAceptadas;
    /// <summary>
    /// Position of the photo shown in the preview pop-ups. Set by the VerFoto methods, moved by the
    /// MostrarOtraFoto methods, and used by EliminarDeterminadaFoto as an index into
    /// FotosGuardadas.
    /// </summary>
    int IndiceFoto;
    public RawImage ImagenPreview;
    public RawImage[] ImagenesAceptadas, ImagenesDuranteInstalacion, ImagenesDespuesInstalacion;
    public Button[] BotonBorrarAceptadas, BotonBorrarDurantes, BotonBorrarDespeus;
    PluginImagenes.ManagerFotos ManejaFotos;
    public Button BotonAvanzarFoto, BotonAtrasFoto;
    /// <summary>
    /// Upload cursor: IndiceFotoSubida is the next file within a moment, and IndiceTipoFotoSubiendo
    /// is the moment (0 before, 1 during, 2 after). IndiceTipoFotosCapturando selects which gallery
    /// the shared camera and preview methods act on.
    /// </summary>
    public int IndiceFotoSubida, IndiceTipoFotosCapturando, IndiceTipoFotoSubiendo;
    byte[] ArregloImagen;
    
    #endregion

    #region pantalla Descargar Fotos
    [Header("Variables de descarga Fotos")]
    public ConsultasAPI ConsultaDescargaFoto;
    public RawImage ImagenPreviewDescargadas;
    public RawImage[] DescargadasAntes, DescargadasDurante, DescargadasDespues;
    public Button BotonAvanzarFotoDescargada, BotonAtrasFotoDescargada;
    Texture2D TexturaPivote;
    /// <summary>
    /// Index into InstalacionSeleccionada.EVIDENCIA of the photo being downloaded. It is advanced
    /// by FotoDescargada, whether the photo loaded or was skipped.
    /// </summary>
    int DescargaActual;
    public Texture2D[] arregloFotosAntes, arregloFotosDurante, arregloFotosDespues;
    #endregion

    #region pantalla reagendarFecha

    [Header("Referencias a PoUp de reagenda")]
    public Text textoFechaPopUpReagenda, texxtoNombrePopUpReagenda;
    [Header("Referencias a padres de instancias")]
    public Transform PadrePEAGRE, PadreCU, PadreTECA;
    [Header("Referencias a instancias")]
    public GameObject BotonPendiente, BotonAgendada, BotonRetrasada;

    #endregion

    #region paginaVariablesConsultas
    [Header("Variables de descarga Fotos")]
    public ConsultasAPI ConsultaIDCliente;
    #endregion

    #region reutilizado
        #region cabecerasExcluyentes
        [Header("Referencia a Funcionalidades")]
        public ConsultasAPI ConsultaAgendar, ConsultaReagendar, ConsultaCancelar, ConsultaIniciar, ConsultaTerminar, consultaAceptar, consultaEliminar;
        /// <summary>
        /// Sends acceptance of the client's proposed date and prepares the notification text and
        /// its "AG" data. The client device query only gets its contact header here;
        /// NotificacionAgendar or NotificacionAceptar actually starts it.
        /// </summary>
        public void AceptarNuevaFecha()
        {
            consultaAceptar.ReemplazarCabecera("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString());
            consultaAceptar.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
            consultaAceptar.ConsultaHeadersPost();
            MensajePendiente = NombreCompletoInstalador + " ha aceptado la fecha propuesta";
            datosAdicionalesPendientes = "\"id\": \"" + InstalacionSeleccionada.INSTALACION_ID.ToString() + "\", \"tipo\" : \"AG\" ";
            ConsultaIDCliente.ReemplazarCabecera("pContacto_id", InstalacionSeleccionada.CLIENTE[0].CONTACTO_ID);
        }
        /// <summary>
        /// Type 0 (pending) goes to the scheduling query; every other type goes to the rescheduling
        /// query, which also carries the installer key. Both build pFecha the same way and leave
        /// the device query to be started by a notification method.
        /// </summary>
        public void AgendarOReagendar(Calendario calendario)
        {
            if (InstalacionSeleccionada.TipoInstalacion == 0)
            {
            // pFecha is "dd/MM/yyyy HH:mm:00" built from the scroll positions. Hour index i shows
            // as i + 1, padded when i < 9, and index 23 or more becomes "00": index 8 gives "09",
            // 9 gives "10", 23 gives "00". Minute index m is padded below 10 and 60 is capped to
            // 59: 5 gives "05".
            ConsultaAgendar.ReemplazarCabecera("pFecha", calendario.FechaSeleccionada.ToString("dd/MM/yyyy") + " " + ((scrollHora.IndiceHijoActivo < 9 || scrollHora.IndiceHijoActivo >= 23) ? "0" : string.Empty) + ((scrollHora.IndiceHijoActivo >= 23) ? 0 : scrollHora.IndiceHijoActivo + 1) + ":" + ((scrollMinuto.IndiceHijoActivo < 10) ? "0" : string.Empty) + ((scrollMinuto.IndiceHijoActivo == 60) ? 59 : scrollMinuto.IndiceHijoActivo) + ":00");
            ConsultaAgendar.ReemplazarCabecera("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString());
            ConsultaAgendar.ConsultaHeadersPost();
            MensajePendiente = NombreCompletoInstalador + " ha agendado tu instalación pendiente";
            datosAdicionalesPendientes = "\"id\": \"" + InstalacionSeleccionada.INSTALACION_ID.ToString() + "\", \"tipo\" : \"AG\" ";
            ConsultaIDCliente.ReemplazarCabecera("pContacto_id", InstalacionSeleccionada.CLIENTE[0].CONTACTO_ID);
        }
            else
            {
                ConsultaReagendar.ReemplazarCabecera("pFecha", calendario.FechaSeleccionada.ToString("dd/MM/yyyy") + " " + ((scrollHora.IndiceHijoActivo < 9 || scrollHora.IndiceHijoActivo >= 23) ? "0" : string.Empty) + ((scrollHora.IndiceHijoActivo >= 23) ? 0 : scrollHora.IndiceHijoActivo + 1) + ":" + ((scrollMinuto.IndiceHijoActivo < 10) ? "0" : string.Empty) + ((scrollMinuto.IndiceHijoActivo == 60) ? 59 : scrollMinuto.IndiceHijoActivo) + ":00");
                ConsultaReagendar.ReemplazarCabecera("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString());
                ConsultaReagendar.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
                ConsultaReagendar.ConsultaHeadersPost();
                MensajePendiente = NombreCompletoInstalador + " ha reagendado tu instalación";
                datosAdicionalesPendientes = "\"id\": \"" + InstalacionSeleccionada.INSTALACION_ID.ToString() + "\", \"tipo\" : \"AG\" ";
                ConsultaIDCliente.ReemplazarCabecera("pContacto_id", InstalacionSeleccionada.CLIENTE[0].CONTACTO_ID);
            }
        }
        /// <summary>
        /// Writes the confirmation text and then starts the device query, whose reply lets
        /// EnviarNotificacion send the message prepared earlier.
        /// </summary>
        public void NotificacionAceptar(Text textoNotificacion)
        {
            textoNotificacion.text = "Se ha reagendado la instalación: " + InstalacionSeleccionada.DESCRIPCION;
            ConsultaIDCliente.ConsultaConHeaders();
        }
        public void NotificacionAgendar(Text textoNotificacion)
        {
            // The wording depends on whether the selection is a client-proposed date (type 6) or a
            // date the installer proposed.
            textoNotificacion.text = (InstalacionSeleccionada.TipoInstalacion == 6 ? "Se ha aceptado la fecha propuesta por el cliente de la instalación: \n":"Se ha enviado la propuesta de fecha de la instalación ") + InstalacionSeleccionada.DESCRIPCION;
            ConsultaIDCliente.ConsultaConHeaders();
        }
        /// <summary>
        /// Cancels with the typed comment as pMotivo. Unlike scheduling, the client device query is
        /// started here at once, so the notification follows without a separate notification call.
        /// </summary>
        public void CancelarInstalacion()
        {
            ConsultaCancelar.ReemplazarCabecera("pMotivo", CampoComentarios.text);
            ConsultaCancelar.ReemplazarCabecera("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString());
            ConsultaCancelar.ConsultaHeadersPost();
            MensajePendiente = NombreCompletoInstalador + " ha tenido que cancelar la instalación";
            datosAdicionalesPendientes = "\"id\": \"" + InstalacionSeleccionada.INSTALACION_ID.ToString() + "\", \"tipo\" : \"CA\" ";
            ConsultaIDCliente.ReemplazarCabecera("pContacto_id", InstalacionSeleccionada.CLIENTE[0].CONTACTO_ID);
            ConsultaIDCliente.ConsultaConHeaders();
        }
        /// <summary>
        /// Starts the installation and, like cancel and finish, immediately starts the device query
        /// for the "CU" notification.
        /// </summary>
        public void IniciarInstalacion()
        {
            ConsultaIniciar.ReemplazarCabecera("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString());
            ConsultaIniciar.ConsultaHeadersPost();
            MensajePendiente = NombreCompletoInstalador + " ha iniciado la instalación";
            datosAdicionalesPendientes = "\"id\": \"" + InstalacionSeleccionada.INSTALACION_ID.ToString() + "\", \"tipo\" : \"CU\" ";
            ConsultaIDCliente.ReemplazarCabecera("pContacto_id", InstalacionSeleccionada.CLIENTE[0].CONTACTO_ID);
            ConsultaIDCliente.ConsultaConHeaders();
        }
        /// <summary>
        /// Finishes the installation and immediately starts the device query for the "TE"
        /// notification.
        /// </summary>
        public void TerminarInstalacion()
        {
            ConsultaTerminar.ReemplazarCabecera("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString());
            ConsultaTerminar.ConsultaHeadersPost();
            MensajePendiente = NombreCompletoInstalador + " ha terminado la instalación";
            datosAdicionalesPendientes = "\"id\": \"" + InstalacionSeleccionada.INSTALACION_ID.ToString() + "\", \"tipo\" : \"TE\" ";
            ConsultaIDCliente.ReemplazarCabecera("pContacto_id", InstalacionSeleccionada.CLIENTE[0].CONTACTO_ID);
            ConsultaIDCliente.ConsultaConHeaders();
        }
        /// <summary>
        /// Changes the local state code and redraws the detail screen through the record overload.
        /// Passing 6 opens the proposed-date pop-up rather than refreshing the screen.
        /// </summary>
        public void RecargarInstalacion(int TipoCambio)
        {
            InstalacionSeleccionada.TipoInstalacion = TipoCambio;
            LlenarCampos(InstalacionSeleccionada);
        }

        #endregion
        #region universal
        public void DescargarPDF()
        {
            Debug.Log("Descargar " + InstalacionSeleccionada.INSTALACION_PDF);
            // Opens whatever INSTALACION_PDF holds through the platform's URL handler.
            Application.OpenURL(InstalacionSeleccionada.INSTALACION_PDF);
        }
        /// <summary>
        /// Sends the delete request with the installation id and the installer key. No local list
        /// or notification is updated here.
        /// </summary>
        public void EliminarInstalacion()
        {
            consultaEliminar.ReemplazarCabecera("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString());
            consultaEliminar.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
            consultaEliminar.ConsultaHeadersPost();
        }
    #endregion
    #region pantallas
        /// <summary>
        /// When a pop-up is already open it is swapped for pop-up 7, otherwise pop-up 7 is opened,
        /// so only one pop-up is ever shown.
        /// </summary>
        public void InstalacionAceptada()
        {
            if (_viewManager.popIsShown)
            {
                _viewManager.ReplacePopUp(7);
            }
            else
            {
                _viewManager.showPopUp(7);
            }
        }
        /// <summary>
        /// Same date format and rescheduling request as AgendarOReagendar, but for the record
        /// chosen in the reschedule pop-up rather than the detail screen's selection.
        /// </summary>
        public void ReagendarPopUp(Calendario calendario)
        {
            ConsultaReagendar.ReemplazarCabecera("pFecha", calendario.FechaSeleccionada.ToString("dd/MM/yyyy") + " " + ((scrollHora.IndiceHijoActivo < 9 || scrollHora.IndiceHijoActivo >= 23) ? "0" : string.Empty) + ((scrollHora.IndiceHijoActivo >= 23) ? 0 : scrollHora.IndiceHijoActivo + 1) + ":" + ((scrollMinuto.IndiceHijoActivo < 10) ? "0" : string.Empty) + ((scrollMinuto.IndiceHijoActivo == 60) ? 59 : scrollMinuto.IndiceHijoActivo) + ":00");
            ConsultaReagendar.ReemplazarCabecera("pInstalacion_id", instalacionSeleccionadaPopUp.INSTALACION_ID.ToString());
            ConsultaReagendar.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
            ConsultaReagendar.ConsultaHeadersPost();
            MensajePendiente = NombreCompletoInstalador + " ha reagendado tu instalación";
            datosAdicionalesPendientes = "\"id\": \"" + instalacionSeleccionadaPopUp.INSTALACION_ID.ToString() + "\", \"tipo\" : \"AG\" ";
            ConsultaIDCliente.ReemplazarCabecera("pContacto_id", instalacionSeleccionadaPopUp.CLIENTE[0].CONTACTO_ID);
        }
        public void MarcarClientePopUp()
        {
            Application.OpenURL("tel://" + instalacionSeleccionadaPopUp.CLIENTE[0].TELEFONO.Trim().Replace(" ", string.Empty));
        }
        /// <summary>
        /// Pop-up counterpart of AceptarNuevaFecha. The device query's contact header is set but
        /// the query is not started here.
        /// </summary>
        public void AceptarNuevaFechaPopUp()
        {
            consultaAceptar.ReemplazarCabecera("pInstalacion_id", instalacionSeleccionadaPopUp.INSTALACION_ID.ToString());
            consultaAceptar.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
            consultaAceptar.ConsultaHeadersPost();
            MensajePendiente = NombreCompletoInstalador + " ha aceptado la fecha propuesta";
            datosAdicionalesPendientes = "\"id\": \"" + instalacionSeleccionadaPopUp.INSTALACION_ID.ToString() + "\", \"tipo\" : \"AG\" ";
            ConsultaIDCliente.ReemplazarCabecera("pContacto_id", instalacionSeleccionadaPopUp.CLIENTE[0].CONTACTO_ID);
        }
        #region pantallasFotos
        /// <summary>
        /// A tap on a "before" slot has two outcomes. An empty slot (TexturaDefault) opens the
        /// camera view 8, with the capture script's thumbnails copied from these slots. A filled
        /// slot opens preview pop-up 22 on that photo, with the arrow buttons set.
        /// </summary>
        public void VerFoto(int Indice)
        {
            IndiceTipoFotosCapturando = 0;
            if (PuedeTomarFotos && ImagenesAceptadas[Indice].texture.Equals(TexturaDefault))
            {
                _view.goToIndexNoMov(8);
                ScriptFotos.IniciarCamara();
                if (ScriptFotos.FotosGuardadas.Count < ScriptFotosNativo.MaximoFotos)
                {
                    ScriptFotos.BotonCaptura.interactable = true;
                }
                // Slots whose overlay Image is active are given a plain white texture in the
                // camera thumbnails. Every other slot copies its texture and atlas rectangle as
                // they are.
                for(int i = 0; i < ImagenesAceptadas.Length; i++)
                {
                    if (ImagenesAceptadas[i].GetComponentInChildren<Image>(true).gameObject.activeInHierarchy)
                    {
                        ScriptFotos.ImagenesAsignar[i].texture = Texture2D.whiteTexture;
                        ScriptFotos.ImagenesAsignar[i].uvRect = new Rect(0, 0, 1, 1);
                    }
                    else
                    {
                    ScriptFotos.ImagenesAsignar[i].texture = ImagenesAceptadas[i].texture;
                    ScriptFotos.ImagenesAsignar[i].uvRect = ImagenesAceptadas[i].uvRect;
                    }
                }
            }
            else
            {
                IndiceFoto = Indice;
                _viewManager.showPopUp(22);
                // A full-frame texture with no name, such as the pool textures filled by
                // FotoDescargada, is shown directly. Any other slot is an atlas region of a local
                // capture, so its full file is reloaded for a sharp preview.
                if (ImagenesAceptadas[Indice].uvRect.width > 0.98f && string.IsNullOrEmpty(ImagenesAceptadas[Indice].texture.name))
                {
                    ImagenPreview.texture = ImagenesAceptadas[Indice].texture;
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                    ImagenPreview.uvRect = ImagenesAceptadas[Indice].uvRect;
                }
                else
                {
                    // Counts atlas slots before the tapped one to find its index in
                    // RutasGuardadas. For example, with slot 0 downloaded and slots 1 and 2
                    // captured, tapping slot 2 counts only slot 1 and loads RutasGuardadas[1].
                    int Incrementador = 0;
                    for (int i = 0; i < Indice; i++)
                    {
                        if (ImagenesAceptadas[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ImagenesAceptadas[i].texture.name))
                        {
                            Incrementador++;
                        }
                    }
                    ScriptFotos.texturaAuxiliar.LoadImage(File.ReadAllBytes(ScriptFotos.RutasGuardadas[Incrementador]));
                    ImagenPreview.texture = ScriptFotos.texturaAuxiliar;
                    ImagenPreview.uvRect = new Rect(0, 0, 1, 1);
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                }
                // Slot 0 has no previous photo and slot 4 is the last of five. Forward is enabled
                // only when the next slot holds something other than TexturaDefault.
                if (Indice == 0)
                {
                    BotonAvanzarFoto.interactable = (!ImagenesAceptadas[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFoto.interactable = false;
                }
                else if (Indice == 4)
                {
                    BotonAvanzarFoto.interactable = false;
                    BotonAtrasFoto.interactable = true;
                }
                else
                {
                    BotonAvanzarFoto.interactable = (!ImagenesAceptadas[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFoto.interactable = true;
                }
            }
        }
        /// <summary>
        /// Same flow as VerFoto for the "during" gallery and capture script. Here the capture
        /// button is enabled before the camera starts.
        /// </summary>
        public void VerFotoDurante(int Indice)
        {
            IndiceTipoFotosCapturando = 1;
            if (PuedeTomarFotos && ImagenesDuranteInstalacion[Indice].texture.Equals(TexturaDefault))
            {
                _view.goToIndexNoMov(8);
                if (ScriptFotosDurante.FotosGuardadas.Count < ScriptFotosNativo.MaximoFotos)
                {
                    ScriptFotosDurante.BotonCaptura.interactable = true;
                }
                ScriptFotosDurante.IniciarCamara();
                for (int i = 0; i < ImagenesDuranteInstalacion.Length; i++)
                {
                    if (ImagenesDuranteInstalacion[i].GetComponentInChildren<Image>(true).gameObject.activeInHierarchy)
                    {
                        ScriptFotosDurante.ImagenesAsignar[i].texture = Texture2D.whiteTexture;
                        ScriptFotosDurante.ImagenesAsignar[i].uvRect = new Rect(0, 0, 1, 1);
                    }
                    else
                    {
                    ScriptFotosDurante.ImagenesAsignar[i].texture = ImagenesDuranteInstalacion[i].texture;
                    ScriptFotosDurante.ImagenesAsignar[i].uvRect = ImagenesDuranteInstalacion[i].uvRect;
                    }
                }
            }
            else
            {
                IndiceFoto = Indice;
                _viewManager.showPopUp(22);
                if (ImagenesDuranteInstalacion[Indice].uvRect.width > 0.98f && string.IsNullOrEmpty(ImagenesDuranteInstalacion[Indice].texture.name))
                {
                    ImagenPreview.texture = ImagenesDuranteInstalacion[Indice].texture;
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                    ImagenPreview.uvRect = ImagenesDuranteInstalacion[Indice].uvRect;
                }
                else
                {
                    int Incrementador = 0;
                    for (int i = 0; i < Indice; i++)
                    {
                        if (ImagenesDuranteInstalacion[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ImagenesDuranteInstalacion[i].texture.name))
                        {
                            Incrementador++;
                        }
                    }
                    ScriptFotosDurante.texturaAuxiliar.LoadImage(File.ReadAllBytes(ScriptFotosDurante.RutasGuardadas[Incrementador]));
                    ImagenPreview.texture = ScriptFotosDurante.texturaAuxiliar;
                    ImagenPreview.uvRect = new Rect(0, 0, 1, 1);
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                }
                if (Indice == 0)
                {
                    BotonAvanzarFoto.interactable = (!ImagenesDuranteInstalacion[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFoto.interactable = false;
                }
                else if (Indice == 4)
                {
                    BotonAvanzarFoto.interactable = false;
                    BotonAtrasFoto.interactable = true;
                }
                else
                {
                    BotonAvanzarFoto.interactable = (!ImagenesDuranteInstalacion[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFoto.interactable = true;
                }
            }
        }
        /// <summary>
        /// Same flow as VerFoto for the "after" gallery and capture script.
        /// </summary>
        public void VerFotoDespues(int Indice)
        {
            IndiceTipoFotosCapturando = 2;
            if (PuedeTomarFotos && ImagenesDespuesInstalacion[Indice].texture.Equals(TexturaDefault))
            {
                _view.goToIndexNoMov(8);
                if (ScriptFotosDespues.FotosGuardadas.Count < ScriptFotosNativo.MaximoFotos)
                {
                    ScriptFotosDespues.BotonCaptura.interactable = true;
                }
                ScriptFotosDespues.IniciarCamara();
                for (int i = 0; i < ImagenesDespuesInstalacion.Length; i++)
                {
                    if (ImagenesDespuesInstalacion[i].GetComponentInChildren<Image>(true).gameObject.activeInHierarchy)
                    {
                        ScriptFotosDespues.ImagenesAsignar[i].texture = Texture2D.whiteTexture;
                        ScriptFotosDespues.ImagenesAsignar[i].uvRect = new Rect(0, 0, 1, 1);
                    }
                    else
                    {
                    ScriptFotosDespues.ImagenesAsignar[i].texture = ImagenesDespuesInstalacion[i].texture;
                    ScriptFotosDespues.ImagenesAsignar[i].uvRect = ImagenesDespuesInstalacion[i].uvRect;
                    }
                }
            }
            else
            {
                IndiceFoto = Indice;
                _viewManager.showPopUp(22);
                if (ImagenesDespuesInstalacion[Indice].uvRect.width > 0.98f && string.IsNullOrEmpty(ImagenesDespuesInstalacion[Indice].texture.name))
                {
                    ImagenPreview.texture = ImagenesDespuesInstalacion[Indice].texture;
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                    ImagenPreview.uvRect = ImagenesDespuesInstalacion[Indice].uvRect;
                }
                else
                {
                    int Incrementador = 0;
                    for (int i = 0; i < Indice; i++)
                    {
                        if (ImagenesDespuesInstalacion[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ImagenesDespuesInstalacion[i].texture.name))
                        {
                            Incrementador++;
                        }
                    }
                    ScriptFotosDespues.texturaAuxiliar.LoadImage(File.ReadAllBytes(ScriptFotosDespues.RutasGuardadas[Incrementador]));
                    ImagenPreview.texture = ScriptFotosDespues.texturaAuxiliar;
                    ImagenPreview.uvRect = new Rect(0, 0, 1, 1);
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                }
                if (Indice == 0)
                {
                    BotonAvanzarFoto.interactable = (!ImagenesDespuesInstalacion[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFoto.interactable = false;
                }
                else if (Indice == 4)
                {
                    BotonAvanzarFoto.interactable = false;
                    BotonAtrasFoto.interactable = true;
                }
                else
                {
                    BotonAvanzarFoto.interactable = (!ImagenesDespuesInstalacion[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFoto.interactable = true;
                }
            }
        }
        /// <summary>
        /// Converts a slot number into the index of the saved capture with the same atlas-slot
        /// count as VerFoto. It then deletes that capture and redraws the "before" gallery.
        /// </summary>
        public void BorrarFotoAntes(int Indice)
        {
            int Incrementador = 0;
            for (int i = 0; i < Indice; i++)
            {
                if (ImagenesAceptadas[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ImagenesAceptadas[i].texture.name))
                {
                    Incrementador++;
                }
            }
            ScriptFotos.BorrarFoto(Incrementador);
            IndiceTipoFotosCapturando = 0;
            LlenarConFotosCapturadas();
        }
        public void BorrarFotoDurante(int Indice)
        {
            int Incrementador = 0;
            for (int i = 0; i < Indice; i++)
            {
                if (ImagenesDuranteInstalacion[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ImagenesDuranteInstalacion[i].texture.name))
                {
                    Incrementador++;
                }
            }
            ScriptFotosDurante.BorrarFoto(Incrementador);
            IndiceTipoFotosCapturando = 1;
            LlenarConFotosCapturadas();
        }
        public void BorrarFotoDespues(int Indice)
        {
            int Incrementador = 0;
            for (int i = 0; i < Indice; i++)
            {
                if (ImagenesDespuesInstalacion[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ImagenesDespuesInstalacion[i].texture.name))
                {
                    Incrementador++;
                }
            }
            ScriptFotosDespues.BorrarFoto(Incrementador);
            IndiceTipoFotosCapturando = 2;
            LlenarConFotosCapturadas();
        }
        /// <summary>
        /// Captures with whichever script matches the gallery chosen by the last VerFoto call.
        /// </summary>
        public void TomarFoto()
        {
            switch (IndiceTipoFotosCapturando)
            {
                case 0:
                    ScriptFotos.TomarFoto(true);
                    break;
                case 1:
                    ScriptFotosDurante.TomarFoto(true);
                    break;
                case 2:
                    ScriptFotosDespues.TomarFoto(true);
                    break;
            }
        }
        /// <summary>
        /// Previews a thumbnail inside the camera screen. An empty thumbnail is ignored. Both arrow
        /// buttons are disabled, because this preview does not page through the gallery.
        /// </summary>
        public void VerFotoDesdeGaleria(int ImagenTarget)
        {
            switch (IndiceTipoFotosCapturando)
            {
                case 0:
                    if (ScriptFotos.ImagenesAsignar[ImagenTarget].texture.Equals(TexturaDefault))
                    {
                        return;
                    }
                    IndiceFoto = ImagenTarget;
                    _viewManager.showPopUp(22);
                    if (ScriptFotos.ImagenesAsignar[ImagenTarget].uvRect.width > 0.98f && string.IsNullOrEmpty(ScriptFotos.ImagenesAsignar[ImagenTarget].texture.name))
                    {
                        ImagenPreview.texture = ScriptFotos.ImagenesAsignar[ImagenTarget].texture;
                        ImagenPreview.uvRect = ScriptFotos.ImagenesAsignar[ImagenTarget].uvRect;
                    }
                    else
                    {
                        int Incrementador = 0;
                        for (int i = 0; i < ImagenTarget; i++)
                        {
                            if (ScriptFotos.ImagenesAsignar[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ScriptFotos.ImagenesAsignar[i].texture.name))
                            {
                                Incrementador++;
                            }
                        }
                        ScriptFotos.texturaAuxiliar.LoadImage(File.ReadAllBytes(ScriptFotos.RutasGuardadas[Incrementador]));
                        ImagenPreview.texture = ScriptFotos.texturaAuxiliar;
                        ImagenPreview.uvRect = new Rect(0, 0, 1, 1);
                    }
                    BotonAvanzarFoto.interactable = false;
                    BotonAtrasFoto.interactable = false;
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                    break;
                case 1:
                    if (ScriptFotosDurante.ImagenesAsignar[ImagenTarget].texture.Equals(TexturaDefault))
                    {
                        return;
                    }
                    IndiceFoto = ImagenTarget;
                    _viewManager.showPopUp(22);
                    if (ScriptFotosDurante.ImagenesAsignar[ImagenTarget].uvRect.width > 0.98f && string.IsNullOrEmpty(ScriptFotosDurante.ImagenesAsignar[ImagenTarget].texture.name))
                    {
                        ImagenPreview.texture = ScriptFotosDurante.ImagenesAsignar[ImagenTarget].texture;
                        ImagenPreview.uvRect = ScriptFotosDurante.ImagenesAsignar[ImagenTarget].uvRect;
                    }
                    else
                    {
                        int Incrementador = 0;
                        for (int i = 0; i < ImagenTarget; i++)
                        {
                            if (ScriptFotosDurante.ImagenesAsignar[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ScriptFotosDurante.ImagenesAsignar[i].texture.name))
                            {
                                Incrementador++;
                            }
                        }
                        ScriptFotosDurante.texturaAuxiliar.LoadImage(File.ReadAllBytes(ScriptFotosDurante.RutasGuardadas[Incrementador]));
                        ImagenPreview.texture = ScriptFotosDurante.texturaAuxiliar;
                        ImagenPreview.uvRect = new Rect(0, 0, 1, 1);
                    }
                    BotonAvanzarFoto.interactable = false;
                    BotonAtrasFoto.interactable = false;
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                    break;
                case 2:
                    if (ScriptFotosDespues.ImagenesAsignar[ImagenTarget].texture.Equals(TexturaDefault))
                    {
                        return;
                    }
                    IndiceFoto = ImagenTarget;
                    _viewManager.showPopUp(22);
                    if (ScriptFotosDespues.ImagenesAsignar[ImagenTarget].uvRect.width > 0.98f && string.IsNullOrEmpty(ScriptFotosDespues.ImagenesAsignar[ImagenTarget].texture.name))
                    {
                        ImagenPreview.texture = ScriptFotosDespues.ImagenesAsignar[ImagenTarget].texture;
                        ImagenPreview.uvRect = ScriptFotosDespues.ImagenesAsignar[ImagenTarget].uvRect;
                    }
                    else
                    {
                        int Incrementador = 0;
                        for (int i = 0; i < ImagenTarget; i++)
                        {
                            if (ScriptFotosDespues.ImagenesAsignar[i].uvRect.width < 0.98f && string.IsNullOrEmpty(ScriptFotosDespues.ImagenesAsignar[i].texture.name))
                            {
                                Incrementador++;
                            }
                        }
                        ScriptFotosDespues.texturaAuxiliar.LoadImage(File.ReadAllBytes(ScriptFotosDespues.RutasGuardadas[Incrementador]));
                        ImagenPreview.texture = ScriptFotosDespues.texturaAuxiliar;
                        ImagenPreview.uvRect = new Rect(0, 0, 1, 1);
                    }
                    BotonAvanzarFoto.interactable = false;
                    BotonAtrasFoto.interactable = false;
                    ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                    break;
            }
        }
        /// <summary>
        /// Deletes the photo at IndiceFoto from the active capture script's FotosGuardadas, closes
        /// the preview, rebuilds that script's atlas and redraws the gallery. IndiceFoto must come
        /// from a preview of that same gallery.
        /// </summary>
        public void EliminarDeterminadaFoto()
        {
            switch (IndiceTipoFotosCapturando)
            {
                case 0:
                    Destroy(ScriptFotos.FotosGuardadas[IndiceFoto]);
                    ScriptFotos.FotosGuardadas.RemoveAt(IndiceFoto);
                    _viewManager.hidePopUp();
                    ScriptFotos.RecalcularAtlas();
                    LlenarConFotosCapturadas();
                    break;
                case 1:
                    Destroy(ScriptFotosDurante.FotosGuardadas[IndiceFoto]);
                    ScriptFotosDurante.FotosGuardadas.RemoveAt(IndiceFoto);
                    _viewManager.hidePopUp();
                    ScriptFotosDurante.RecalcularAtlas();
                    LlenarConFotosCapturadas();
                    break;
                case 2:
                    Destroy(ScriptFotosDespues.FotosGuardadas[IndiceFoto]);
                    ScriptFotosDespues.FotosGuardadas.RemoveAt(IndiceFoto);
                    _viewManager.hidePopUp();
                    ScriptFotosDespues.RecalcularAtlas();
                    LlenarConFotosCapturadas();
                    break;
            }
        }
        /// <summary>
        /// Stops all three cameras, then redraws the active gallery. Full-frame unnamed slots
        /// (downloaded photos) are left alone. Other slots take atlas regions in order until the
        /// saved captures run out, then TexturaDefault. For example, with slot 0 downloaded and two
        /// captures saved, slots 1 and 2 get regions 0 and 1, and slots 3 and 4 become empty with
        /// their delete buttons hidden.
        /// </summary>
        public void LlenarConFotosCapturadas()
        {
            ScriptFotos.DetenerCamara();
            ScriptFotosDurante.DetenerCamara();
            ScriptFotosDespues.DetenerCamara();
            int RecorridoArreglo = 0;
            switch (IndiceTipoFotosCapturando)
            {
                case 0:
                    for (int i = 0; i < ImagenesAceptadas.Length; i++)
                    {
                        if (ImagenesAceptadas[i].uvRect.width > 0.98f && string.IsNullOrEmpty(ImagenesAceptadas[i].texture.name))
                        {

                        }
                        else
                        {
                            if (RecorridoArreglo >= ScriptFotos.RutasGuardadas.Count)
                            {
                                ImagenesAceptadas[i].texture = TexturaDefault;
                                ImagenesAceptadas[i].uvRect = new Rect(0, 0, 1, 1);
                            }
                            else
                            {
                                ImagenesAceptadas[i].texture = ScriptFotos.TexturaAtlas;
                                ImagenesAceptadas[i].uvRect = ScriptFotos.CoordenadasAtlas[RecorridoArreglo];
                                RecorridoArreglo++;
                            }
                            BotonBorrarAceptadas[i].gameObject.SetActive(!ImagenesAceptadas[i].texture.Equals(TexturaDefault));
                        }

                    }
                    break;
                case 1:
                    for (int i = 0; i < ImagenesDuranteInstalacion.Length; i++)
                    {
                        if (ImagenesDuranteInstalacion[i].uvRect.width > 0.98f && string.IsNullOrEmpty(ImagenesDuranteInstalacion[i].texture.name))
                        {

                        }
                        else
                        {
                            if (RecorridoArreglo >= ScriptFotosDurante.RutasGuardadas.Count)
                            {
                                ImagenesDuranteInstalacion[i].texture = TexturaDefault;
                                ImagenesDuranteInstalacion[i].uvRect = new Rect(0, 0, 1, 1);
                            }
                            else
                            {
                                ImagenesDuranteInstalacion[i].texture = ScriptFotosDurante.TexturaAtlas;
                                ImagenesDuranteInstalacion[i].uvRect = ScriptFotosDurante.CoordenadasAtlas[RecorridoArreglo];
                                RecorridoArreglo++;
                            }
                            BotonBorrarDurantes[i].gameObject.SetActive(!ImagenesDuranteInstalacion[i].texture.Equals(TexturaDefault));
                        }
                    }
                    break;
                case 2:
                    for (int i = 0; i < ImagenesDespuesInstalacion.Length; i++)
                    {
                        if (ImagenesDespuesInstalacion[i].uvRect.width > 0.98f && string.IsNullOrEmpty(ImagenesDespuesInstalacion[i].texture.name))
                        {

                        }
                        else
                        {
                            if (RecorridoArreglo >= ScriptFotosDespues.RutasGuardadas.Count)
                            {
                                ImagenesDespuesInstalacion[i].texture = TexturaDefault;
                                ImagenesDespuesInstalacion[i].uvRect = new Rect(0, 0, 1, 1);
                            }
                            else
                            {
                                ImagenesDespuesInstalacion[i].texture = ScriptFotosDespues.TexturaAtlas;
                                ImagenesDespuesInstalacion[i].uvRect = ScriptFotosDespues.CoordenadasAtlas[RecorridoArreglo];
                                RecorridoArreglo++;
                            }
                            BotonBorrarDespeus[i].gameObject.SetActive(!ImagenesDespuesInstalacion[i].texture.Equals(TexturaDefault));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Steps the preview one slot forward or back in the active gallery and updates the arrows.
        /// It does not check bounds itself: callers rely on the arrow buttons being disabled at the
        /// ends.
        /// </summary>
        public void MostrarOtraFoto(bool Avanza)
        {
            if (Avanza)
            {
                switch (IndiceTipoFotosCapturando)
                {
                    case 0:
                        ImagenPreview.texture = ImagenesAceptadas[IndiceFoto + 1].texture;
                        ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                        ImagenPreview.uvRect = ImagenesAceptadas[IndiceFoto + 1].uvRect;
                        IndiceFoto++;
                        BotonAtrasFoto.interactable = true;
                        if (IndiceFoto >= ImagenesAceptadas.Length - 1)
                        {
                            BotonAvanzarFoto.interactable = false;
                        }
                        else
                        {
                            BotonAvanzarFoto.interactable = (!ImagenesAceptadas[IndiceFoto + 1].texture.Equals(TexturaDefault));
                        }
                        break;
                    case 1:
                        ImagenPreview.texture = ImagenesDuranteInstalacion[IndiceFoto + 1].texture;
                        ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                        ImagenPreview.uvRect = ImagenesDuranteInstalacion[IndiceFoto + 1].uvRect;
                        IndiceFoto++;
                        BotonAtrasFoto.interactable = true;
                        if (IndiceFoto >= ImagenesDuranteInstalacion.Length - 1)
                        {
                            BotonAvanzarFoto.interactable = false;
                        }
                        else
                        {
                            BotonAvanzarFoto.interactable = (!ImagenesDuranteInstalacion[IndiceFoto + 1].texture.Equals(TexturaDefault));
                        }
                        break;
                    case 2:
                        ImagenPreview.texture = ImagenesDespuesInstalacion[IndiceFoto + 1].texture;
                        ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                        ImagenPreview.uvRect = ImagenesDespuesInstalacion[IndiceFoto + 1].uvRect;
                        IndiceFoto++;
                        BotonAtrasFoto.interactable = true;
                        if (IndiceFoto >= ImagenesDespuesInstalacion.Length - 1)
                        {
                            BotonAvanzarFoto.interactable = false;
                        }
                        else
                        {
                            BotonAvanzarFoto.interactable = (!ImagenesDespuesInstalacion[IndiceFoto + 1].texture.Equals(TexturaDefault));
                        }
                        break;
                }
            }
            else
            {
                switch (IndiceTipoFotosCapturando)
                {
                    case 0:
                        ImagenPreview.texture = ImagenesAceptadas[IndiceFoto - 1].texture;
                        ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                        ImagenPreview.uvRect = ImagenesAceptadas[IndiceFoto - 1].uvRect;
                        IndiceFoto--;
                        if (IndiceFoto <= 0)
                        {
                            BotonAtrasFoto.interactable = false;
                        }
                        BotonAvanzarFoto.interactable = true;
                        break;
                    case 1:
                        ImagenPreview.texture = ImagenesDuranteInstalacion[IndiceFoto - 1].texture;
                        ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                        ImagenPreview.uvRect = ImagenesDuranteInstalacion[IndiceFoto - 1].uvRect;
                        IndiceFoto--;
                        if (IndiceFoto <= 0)
                        {
                            BotonAtrasFoto.interactable = false;
                        }
                        BotonAvanzarFoto.interactable = true;
                        break;
                    case 2:
                        ImagenPreview.texture = ImagenesDespuesInstalacion[IndiceFoto - 1].texture;
                        ImagenPreview.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreview.texture.width / ImagenPreview.texture.height;
                        ImagenPreview.uvRect = ImagenesDespuesInstalacion[IndiceFoto - 1].uvRect;
                        IndiceFoto--;
                        if (IndiceFoto <= 0)
                        {
                            BotonAtrasFoto.interactable = false;
                        }
                        BotonAvanzarFoto.interactable = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Splits evidence by STATUS: "PA" goes to Evidencias, "AU" to EvidenciasAceptadas, and any
        /// other status is ignored. Then the authorised ones are downloaded.
        /// </summary>
        public void MostrarFotosPendientes(ArregloEvidencias[] FotosEvidencias)
        {
            Evidencias.Clear();
            EvidenciasAceptadas.Clear();
            for (int i = 0; i < FotosEvidencias.Length; i++)
            {
                if (FotosEvidencias[i].STATUS.Equals("PA"))
                {
                    Evidencias.Add(FotosEvidencias[i]);
                }
                else if (FotosEvidencias[i].STATUS.Equals("AU"))
                {
                    EvidenciasAceptadas.Add(FotosEvidencias[i]);
                }
            }
            DescargaFotosAutoriadas();
            if (Evidencias.Count == 0)
            {
                return;
            }
        }

        /// <summary>
        /// Posibles validaciones
        /// </summary>
        public void PoblarGaleriaAceptadas()
        {

        }
        /// <summary>
        /// Passes the IMAGEN paths of all authorised evidence to ManagerFotos, with
        /// EventoDescargaFotosAceptadas to raise once they are in an atlas. An empty list is passed
        /// on as well.
        /// </summary>
        public void DescargaFotosAutoriadas()
        {
            List<string> ListaRutas = new List<string>();
            for(int i = 0; i < EvidenciasAceptadas.Count; i++)
            {
                ListaRutas.Add(EvidenciasAceptadas[i].IMAGEN);
            }
            Debug.Log("Hay autorizadas "+ListaRutas.Count);
            if(ManejaFotos == null)
            {
                ManejaFotos = FindObjectOfType<PluginImagenes.ManagerFotos>();
            }
            ManejaFotos.DescargaFotosConAtlas(ListaRutas.ToArray(), EventoDescargaFotosAceptadas);
        }
        /// <summary>
        /// Uploads local captures one at a time: before, then during, then after. Each Subir… call
        /// sends at most one file, so the next call must come after the previous upload ends. With
        /// two before, none during and one after, calls send AN0, AN1, then DE0, and the next call
        /// builds the notification. Nothing happens when no capture is saved.
        /// </summary>
        public void SubirTodasLasFotos()
        {
            if (ScriptFotos.RutasGuardadas.Count + ScriptFotosDurante.RutasGuardadas.Count + ScriptFotosDespues.RutasGuardadas.Count == 0)
            {
                return;
            }
            InstalacionSeleccionada.EVIDENCIA = new ArregloEvidencias[1];
            IndiceFotoSubida = 0;
            IndiceTipoFotoSubiendo = 0;
            // The installation id header is set once for the whole sequence; only pMomento changes
            // between moments.
            ConsultaSubirFotos.ReemplazarCabecera("pInstalacion_id", InstalacionSeleccionada.INSTALACION_ID.ToString());
            _viewManager.showPopUp(12);
            SubirFotosPreviasInstalacion();
        }
        public void SubirFotosPreviasInstalacion()
        {
            // Once the before photos are done the cursor has moved on, and this entry forwards to
            // the next moment. The same single method can therefore be called after every upload.
            if (IndiceTipoFotoSubiendo != 0)
            {
                SubirFotosDuranteInstalacion();
                return;
            }
            ConsultaSubirFotos.ReemplazarCabecera("pMomento", "AN");
            if (IndiceFotoSubida < ScriptFotos.RutasGuardadas.Count)
            {
                ArregloImagen = System.IO.File.ReadAllBytes(ScriptFotos.RutasGuardadas[IndiceFotoSubida]);
                ConsultaSubirFotos.ConsultaHeadersYBody(ArregloImagen);
                IndiceFotoSubida++;
            }
            else
            {
                IndiceTipoFotoSubiendo++;
                IndiceFotoSubida = 0;
                SubirFotosDuranteInstalacion();
            }
        }
        public void SubirFotosDuranteInstalacion()
        {
            // IndiceTipoFotoSubiendo above 1 means the during photos are done, so the call falls
            // through to the after photos.
            if (IndiceTipoFotoSubiendo > 1)
            {
                SubirFotosDespuesInstalacion();
                return;
            }
            ConsultaSubirFotos.ReemplazarCabecera("pMomento", "DU");
            if (IndiceFotoSubida < ScriptFotosDurante.RutasGuardadas.Count)
            {
                ArregloImagen = System.IO.File.ReadAllBytes(ScriptFotosDurante.RutasGuardadas[IndiceFotoSubida]);
                ConsultaSubirFotos.ConsultaHeadersYBody(ArregloImagen);
                IndiceFotoSubida++;
            }
            else
            {
                IndiceTipoFotoSubiendo++;
                IndiceFotoSubida = 0;
                SubirFotosDespuesInstalacion();
            }
        }
        public void SubirFotosDespuesInstalacion()
        {
            ConsultaSubirFotos.ReemplazarCabecera("pMomento", "DE");
            if (IndiceFotoSubida < ScriptFotosDespues.RutasGuardadas.Count)
            {
                ArregloImagen = System.IO.File.ReadAllBytes(ScriptFotosDespues.RutasGuardadas[IndiceFotoSubida]);
                ConsultaSubirFotos.ConsultaHeadersYBody(ArregloImagen);
                IndiceFotoSubida++;
            }
            else
            {
                // After the last file, the "sent you photos" message is prepared with the
                // installation's current state code. The device query is then started so
                // EnviarNotificacion can deliver it.
                MensajePendiente = NombreCompletoInstalador+" te ha enviado fotos para la instalación: "+ InstalacionSeleccionada.DESCRIPCION;
                string Tipo = string.Empty;
                // Maps state codes 0–5 to their server abbreviations. Type 6 has no case, so Tipo
                // stays empty in the data string.
                switch (InstalacionSeleccionada.TipoInstalacion)
                {
                    case 0:
                        Tipo = "PE";
                        break;
                    case 1:
                        Tipo = "AG";
                        break;
                    case 2:
                        Tipo = "RE";
                        break;
                    case 3:
                        Tipo = "CU";
                        break;
                    case 4:
                        Tipo = "CA";
                        break;
                    case 5:
                        Tipo = "TE";
                        break;
                }
                datosAdicionalesPendientes = "\"id\": \""+InstalacionSeleccionada.INSTALACION_ID.ToString()+"\", \"tipo\" : \""+Tipo+"\" ";
                ConsultaIDCliente.ReemplazarCabecera("pContacto_id", InstalacionSeleccionada.CLIENTE[0].CONTACTO_ID);
                ConsultaIDCliente.ConsultaConHeaders();
            }
        }

        /// <summary>
        /// Requests fresh installation data with the installer key. The reply is read by
        /// ActualizarInstalacionConFotos.
        /// </summary>
        public void ActualizarFotosInstalacion(ConsultasAPI consultaUnicaInstalacionFotos)
        {
            consultaUnicaInstalacionFotos.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
            consultaUnicaInstalacionFotos.ConsultaConHeaders();
        }

        /// <summary>
        /// Copies the server's EVIDENCIA into the selection when the installation is found in CURSO
        /// by id, and keeps the old list otherwise. It then opens the photo view 6, clears it and
        /// marks the slots that have server evidence.
        /// </summary>
        public void ActualizarInstalacionConFotos(ConsultasAPI consultaUnicaInstalacionFotos)
        {
            InstalacionesClientes Instaladas = new InstalacionesClientes();
            Instaladas = JsonUtility.FromJson<InstalacionesClientes>(consultaUnicaInstalacionFotos.Resultado);
            for (int i = 0; i < Instaladas.CURSO.Length; i++)
            {
                if (Instaladas.CURSO[i].INSTALACION_ID.Equals(InstalacionSeleccionada.INSTALACION_ID))
                {
                    InstalacionSeleccionada.EVIDENCIA = Instaladas.CURSO[i].EVIDENCIA;
                    break;

                }
            }
            _view.goToIndexNoMov(6);
            LimpiarPantallaFotos();
            PrepararFotosAgregadas();
        }
        /// <summary>
        /// Resets all three galleries to their capture script's TexturaDefault and hides their
        /// delete buttons. It then forgets every local capture and returns the download pools to
        /// the free state before starting the evidence downloads.
        /// </summary>
        public void LimpiarPantallaFotos()
        {
            for (int i = 0; i < ImagenesAceptadas.Length; i++)
            {
                ImagenesAceptadas[i].texture = ScriptFotos.TexturaDefault;
                ImagenesAceptadas[i].uvRect = new Rect(0, 0, 1, 1);
                BotonBorrarAceptadas[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < ImagenesAceptadas.Length; i++)
            {
                ImagenesDuranteInstalacion[i].texture = ScriptFotosDurante.TexturaDefault;
                ImagenesDuranteInstalacion[i].uvRect = new Rect(0, 0, 1, 1);
                BotonBorrarDurantes[i].gameObject.SetActive(false);
            }
            for (int i = 0; i < ImagenesAceptadas.Length; i++)
            {
                ImagenesDespuesInstalacion[i].texture = ScriptFotosDespues.TexturaDefault;
                ImagenesDespuesInstalacion[i].uvRect = new Rect(0, 0, 1, 1);
                BotonBorrarDespeus[i].gameObject.SetActive(false);
            }
            ScriptFotos.RutasGuardadas.Clear();
            ScriptFotosDurante.RutasGuardadas.Clear();
            ScriptFotosDespues.RutasGuardadas.Clear();
            ScriptFotos.FotosGuardadas.Clear();
            ScriptFotosDurante.FotosGuardadas.Clear();
            ScriptFotosDespues.FotosGuardadas.Clear();
            // Lets Unity free textures that nothing references any more, now that the cleared
            // lists no longer hold them.
            Resources.UnloadUnusedAssets();
            for(int i = 0; i < ScriptFotosNativo.MaximoFotos; i++)
            {
                // Loading a single byte replaces each pool texture's content, so FotoDescargada's
                // width < 10 test treats it as free again.
                arregloFotosAntes[i].LoadImage(new byte[1]);
                arregloFotosDurante[i].LoadImage(new byte[1]);
                arregloFotosDespues[i].LoadImage(new byte[1]);
            }
            ComenzarDescargarFotos();
        }
        /// <summary>
        /// Switches on the overlay Image of one slot per server evidence, counting per moment, and
        /// switches off the rest. With evidence AN, DU, AN, before slots 0 and 1 and during slot 0
        /// get an overlay. FotoDescargada turns each overlay off once its image is loaded. More
        /// than five evidences of one moment would run past the slot arrays.
        /// </summary>
        public void PrepararFotosAgregadas()
        {
            int IndiceAceptadas = 0;
            int IndiceDurantes = 0;
            int IndiceDespues = 0;
            for(int i = 0; i < InstalacionSeleccionada.EVIDENCIA.Length; i++)
            {
                if (InstalacionSeleccionada.EVIDENCIA[i].MOMENTO.Equals("AN")) { 
                ImagenesAceptadas[IndiceAceptadas].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                IndiceAceptadas++;
                }
                if (InstalacionSeleccionada.EVIDENCIA[i].MOMENTO.Equals("DU"))
                {
                    ImagenesDuranteInstalacion[IndiceDurantes].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                    IndiceDurantes++;
                }
                if (InstalacionSeleccionada.EVIDENCIA[i].MOMENTO.Equals("DE"))
                {
                    ImagenesDespuesInstalacion[IndiceDespues].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                    IndiceDespues++;
                }
            }
            for(int i = IndiceAceptadas; i < ImagenesAceptadas.Length; i++)
            {
                ImagenesAceptadas[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
            }
            for(int i = IndiceDurantes; i < ImagenesDuranteInstalacion.Length; i++)
            {
                ImagenesDuranteInstalacion[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
            }
            for(int i = IndiceDespues; i < ImagenesDespuesInstalacion.Length; i++)
            {
                ImagenesDespuesInstalacion[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Same overlay marking as PrepararFotosAgregadas, applied to the download gallery's slots.
        /// </summary>
        public void PrepararFotosGaleria()
        {
            int IndiceAceptadas = 0;
            int IndiceDurantes = 0;
            int IndiceDespues = 0;
            for (int i = 0; i < InstalacionSeleccionada.EVIDENCIA.Length; i++)
            {
                if (InstalacionSeleccionada.EVIDENCIA[i].MOMENTO.Equals("AN"))
                {
                    DescargadasAntes[IndiceAceptadas].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                    IndiceAceptadas++;
                }
                if (InstalacionSeleccionada.EVIDENCIA[i].MOMENTO.Equals("DU"))
                {
                    DescargadasDurante[IndiceDurantes].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                    IndiceDurantes++;
                }
                if (InstalacionSeleccionada.EVIDENCIA[i].MOMENTO.Equals("DE"))
                {
                    DescargadasDespues[IndiceDespues].GetComponentInChildren<Image>(true).gameObject.SetActive(true);
                    IndiceDespues++;
                }
            }
            for (int i = IndiceAceptadas; i < DescargadasAntes.Length; i++)
            {
                DescargadasAntes[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
            }
            for (int i = IndiceDurantes; i < DescargadasDurante.Length; i++)
            {
                DescargadasDurante[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
            }
            for (int i = IndiceDespues; i < DescargadasDespues.Length; i++)
            {
                DescargadasDespues[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Empties the three download galleries and starts the download chain at evidence 0.
        /// </summary>
        public void ComenzarDescargarFotos()
        {
            DescargaActual = 0;
            for(int i = 0; i < DescargadasAntes.Length; i++)
            {
                DescargadasAntes[i].texture = TexturaDefault;
            }
            for (int i = 0; i < DescargadasDurante.Length; i++)
            {
                DescargadasDurante[i].texture = TexturaDefault;
            }
            for (int i = 0; i < DescargadasDespues.Length; i++)
            {
                DescargadasDespues[i].texture = TexturaDefault;
            }
            DescargarFotos();
        }
        /// <summary>
        /// Downloads evidence DescargaActual by pointing the download query at its IMAGEN address.
        /// The chain ends when the index reaches the evidence count, and an empty list downloads
        /// nothing.
        /// </summary>
        public void DescargarFotos()
        {
            if (DescargaActual >= InstalacionSeleccionada.EVIDENCIA.Length)
            {
                return;
            }
            ConsultaDescargaFoto.DireccionAPI = InstalacionSeleccionada.EVIDENCIA[DescargaActual].IMAGEN;
            ConsultaDescargaFoto.ConsultaImagenHeadersPost();
        }
        /// <summary>
        /// metodo llamado tras completar descarga de imagen
        /// </summary>
        public void FotoDescargada()
        {
            if (ConsultaDescargaFoto.texturaResultado == null)
            {
                Debug.Log("Nulo");
                DescargaActual++;
                DescargarFotos();
                return;
            }
            if (ConsultaDescargaFoto.texturaResultado.width < 100)
            {
                Debug.Log(ConsultaDescargaFoto.texturaResultado.width);
                DescargaActual++;
                DescargarFotos();
                return;
            }
            if (InstalacionSeleccionada.EVIDENCIA[DescargaActual].MOMENTO.Equals("AN"))
            {
                for (int i = 0; i < DescargadasAntes.Length; i++)
                {
                    if (DescargadasAntes[i].texture.Equals(TexturaDefault))
                    {
                        for (int j = 0; j < arregloFotosAntes.Length; j++)
                        {
                            if (arregloFotosAntes[j].width < 10)
                            {
                                arregloFotosAntes[j].LoadImage(ConsultaDescargaFoto.wwwImagen.downloadHandler.data);
                                DescargadasAntes[i].texture = arregloFotosAntes[j];
                                ImagenesAceptadas[i].texture = arregloFotosAntes[j];
                                break;
                            }
                        }
                        ImagenesAceptadas[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
                        DescargadasAntes[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
                        break;
                    }
                }
            }
            else if (InstalacionSeleccionada.EVIDENCIA[DescargaActual].MOMENTO.Equals("DU"))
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
                                ImagenesDuranteInstalacion[i].texture = arregloFotosDurante[j];
                                break;
                            }
                        }
                        ImagenesDuranteInstalacion[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
                        DescargadasDurante[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
                        break;
                    }
                }
            }
            else if (InstalacionSeleccionada.EVIDENCIA[DescargaActual].MOMENTO.Equals("DE"))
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
                                ImagenesDespuesInstalacion[i].texture = arregloFotosDespues[j];
                                break;
                            }
                        }
                        ImagenesDespuesInstalacion[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
                        DescargadasDespues[i].GetComponentInChildren<Image>(true).gameObject.SetActive(false);
                        break;
                    }
                }
            }
            DescargaActual++;
            if (DescargaActual < InstalacionSeleccionada.EVIDENCIA.Length)
            {
                DescargarFotos();
            }
        }

        /// <summary>
        /// Download-gallery counterpart of MostrarOtraFoto. It uses the same IndiceFoto and moment
        /// index, and likewise relies on the arrow buttons for bounds.
        /// </summary>
        public void MostrarOtraFotoDescargada(bool Avanza)
        {
            if (Avanza)
            {
                switch (IndiceTipoFotosCapturando)
                {
                    case 0:
                        ImagenPreviewDescargadas.texture = DescargadasAntes[IndiceFoto + 1].texture;
                        ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                        ImagenPreviewDescargadas.uvRect = DescargadasAntes[IndiceFoto + 1].uvRect;
                        IndiceFoto++;
                        BotonAtrasFotoDescargada.interactable = true;
                        if (IndiceFoto >= DescargadasAntes.Length - 1)
                        {
                            BotonAvanzarFotoDescargada.interactable = false;
                        }
                        else
                        {
                            BotonAvanzarFotoDescargada.interactable = (!DescargadasAntes[IndiceFoto + 1].texture.Equals(TexturaDefault));
                        }
                        break;
                    case 1:
                        ImagenPreviewDescargadas.texture = DescargadasDurante[IndiceFoto + 1].texture;
                        ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                        ImagenPreviewDescargadas.uvRect = DescargadasDurante[IndiceFoto + 1].uvRect;
                        IndiceFoto++;
                        BotonAtrasFotoDescargada.interactable = true;
                        if (IndiceFoto >= DescargadasDurante.Length - 1)
                        {
                            BotonAvanzarFotoDescargada.interactable = false;
                        }
                        else
                        {
                            BotonAvanzarFotoDescargada.interactable = (!DescargadasDurante[IndiceFoto + 1].texture.Equals(TexturaDefault));
                        }
                        break;
                    case 2:
                        ImagenPreviewDescargadas.texture = DescargadasDespues[IndiceFoto + 1].texture;
                        ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                        ImagenPreviewDescargadas.uvRect = DescargadasDespues[IndiceFoto + 1].uvRect;
                        IndiceFoto++;
                        BotonAtrasFotoDescargada.interactable = true;
                        if (IndiceFoto >= DescargadasDespues.Length - 1)
                        {
                            BotonAvanzarFotoDescargada.interactable = false;
                        }
                        else
                        {
                            BotonAvanzarFotoDescargada.interactable = (!DescargadasDespues[IndiceFoto + 1].texture.Equals(TexturaDefault));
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
                        ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                        ImagenPreviewDescargadas.uvRect = DescargadasAntes[IndiceFoto - 1].uvRect;
                        IndiceFoto--;
                        if (IndiceFoto <= 0)
                        {
                            BotonAtrasFotoDescargada.interactable = false;
                        }
                        BotonAvanzarFotoDescargada.interactable = true;
                        break;
                    case 1:
                        ImagenPreviewDescargadas.texture = DescargadasDurante[IndiceFoto - 1].texture;
                        ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                        ImagenPreviewDescargadas.uvRect = DescargadasDurante[IndiceFoto - 1].uvRect;
                        IndiceFoto--;
                        if (IndiceFoto <= 0)
                        {
                            BotonAtrasFotoDescargada.interactable = false;
                        }
                        BotonAvanzarFotoDescargada.interactable = true;
                        break;
                    case 2:
                        ImagenPreviewDescargadas.texture = DescargadasDespues[IndiceFoto - 1].texture;
                        ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                        ImagenPreviewDescargadas.uvRect = DescargadasDespues[IndiceFoto - 1].uvRect;
                        IndiceFoto--;
                        if (IndiceFoto <= 0)
                        {
                            BotonAtrasFotoDescargada.interactable = false;
                        }
                        BotonAvanzarFotoDescargada.interactable = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Opens preview pop-up 20 only when the slot's texture has an empty name, as the pool
        /// textures filled by FotoDescargada do. The arrows follow the five-slot rule used
        /// elsewhere.
        /// </summary>
        public void VerFotoDescargadaAntes(int Indice)
        {
            if (string.IsNullOrEmpty(DescargadasAntes[Indice].texture.name))
            {
                IndiceFoto = Indice;
                IndiceTipoFotosCapturando = 0;
                _viewManager.showPopUp(20);
                ImagenPreviewDescargadas.texture = DescargadasAntes[Indice].texture;
                ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                ImagenPreviewDescargadas.uvRect = DescargadasAntes[Indice].uvRect;

                if (Indice == 0)
                {
                    BotonAvanzarFotoDescargada.interactable = (!DescargadasAntes[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFotoDescargada.interactable = false;
                }
                else if (Indice == 4)
                {
                    BotonAvanzarFotoDescargada.interactable = false;
                    BotonAtrasFotoDescargada.interactable = true;
                }
                else
                {
                    BotonAvanzarFotoDescargada.interactable = (!DescargadasAntes[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFotoDescargada.interactable = true;
                }
            }
        }
        /// <summary>
        /// Same as VerFotoDescargadaAntes for the during slots, with moment index 1.
        /// </summary>
        public void VerFotoDescargadaDurante(int Indice)
        {
            if (string.IsNullOrEmpty(DescargadasDurante[Indice].texture.name))
            {
                IndiceFoto = Indice;
                IndiceTipoFotosCapturando = 1;
                _viewManager.showPopUp(20);
                ImagenPreviewDescargadas.texture = DescargadasDurante[Indice].texture;
                ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                ImagenPreviewDescargadas.uvRect = DescargadasDurante[Indice].uvRect;
                if (Indice == 0)
                {
                    BotonAvanzarFotoDescargada.interactable = (!DescargadasDurante[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFotoDescargada.interactable = false;
                }
                else if (Indice == 4)
                {
                    BotonAvanzarFotoDescargada.interactable = false;
                    BotonAtrasFotoDescargada.interactable = true;
                }
                else
                {
                    BotonAvanzarFotoDescargada.interactable = (!DescargadasDurante[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFotoDescargada.interactable = true;
                }
            }
        }
        /// <summary>
        /// Same as VerFotoDescargadaAntes for the after slots, with moment index 2.
        /// </summary>
        public void VerFotoDescargadaDespues(int Indice)
        {
            if (string.IsNullOrEmpty(DescargadasDespues[Indice].texture.name))
            {
                IndiceFoto = Indice;
                IndiceTipoFotosCapturando = 2;
                _viewManager.showPopUp(20);
                ImagenPreviewDescargadas.texture = DescargadasDespues[Indice].texture;
                ImagenPreviewDescargadas.GetComponent<AspectRatioFitter>().aspectRatio = (float)ImagenPreviewDescargadas.texture.width / ImagenPreviewDescargadas.texture.height;
                ImagenPreviewDescargadas.uvRect = DescargadasDespues[Indice].uvRect;
                if (Indice == 0)
                {
                    BotonAvanzarFotoDescargada.interactable = (!DescargadasDespues[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFotoDescargada.interactable = false;
                }
                else if (Indice == 4)
                {
                    BotonAvanzarFotoDescargada.interactable = false;
                    BotonAtrasFotoDescargada.interactable = true;
                }
                else
                {
                    BotonAvanzarFotoDescargada.interactable = (!DescargadasDespues[Indice + 1].texture.Equals(TexturaDefault));
                    BotonAtrasFotoDescargada.interactable = true;
                }
            }
        }
        #endregion
        #region plugin
        /// <summary>
        /// Reads the client's device key from the device query's reply and sends MensajePendiente
        /// to it, with the extra data when any was prepared. The extra data is cleared afterwards
        /// so it cannot ride on a later message.
        /// </summary>
        public void EnviarNotificacion()
        {
            DispositivoInstalador dispositivo = new DispositivoInstalador();
            dispositivo = JsonUtility.FromJson<DispositivoInstalador>(ConsultaIDCliente.Resultado);
            UnityEngine.Debug.Log("Enviando notificacion al dispositivo "+ dispositivo.DISPCLAVE);
            if (string.IsNullOrEmpty(datosAdicionalesPendientes))
            {
                _notificador.EnviarNotificacion(dispositivo.DISPCLAVE, MensajePendiente, string.Empty);
            }
            else {
                _notificador.EnviarNotificacion(dispositivo.DISPCLAVE, MensajePendiente, datosAdicionalesPendientes);
            }
            datosAdicionalesPendientes = string.Empty;
    }
        /// <summary>
        /// Marks the session as opened from a notification, then reads the installation id from the
        /// payload's additional data and requests that installer's installations. A payload without
        /// an "id" entry, or with one that is not an integer, throws before the request is sent.
        /// </summary>
        public void RecibirNotificacion(OSNotificationOpenedResult resultado)
        {
            abiertoDesdeNotificacion = true;
            foreach (KeyValuePair<string, object> kvp in resultado.notification.payload.additionalData)
            {
                UnityEngine.Debug.Log(kvp.Key+" "+kvp.Value.ToString());
            }
            id_InstalacionNotificacion = int.Parse(resultado.notification.payload.additionalData["id"].ToString());
            consultaUnaInstalacion.ReemplazarCabecera("pUsuClave", logInInstalador.USUCLAVE);
            consultaUnaInstalacion.ConsultaConHeaders();
        }
        /// <summary>
        /// metodo llamado tras completar consulta a api en el servidor para traer la instalacion que la notificacion referencia por medio de su id
        /// </summary>
        public void ResultadoConsultaUnaInstalacion()
        {
            InstalacionesClientes Instalaciones;
            Instalaciones = new InstalacionesClientes();
            Instalaciones = JsonUtility.FromJson<InstalacionesClientes>(consultaUnaInstalacion.Resultado);
            ArregloInstalacionesInstalador instalacionObjetivo = new ArregloInstalacionesInstalador();
            for (int i = 0; i < Instalaciones.PENDIENTES.Length; i++)
            {
                if (Instalaciones.PENDIENTES[i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
                {
                    instalacionObjetivo = Instalaciones.PENDIENTES[i];
                    instalacionObjetivo.TipoInstalacion = 0;
                    break;
                }
            }
            for(int i = 0; i < Instalaciones.AGENDADAS.Length; i++)
            {
                if (Instalaciones.AGENDADAS[i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
                {
                    instalacionObjetivo = Instalaciones.AGENDADAS[i];
                    // A scheduled item whose non-blank FECHAREAGENDA came from the client
                    // (REAGENDO equal to "CTE") opens reschedule pop-up 25 instead of the detail
                    // screen. Both the pop-up selection and InstalacionSeleccionada then point at
                    // it, so either accept path acts on this installation.
                    if (!string.IsNullOrEmpty(instalacionObjetivo.FECHAREAGENDA.Trim()) && instalacionObjetivo.REAGENDO.Equals("CTE"))
                    {
                        //texto reagendará es para el instalador
                        textoFechaPopUpReagenda.text = instalacionObjetivo.FECHAREAGENDA;
                        texxtoNombrePopUpReagenda.text = instalacionObjetivo.CLIENTE[0].NOMBRE;
                        instalacionSeleccionadaPopUp = instalacionObjetivo;
                        _viewManager.showPopUp(25);
                        InstalacionSeleccionada = instalacionObjetivo;// ** Cuidado con esta linea
                        instalacionObjetivo.TipoInstalacion = 6;
                        return;
                    }
                    else
                    {
                        instalacionObjetivo = Instalaciones.AGENDADAS[i];
                        instalacionObjetivo.TipoInstalacion = 1;
                    }
                    break;
                }
            }
            for (int i = 0; i < Instalaciones.CURSO.Length; i++)
            {
                if (Instalaciones.CURSO[i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
                {
                    instalacionObjetivo = Instalaciones.CURSO[i];
                    instalacionObjetivo.TipoInstalacion = 3;
                    break;
                }
            }
            for (int i = 0; i < Instalaciones.CANCELADAS.Length; i++)
            {
                if (Instalaciones.CANCELADAS[i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
                {
                    instalacionObjetivo = Instalaciones.CANCELADAS[i];
                    instalacionObjetivo.TipoInstalacion = 4;
                    break;
                }
            }
            for (int i = 0; i < Instalaciones.TERMINADAS.Length; i++)
            {
                if (Instalaciones.TERMINADAS[i].INSTALACION_ID.Equals(id_InstalacionNotificacion))
                {
                    instalacionObjetivo = Instalaciones.TERMINADAS[i];
                    instalacionObjetivo.TipoInstalacion = 5;
                    break;
                }
            }
            UnityEngine.Debug.Log("La instalacion solicitada es "+JsonUtility.ToJson(instalacionObjetivo,true));
            // The back button is shown before filling, because the detail screen is reached here
            // without passing through a list.
            _view.BotonAtras.gameObject.SetActive(true);
            LlenarCampos(instalacionObjetivo);
        }
        #endregion
        #endregion
        #region login
        public GameObject PantallaLogin;
        
        [Header("Referencias Login")]
        public ConsultasAPI ConsultaLogin;
        public InputField inputUser, inputPassword;
        #endregion
    #region olvidePwd
    [Header("Referencias Password")]
    public ConsultasAPI ConsultaCambiaPass, ConsultaOlvidarPass;
    #endregion
        #region menu principal
    [Header("Referencias a Menu Principal")]
    public ConsultasAPI ConsultaCadaInstalacion;
    //Textos que aparecen en los botones de el menu principal indicando la cantidad de instalaciones
    public Text TextoInstalacionesSolicitadas, TextoInstalacionesCurso, TextoInstalacionesTerminadas;
    #endregion
    #region calendarioMenu
    [Header("Referencias a Calendario Menu")]
    public Calendario AgendaInstalador;
    public ConsultasAPI ConsultaAgendaInstalador;
    public Toggle togPerfil, togMenu, togCalendario;
    #endregion


    #region consultaInstalacion
    /// <summary>
    /// Starts empty in Start and is then filled from the file or the login reply. Its USUCLAVE is
    /// sent as pUsuClave by most queries and salts HuellaContrasenia.
    /// </summary>
    public LoginInstalador logInInstalador;
        public ConsultasAPI consultaUnaInstalacion;
    /// <summary>
    /// Installation id taken from the last opened notification. ResultadoConsultaUnaInstalacion
    /// compares each list's INSTALACION_ID against it.
    /// </summary>
    public int id_InstalacionNotificacion;
        [Header("Referencias a Instalaciones")]
        public ConsultasAPI ConsultaInstalacionesPEAGRE, ConsultaInstalacionesCU, ConsultaInstalacionesTECA;
        #endregion
        #region perfil
        /// <summary>
        /// Holds the PBKDF2 fingerprint of the current password, never the password itself.
        /// </summary>
        public string PassActual;
        #endregion
    #endregion
}
