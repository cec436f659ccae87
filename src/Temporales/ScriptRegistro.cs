using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text.RegularExpressions;
using Facebook.Unity;
using System.Linq;
using System.IO;

/// <summary>
/// Registration, email and Facebook login, profile editing, the country, state, city and
/// neighbourhood dropdown chain, and the local user file usr.json.
/// </summary>
public class ScriptRegistro : MonoBehaviour
{

    //Variables de de registro de usuario
    public int Id_User = 0; //Id único de cada usuario al momento que se registra
    public string NombreCompletoCliente = string.Empty;
    public GameObject PantallaEdicion; //Pantalla de edicion de informacion
    public GameObject PantallaCalendario; //Panatalla log de usuario
    public Button[] BotonesMenuPrincipal;
    GestorInstalaciones gestorInstalaciones;

    [Header("Variables de fecha")]
    public Dropdown Dia;
    public Dropdown Mes;
    public Dropdown Anio;
    private int NumDia;
    private int NumMes;
    private int NumAni;
    private DateTime Actual;

    [Header("Variables de localizacion")]
    public Dropdown DropPaises;
    public Dropdown DropEstados;
    public Dropdown DropCiudades;
    public Dropdown DropColonias;
    public InputField CodigoPostalRegistro;
    public ConsultasAPI ConsultaPaises;
    public ConsultasAPI ConsultaEstados;
    public ConsultasAPI ConsultaCiudades;
    public ConsultasAPI ConsultaColonias;
    public InputField CampoEntradaCP;
    public List<string> ListaPaises;
    public List<string> ListaEstados;
    public List<string> ListaCiudades;
    public List<string> ListaColonias;

    //Variables de llenado de datos para registro de usuario
    [Header("Variables para registro")]
    public Text TextoNombreCompleto;
    public Text TextoFechaNacimiento;
    public InputField InputRegistroNombreUsuario;
    public InputField InputRegistroApellidoUsuario;
    public InputField InputRegistroCorreoUsuario;
    public InputField InputRegistroContrasenia;
    public InputField InputRegistroConfirmaContrasenia;
    public InputField InputRegistroTelefono;
    public Toggle TogTerminos;
    public Toggle TogPrivacidad;

    //Variables que se utilizan en para facebook
    public bool LoginDesdeFacebook;
    public ConsultasAPI Registrar;
    String IDFacebook = string.Empty;

    //Variables para manejar Toggles de recibir notificaciones
    [Header("Variables para manejar Toggles")]
    public Toggle ToggleRecibirPorMail;
    public Toggle ToggleRecibirPorSMS;

    //VARIABLES PARA NOTIFICACIONES
    [Header("Variables para notificaciones")]
    public ViewsManager VM;
    View V;
    public Text LabelErrores;

    [Header("Variables para edicion de Usuarios")]
    public InputField InputMail;
    public InputField InputTelefono;
    public InputField InputNombre;
    public InputField InputApellidos;
    public Dropdown EditorDia;
    public Dropdown EditorMes;
    public Dropdown EditorAnio;
    public Dropdown EditorPais;
    public Dropdown EditorEstado;
    public Dropdown EditorCiudad;
    public InputField InputCP;
    public Dropdown EditorColonia;
    public Toggle EditorAceptarMail;
    public Toggle EditorAceptarSMS;
    public InputField InputPassw;
    public ConsultasAPI Editar;

    //Varibales para Login de la aplicacion
    [Header("Variables para Login")]
    public ConsultasAPI ConsultaLogin;
    public InputField inputUserLogin;
    public InputField inputPassLogin;

    //Pantallas del aplicativo cuando el usuario ya inició sesión
    [Header("Pantallas de Sesion Iniciada")]
    public GameObject PantallaLogin;
    public GameObject PantallaMenuPrincipal;
    public GameObject PantallaNuevaInstalacion;
    public Text LabelNombreUsuario;
    private bool Registrado;

    //UTILIDADES PARA COMPROBACION DE EMAIL
    public ConsultasAPI ConsultaCorreo;

    [Header("Olvidado")]
    public InputField InputCorreoOlvidado;
    public Text TextoNotificacionOlvidado;
    public GameObject NotificacionEmergenteOlvidada;

    [Header("Menu Principal")]
    public Button BotonPerfil;
    public Button BotonCentral;
    public Button BotonCalendario;

    private int indicePais;
    private int indiceEstado;
    private int indiceMunicipio;

    //UTILIDADES PARA FACEBOOK
    [Header("Utilidades para Login Facebook")]
    string ID_FB = string.Empty;
    string CorreoFB = string.Empty;
    string NombreFB = string.Empty;
    string AppellFB = string.Empty;


    /// <summary>
    /// Static View events are subscribed only while enabled, so a disabled component gets no
    /// callbacks.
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

    private void Awake()
    {
        FAcebookAwake();
    }

    // Use this for initialization
    void Start()
    {
        //Listas para localizacion
        ListaPaises = new List<string>();
        ListaEstados = new List<string>();
        ListaCiudades = new List<string>();
        ListaColonias = new List<string>();

        //Inicializar manager de vistas y obtenemos la referencia a la pantalla activa en este momento
        VM = FindObjectOfType<ViewsManager>();
        V = FindObjectOfType<View>();
        gestorInstalaciones = FindObjectOfType<GestorInstalaciones>();

        //Calcular fecha maxima en aplicacion y muestra de calendario
        CalculoInicialFecha();

        //Validacion para saber si el usuario ya está registrado en la aplicacion
        if (File.Exists(Application.persistentDataPath + "/usr.json"))
        {
            // The presence of usr.json alone marks the user as registered and skips the login
            // screen.
            Registrado = true;
            PantallaLogin.SetActive(false);
            PantallaMenuPrincipal.SetActive(true);
            LlenarDatosUsuario();
            Debug.Log(Application.persistentDataPath);
        }
        else
        {
            Registrado = false;
            PantallaLogin.SetActive(true);
            VM.showPopUp(39);
        }

        //Agregar cabeceras de consulta del web service
        ConsultaEstados.AgregarCabecera("pPaisClave", "1");
        // Location headers are added once here with starting values; every later step only
        // replaces their values.
        ConsultaCiudades.AgregarCabecera("pPaisClave", "1");
        ConsultaCiudades.AgregarCabecera("pEntFedNum", "1");
        ConsultaColonias.AgregarCabecera("pPaisClave", "1");
        ConsultaColonias.AgregarCabecera("pEntFedNum", "1");
        ConsultaColonias.AgregarCabecera("pMpoNum", "1");
        ConsultaColonias.AgregarCabecera("pCp", "00000");
        LoginDesdeFacebook = false;
        IDFacebook = string.Empty;
    }

    /// <summary>
    /// Places the screen being left in the other screen's sibling position, then deactivates it
    /// after the transition.
    /// </summary>
    public void ListenerTransicion()
    {
        if (V.PantallasAtras.Contains(13))
        {
            if (PantallaEdicion != null)
            {
                PantallaEdicion.transform.SetSiblingIndex(PantallaCalendario.transform.GetSiblingIndex());
            }
        }
        else if (V.PantallasAtras.Contains(11))
        {
            if (PantallaCalendario != null)
            {
                PantallaCalendario.transform.SetSiblingIndex(PantallaEdicion.transform.GetSiblingIndex());
            }

        }
        // Called by name, so renaming AuxiliarDesactivarPantallas breaks this call without a
        // compile error.
        Invoke("AuxiliarDesactivarPantallas", 1);
    }

    /// <summary>
    /// Removing 13 or 11 from PantallasAtras makes the deactivation happen only once per
    /// transition.
    /// </summary>
    public void AuxiliarDesactivarPantallas()
    {
        if (V.PantallasAtras.Contains(13))
        {
            PantallaEdicion.SetActive(false);
            V.PantallasAtras.Remove(13);
        }
        else if(V.PantallasAtras.Contains(11))
        {
            PantallaCalendario.SetActive(false);
            V.PantallasAtras.Remove(11);
        }
    }

    public void ListenerRegresarPantallas()
    {
        for(int a=0;a<BotonesMenuPrincipal.Length;a++)
        {
            BotonesMenuPrincipal[a].interactable = true;
        }
    }

    /// <summary>
    /// Calculo para sacar los días, meses y años maximos en el DropDown de Calendario
    /// </summary>
    public void CalculoInicialFecha()
    {
        Actual = DateTime.Now; /*Guarda las ultimas existencias de Calendario*/
        NumDia = Actual.Day; 
        NumMes = Actual.Month; 
        NumAni = Actual.Year;
        Dia.ClearOptions();
        Mes.ClearOptions();
        Anio.ClearOptions();

        //Llenado de día 
        List<string> lista = new List<string>();
        // Days of the current month. Dropdown index = day - 1.
        for (int i = 1; i <= DateTime.DaysInMonth(NumAni, NumMes); i++)
        {
            lista.Add(i.ToString());
        }
        Dia.AddOptions(lista);
        Dia.value = NumDia - 1;

        //LLenado de mes
        lista.Clear();

        for (int i = 0; i < 12; i++)
        {
            switch (i)
            {
                case 0:
                    lista.Add("Enero");
                    break;
                case 1:
                    lista.Add("Febrero");
                    break;
                case 2:
                    lista.Add("Marzo");
                    break;
                case 3:
                    lista.Add("Abril");
                    break;
                case 4:
                    lista.Add("Mayo");
                    break;
                case 5:
                    lista.Add("Junio");
                    break;
                case 6:
                    lista.Add("Julio");
                    break;
                case 7:
                    lista.Add("Agosto");
                    break;
                case 8:
                    lista.Add("Septiembre");
                    break;
                case 9:
                    lista.Add("Octubre");
                    break;
                case 10:
                    lista.Add("Noviembre");
                    break;
                case 11:
                    lista.Add("Diciembre");
                    break;
                default:
                    break;
            }
        }
        Mes.AddOptions(lista);
        Mes.value = NumMes - 1;

        //LLenado de años
        lista.Clear();
        // Years run from newest to oldest, 101 entries, so index i is the year minus i. Every year
        // read from a dropdown relies on this.
        for (int i = 0; i <= 100; i++)
        {
            lista.Add((NumAni - i).ToString());
        }
        Anio.AddOptions(lista);
        Anio.value = 0;
    }

    /// <summary>
    /// Función para volver a calcular el número de días que tiene el mes seleccionado en calendario
    /// </summary>
    public void RecalcularFecha()
    {
        // Keeps the chosen day index. Dropdown.value is clamped to the new option count, so day 31
        // becomes the last valid day of a shorter month.
        int auxDia = Dia.value;
        Dia.ClearOptions();
        List<string> listaAuxiliar = new List<string>();

        // Mes.value + 1 gives month 1–12. The year is Actual.Year minus the year index.
        for (int i = 1; i <= DateTime.DaysInMonth(Actual.Year - Anio.value, Mes.value + 1); i++)
        {
            listaAuxiliar.Add(i.ToString());
        }
        Dia.AddOptions(listaAuxiliar);
        Dia.value = auxDia;
    }

    /// <summary>
    /// Función que se invoca al momento de que la respuesta de la lista de paises de la API es positiva
    /// </summary>
    public void ConsultarPaises()
    {
        Paises pis = new Paises();
        pis = JsonUtility.FromJson<Paises>(ConsultaPaises.Resultado);

        List<string> listaAuxiliar = new List<string>();

        DropPaises.ClearOptions();
        EditorPais.ClearOptions();
        for (int i = 0; i < pis.PAISES.Length; i++)
        {
            listaAuxiliar.Add(pis.PAISES[i].NOMBRE);
            ListaPaises.Add(pis.PAISES[i].PAIS);
        }
        EditorPais.AddOptions(listaAuxiliar);
        DropPaises.AddOptions(listaAuxiliar);

        //Caso de edicion de usuario
        if (Registrado)
        {
            // Editar.Elementos[7] holds the country key. IndexOf returns -1 when the key is not in
            // the list.
            EditorPais.value = ListaPaises.IndexOf(Editar.Elementos[7].Cadena);
        }

        //Caso de registro de usuario

        DropPaises.value = 0;
        // Registered users drive the editor dropdowns and new users the registration ones.
        // ListaPaises[i] is the key behind option i.
        ConsultaEstados.ReemplazarCabecera("pPaisClave", Registrado ? ListaPaises[EditorPais.value] : ListaPaises[DropPaises.value]);
    }

    /// <summary>
    /// Función que se invoca al momento de que la respuesta de la lista de estados de la API es positiva
    /// </summary>
    public void ConsultarEstados()
    {
        Estados pis = new Estados();
        pis = JsonUtility.FromJson<Estados>(ConsultaEstados.Resultado);

        List<string> listaAuxiliar = new List<string>();

        DropEstados.ClearOptions();
        EditorEstado.ClearOptions();
        // Option i of both dropdowns and ListaEstados[i] must stay aligned, so all three are
        // rebuilt together.
        ListaEstados.Clear();
        for (int i = 0; i < pis.ESTADOS.Length; i++)
        {
            listaAuxiliar.Add(pis.ESTADOS[i].NOMBRE);
            ListaEstados.Add(pis.ESTADOS[i].ESTADO);
        }
        EditorEstado.AddOptions(listaAuxiliar);
        DropEstados.AddOptions(listaAuxiliar);
        //Caso de edicion de usuario
        if (Registrado)
        {
            EditorEstado.value = ListaEstados.IndexOf(Editar.Elementos[8].Entero.ToString());
        }
        //Caso de registro de usuario
        DropEstados.value = 0;
        ConsultaCiudades.ReemplazarCabecera("pPaisClave", Registrado ? ListaPaises[EditorPais.value] : ListaPaises[DropPaises.value]);
        ConsultaCiudades.ReemplazarCabecera("pEntFedNum", Registrado ? ListaEstados[EditorEstado.value] : ListaEstados[DropEstados.value]);
        // A states response immediately requests the cities of the chosen state.
        ConsultaCiudades.ConsultaConHeaders();
    }

    /// <summary>
    /// Función que se invoca al momento de que la respuesta de la lista de ciudades de la API es positiva
    /// </summary>
    public void ConsultarCiudades()
    {
        Ciudades pis = new Ciudades();
        pis = JsonUtility.FromJson<Ciudades>(ConsultaCiudades.Resultado);
        List<string> listaAuxiliar = new List<string>();
        DropCiudades.ClearOptions();
        EditorCiudad.ClearOptions();
        ListaCiudades.Clear();
        for (int i = 0; i < pis.CIUDADES.Length; i++)
        {
            listaAuxiliar.Add(pis.CIUDADES[i].NOMBRE);
            ListaCiudades.Add(pis.CIUDADES[i].CIUDAD);
        }
        EditorCiudad.AddOptions(listaAuxiliar);
        DropCiudades.AddOptions(listaAuxiliar);
        //Caso de edicion de usuario
        if (Registrado)
        {
            EditorCiudad.value = ListaCiudades.IndexOf(Editar.Elementos[9].Entero.ToString());
        }
        //Caso de registro de usuario
        DropCiudades.value = 0;
        ConsultaColonias.ReemplazarCabecera("pPaisClave", Registrado ? ListaPaises[EditorPais.value] : ListaPaises[DropPaises.value]);
        ConsultaColonias.ReemplazarCabecera("pEntFedNum", Registrado ? ListaEstados[EditorEstado.value] : ListaEstados[DropEstados.value]);
        ConsultaColonias.ReemplazarCabecera("pMpoNum", Registrado ? ListaCiudades[EditorCiudad.value] : ListaCiudades[DropCiudades.value]);
    }

    /// <summary>
    /// Función que se invoca al momento de que la respuesta de la lista de colonias de la API es positiva
    /// </summary>
    public void ConsultarColonias()
    {
        Colonias pis = new Colonias();
        pis = JsonUtility.FromJson<Colonias>(ConsultaColonias.Resultado);
        List<string> listaAuxiliar = new List<string>();
        DropColonias.ClearOptions();
        EditorColonia.ClearOptions();
        ListaColonias.Clear();
        for (int i = 0; i < pis.COLONIAS.Length; i++)
        {
            listaAuxiliar.Add(pis.COLONIAS[i].NOMBRE);
            ListaColonias.Add(pis.COLONIAS[i].COLONIA);
        }
        EditorColonia.AddOptions(listaAuxiliar);
        DropColonias.AddOptions(listaAuxiliar);
        // Always aligned to the stored neighbourhood, even during registration.
        EditorColonia.value = ListaColonias.IndexOf(Editar.Elementos[10].Entero.ToString());
        DropColonias.value = 0;
    }

    /// <summary>
    /// Función que cambia los paises cada vez que el valor de selección en la lista es diferente
    /// </summary>
    public void CambiandoPais()
    {
        // Placeholders stay until the new query results replace them.
        DropEstados.ClearOptions();
        DropEstados.AddOptions(
            new List<string> {
                "Cargando..."
            });
        DropCiudades.ClearOptions();
        DropCiudades.AddOptions(
            new List<string> {
                "Cargando..."
            });
        EditorEstado.ClearOptions();
        EditorEstado.AddOptions(
            new List<string> {
                "Cargando..."
            });
        EditorCiudad.ClearOptions();
        EditorCiudad.AddOptions(
            new List<string> {
                "Cargando..."
            });
        ConsultaEstados.ReemplazarCabecera("pPaisClave", Registrado ? ListaPaises[EditorPais.value] : ListaPaises[DropPaises.value]);
    }
    
    /// <summary>
    /// Función que cambia los estados cada vez que el valor de selección en la lista es diferente
    /// </summary>
    public void CambiandoEstado()
    {
        DropCiudades.ClearOptions();
        DropCiudades.AddOptions(
            new List<string> {
                "Cargando..."
            });
        EditorCiudad.ClearOptions();
        EditorCiudad.AddOptions(
            new List<string> {
                "Cargando..."
            });
        ConsultaCiudades.ReemplazarCabecera("pPaisClave", Registrado ? ListaPaises[EditorPais.value] : ListaPaises[DropPaises.value]);
        ConsultaCiudades.ReemplazarCabecera("pEntFedNum", Registrado ? ListaEstados[EditorEstado.value] : ListaEstados[DropEstados.value]);
    }

    /// <summary>
    /// Función que cambia las ciudades cada vez que el valor de selección en la lista es diferente
    /// </summary>
    public void CambiandoCiudad()
    {
        ConsultaColonias.ReemplazarCabecera("pPaisClave", Registrado ? ListaPaises[EditorPais.value] : ListaPaises[DropPaises.value]);
        ConsultaColonias.ReemplazarCabecera("pEntFedNum", Registrado ? ListaEstados[EditorEstado.value] : ListaEstados[DropEstados.value]);
        ConsultaColonias.ReemplazarCabecera("pMpoNum", Registrado ? ListaCiudades[EditorCiudad.value] : ListaCiudades[DropCiudades.value]);
        ConsultaColonias.ReemplazarCabecera("pCp", Registrado ? InputCP.text : CampoEntradaCP.text);
    }

    /// <summary>
    /// Función para llenar el texto en la sección de registro de usuario utilizando la Union de nombre  y apellidos de usuario
    /// </summary>
    public void LlenarNombreCompleto()
    {
        TextoNombreCompleto.text = InputRegistroNombreUsuario.text + " " + InputRegistroApellidoUsuario.text;
    }

    /// <summary>
    /// Función para llenar el texto de la pantalla de fecha de nacimiento utilizando las selecciones de Dropdown
    /// </summary>
    public void LlenarFechaNacimiento(Text TextoFecha)
    {
        // Indices become a date. Day and month indices 4 and 1 give "05/02", and year index 30
        // gives the current year minus 30.
        NumDia = (Registrado ? EditorDia.value : Dia.value) + 1;
        NumMes = (Registrado ? EditorMes.value : Mes.value) + 1;
        NumAni = DateTime.Now.Year - (Registrado ? EditorAnio.value : Anio.value);
        TextoFecha.text = (NumDia < 10 ? "0" : string.Empty) + NumDia + "/" + (NumMes < 10 ? "0" : string.Empty) + NumMes + "/" + NumAni;
        // Elementos[3] is the full name, joined from Elementos[4] and [5].
        Editar.Elementos[3].Cadena = Editar.Elementos[4].CadenaEntrada.text + " " + Editar.Elementos[5].CadenaEntrada.text;
    }

    /// <summary>
    /// Función para comprobar que los campos de registro de usuario no estén vacíos
    /// </summary>
    public void ComprobarFormatosCorrectos()
    {
        if (string.IsNullOrEmpty(InputRegistroNombreUsuario.text))
        {
            LabelErrores.text = "El nombre no puede estar vacío";
            VM.showPopUp(15);
            return;
        }
        if (string.IsNullOrEmpty(InputRegistroApellidoUsuario.text))
        {
            LabelErrores.text = "El apellido no puede estar vacío";
            VM.showPopUp(15);
            return;
        }
        if (string.IsNullOrEmpty(InputRegistroCorreoUsuario.text))
        {
            LabelErrores.text = "Ingresa un correo válido";
            VM.showPopUp(15);
            return;
        }
        if (string.IsNullOrEmpty(InputRegistroContrasenia.text))
        {
            LabelErrores.text = "La contraseña no puede estar vacía";
            VM.showPopUp(15);
            return;
        }

        // Passwords need at least 8 characters.
        if (InputRegistroContrasenia.text.Length < 8)
        {
            LabelErrores.text = "La contraseña debe tener al menos 8 caracteres";
            VM.showPopUp(15);
            return;
        }

        if (string.IsNullOrEmpty(InputRegistroConfirmaContrasenia.text) || !InputRegistroContrasenia.text.Equals(InputRegistroConfirmaContrasenia.text))
        {
            LabelErrores.text = "Confirma correctamente tu contraseña";
            VM.showPopUp(15);
            return;
        }
        // Phone numbers need at least 8 characters, with no digit check.
        if (string.IsNullOrEmpty(InputRegistroTelefono.text) || InputRegistroTelefono.text.Length < 8)
        {
            LabelErrores.text = "Ingresa un teléfono válido";
            VM.showPopUp(15);
            return;
        }
        // Dot-separated local part of word characters and symbols. Domain is either labels ending
        // in a 2–4 letter suffix or four dotted numbers of 1–3 digits.
        if (string.IsNullOrEmpty(InputRegistroCorreoUsuario.text) || !Regex.IsMatch(InputRegistroCorreoUsuario.text, @"^[\w!#$%&'*+\-/=?\^_`{|}~]+(\.[\w!#$%&'*+\-/=?\^_`{|}~]+)*@((([\-\w]+\.)+[a-zA-Z]{2,4})|(([0-9]{1,3}\.){3}[0-9]{1,3}))$", RegexOptions.IgnoreCase))
        {
            LabelErrores.text = "Ingresa un correo válido";
            VM.showPopUp(15);
            return;
        }
        if (!TogTerminos.isOn)
        {
            LabelErrores.text = "Debes aceptar el aviso de privacidad";
            VM.showPopUp(15);
            return;
        }
        if (!TogPrivacidad.isOn)
        {
            LabelErrores.text = "Debes aceptar los términos y condiciones";
            VM.showPopUp(15);
            return;
        }
        //Caso en el que todos los campos son correctos
        Registrar.ConsultaHeadersPost();
        V.ActivarPantallaBloqueo("Registrando usuario...");
    }

    /// <summary>
    /// Función de limpiar los campos de registro de usuario una vez que el registro haya sido exitoso
    /// </summary>
    public void LimpiarCamposRegistro()
    {
        InputRegistroNombreUsuario.text = string.Empty;
        InputRegistroApellidoUsuario.text = string.Empty;
        InputRegistroCorreoUsuario.text = string.Empty;
        InputRegistroContrasenia.text = string.Empty;
        InputRegistroConfirmaContrasenia.text = string.Empty;
        InputRegistroTelefono.text = string.Empty;
        TextoNombreCompleto.text = string.Empty;
        TogTerminos.isOn = false;
        TogPrivacidad.isOn = false;
        CalculoInicialFecha();
    }

    /// <summary>
    /// Funcion que convierte las opciones seleccionadas de los Dropdown en Strings de valor entero para posteriormente
    /// ser almacenada en la consulta
    /// </summary>
    public void ReemplazarLugaresConID()
    {
        // int.Parse throws if a key is not numeric. The Elementos positions must match the field
        // order configured on Registrar.
        Registrar.Elementos[6].Entero = int.Parse(ListaPaises[DropPaises.value]);
        Registrar.Elementos[7].Entero = int.Parse(ListaEstados[DropEstados.value]);
        Registrar.Elementos[8].Entero = int.Parse(ListaCiudades[DropCiudades.value]);
        // -1 is sent when there are no neighbourhoods to choose from.
        Registrar.Elementos[9].Entero = int.Parse(ListaColonias.Count > 0 ? ListaColonias[DropColonias.value] : "-1");
        Registrar.Elementos[18].Entero = LoginDesdeFacebook ? 1 : 0;
        // The literal text "null" is sent when the account is not linked to Facebook.
        Registrar.Elementos[19].Cadena = LoginDesdeFacebook ? IDFacebook : "null";


        /*-------------------ACTULIZACIÓN -----------------------*/
        Editar.Elementos[7].Cadena = ListaPaises[EditorPais.value];
        Editar.Elementos[8].Entero = int.Parse(ListaEstados[EditorEstado.value]);
        Editar.Elementos[9].Entero = int.Parse(ListaCiudades[EditorCiudad.value]);
        Editar.Elementos[10].Entero = int.Parse(ListaColonias.Count > 0 ? ListaColonias[EditorColonia.value] : "-1");
    }

    /// <summary>
    /// Función que comprueba el error devuelto por la API
    /// </summary>
    public void InterpretarErrores()
    {
        Debug.Log(name + "Error encontrado");
        Errores er = new Errores();

        // A response that is not JSON makes FromJson throw, and is reported as a connection error.
        try
        {
            er = JsonUtility.FromJson<Errores>(Registrar.Resultado);
        }
        catch
        {
            LabelErrores.text = "Error de conexión, intenta de nuevo más tarde.";
            VM.showPopUp(15);
            return;
        }
        switch (Registrar.CasoDeError)
        {
            case 0:
                LabelErrores.text = "El email ya se encuentra registrado.";
                break;
            case 1:
                LabelErrores.text = "Email y/o contraseña no pueden ser nulos.";
                break;
            default:
                LabelErrores.text = "Error desconocido intenta de nuevo.";
                break;
        }
        VM.showPopUp(15);
    }

    /// <summary>
    /// Función para guardar la información de la respuesta de la consulta de registro de usuario
    /// </summary>
    public void GuardarUsuarioEnLocal()
    {
        ResultadosRegistro data = new ResultadosRegistro();
        data = JsonUtility.FromJson<ResultadosRegistro>(Registrar.Resultado);
        Editar.Elementos[0].Entero = data.CONTACTO_ID;
        ResultadoLogin result = new ResultadoLogin();
        result.CONTACTO_ID = data.CONTACTO_ID;
        result.EMAIL = Registrar.Elementos[0].CadenaEntrada.text;
        result.CELULAR = Registrar.Elementos[1].CadenaEntrada.text;
        result.NOMBRE = Registrar.Elementos[3].CadenaEntrada.text;
        result.APELLIDOS = Registrar.Elementos[4].CadenaEntrada.text;
        result.FECHANACIMIENTO = Registrar.Elementos[5].TextoFijo.text;
        // dd/MM/yyyy matches the day/month/year split used in LlenarDatosUsuario.
        result.FECHAALTA = DateTime.Now.ToString("dd/MM/yyyy");
        result.PAIS = Registrar.Elementos[6].Entero.ToString();
        result.ESTADO = Registrar.Elementos[7].Entero;
        result.MUNICIPIO = Registrar.Elementos[8].Entero;
        result.LOCALIDAD = Registrar.Elementos[9].Entero.ToString();
        result.CP = CodigoPostalRegistro.text;

        result.ACEPTAPUBLICIDADMAIL = ToggleRecibirPorMail.isOn ? 1 : 0;
        result.ACEPTAPUBLICIDADSMS = ToggleRecibirPorSMS.isOn ? 1 : 0;
        result.PREFIERECONTACTO = "C";
        // The password is never written to the local file.
        result.PASSWORD = string.Empty;
        result.TERMINOS_CONDICIONES = 1;
        result.CONDICIONES_COMERCIALES = 1;
        result.ID_FACEBOOK = ID_FB;
        result.REGISTRADO = false;

        File.WriteAllText(Application.persistentDataPath + "/usr.json", JsonUtility.ToJson(result, true));
        Debug.Log("Archivo escrito exitosamente en: " + Application.persistentDataPath + "/usr.json");
        VM.showPopUp(16);
        LabelNombreUsuario.text = TextoNombreCompleto.text;
        Registrado = true;
        LlenarDatosUsuario();
    }

    public void IrAEditarCuenta(Toggle Tog)
    {
        // Already on screen 14, so nothing is done. The toggle is disabled after use so it cannot
        // trigger again.
        if (V.activeView == 14)
            return;
        if (Tog.isOn)
        {
            V.goToIndexNoMov(14);
            Tog.interactable = false;
        }
        if (V.PantallasAtras.Contains(13))
        {
            V.PantallasAtras.Remove(13);
        }
    }

    /// <summary>
    /// Función para editar la informacion de la cuenta de usuario
    /// </summary>
    public void LlenarDatosUsuario()
    {
        string ContenidoUsuario = File.ReadAllText(Application.persistentDataPath + "/usr.json");
        ResultadoLogin data = new ResultadoLogin();
        data = JsonUtility.FromJson<ResultadoLogin>(ContenidoUsuario);
        Id_User = data.CONTACTO_ID;
        NombreCompletoCliente = data.NOMBRECOMPLETO;
        // JsonUtility leaves a missing int at 0, so the id then falls back to PlayerPrefs.
        if (Id_User == 0)
        {
            Id_User = PlayerPrefs.GetInt("Id_userr");
        }
        ScriptInstalaciones SC = FindObjectOfType<ScriptInstalaciones>();
        // Every installation query needs the current contact id header before it runs.
        SC.ConsultaInstalacionesPEAGRE.ReemplazarCabecera("pContacto_id", Id_User.ToString());
        SC.ConsultaInstalacionesCU.ReemplazarCabecera("pContacto_id", Id_User.ToString());
        SC.ConsultaInstalacionesTECA.ReemplazarCabecera("pContacto_id", Id_User.ToString());
        SC.ConsultaInstalacionesAGRE.ReemplazarCabecera("pContacto_id", Id_User.ToString());
        SC.ConsultaAgenda.ReemplazarCabecera("pContacto_id", Id_User.ToString());
        SC.consultaUnicaInstalacion.ReemplazarCabecera("pContacto_id", Id_User.ToString());
        SC.consultaInstalacionConFotos.ReemplazarCabecera("pContacto_id", Id_User.ToString());
        SC.consultaTODAS.ReemplazarCabecera("pContacto_id", Id_User.ToString());
        Editar.Elementos[0].Entero = data.CONTACTO_ID;

        LabelNombreUsuario.text = data.NOMBRE + " " + data.APELLIDOS;
        InputMail.text = data.EMAIL;
        InputTelefono.text = data.CELULAR;
        InputNombre.text = data.NOMBRE;
        InputApellidos.text = data.APELLIDOS;
        Debug.Log(data.FECHANACIMIENTO);
        string[] Fechanacimiento = data.FECHANACIMIENTO.Split('/');
        // Expects day/month/year. Replace removes every '0', which only works because a month
        // starting with "0" has a single digit after it: "05" becomes "5".
        ColocarFechaNacimiento(new DateTime(int.Parse(Fechanacimiento[2]), int.Parse(Fechanacimiento[1].StartsWith("0") ? Fechanacimiento[1].Replace("0", string.Empty) : Fechanacimiento[1]), int.Parse(Fechanacimiento[0])));
        indicePais = int.Parse(data.PAIS);
        indiceEstado = data.ESTADO;
        indiceMunicipio = data.MUNICIPIO;
        Editar.Elementos[7].Cadena = data.PAIS;
        Editar.Elementos[8].Entero = data.ESTADO;
        Editar.Elementos[9].Entero = data.MUNICIPIO;
        InputCP.text = data.CP;
        EditorAceptarMail.isOn = data.ACEPTAPUBLICIDADMAIL == 1 ? true : false;
        EditorAceptarSMS.isOn = data.ACEPTAPUBLICIDADSMS == 1 ? true : false;
        InputPassw.text = data.PASSWORD;
    }

    /// <summary>
    /// Fills the editor dropdowns from a birth date. The year index is the current year minus the
    /// birth year, valid only from 0 to 100.
    /// </summary>
    public void ColocarFechaNacimiento(DateTime FechaNacim)
    {
        Actual = FechaNacim; /*Guarda las ultimas existencias de Calendario*/
        NumDia = Actual.Day;
        NumMes = Actual.Month;
        NumAni = DateTime.Now.Year;
        EditorDia.ClearOptions();
        EditorMes.ClearOptions();
        EditorAnio.ClearOptions();

        //Llenado de día 
        List<string> lista = new List<string>();
        // Day count uses the birth year and month, so 29 February is offered in leap years.
        for (int i = 1; i <= DateTime.DaysInMonth(FechaNacim.Year, NumMes); i++)
        {
            lista.Add(i.ToString());
        }
        EditorDia.AddOptions(lista);
        EditorDia.value = FechaNacim.Day - 1;

        //LLenado de mes
        lista.Clear();

        for (int i = 0; i < 12; i++)
        {
            switch (i)
            {
                case 0:
                    lista.Add("Enero");
                    break;
                case 1:
                    lista.Add("Febrero");
                    break;
                case 2:
                    lista.Add("Marzo");
                    break;
                case 3:
                    lista.Add("Abril");
                    break;
                case 4:
                    lista.Add("Mayo");
                    break;
                case 5:
                    lista.Add("Junio");
                    break;
                case 6:
                    lista.Add("Julio");
                    break;
                case 7:
                    lista.Add("Agosto");
                    break;
                case 8:
                    lista.Add("Septiembre");
                    break;
                case 9:
                    lista.Add("Octubre");
                    break;
                case 10:
                    lista.Add("Noviembre");
                    break;
                case 11:
                    lista.Add("Diciembre");
                    break;
                default:
                    break;
            }
        }
        EditorMes.AddOptions(lista);
        EditorMes.value = FechaNacim.Month - 1;

        //LLenado de años
        lista.Clear();
        for (int i = 0; i <= 100; i++)
        {
            lista.Add((NumAni - i).ToString());
        }
        EditorAnio.AddOptions(lista);
        EditorAnio.value = DateTime.Now.Year - FechaNacim.Year;
    }

    /// <summary>
    /// Función para interpretar los errores en caso de que haya un problema una vez que se ha editado la informacion del úsuario
    /// </summary>
    public void InterpretarErroresEdicion()
    {
        Debug.Log(name + ":" + "Error encontrado");
        Errores er = new Errores();
        try
        {
            er = JsonUtility.FromJson<Errores>(Editar.Resultado);
        }
        catch
        {
            LabelErrores.text = "Error de conexión, intenta de nuevo más tarde.";
            VM.showPopUp(15);
            return;
        }
        switch (Editar.CasoDeError)
        {
            case 0:
                LabelErrores.text = "El email no puede ser nulo.";
                break;
            default:
                LabelErrores.text = "Error desconocido intenta de nuevo.";
                break;
        }
        VM.showPopUp(15);
    }

    /// <summary>
    /// Función para actualizar la informacion local del usuario
    /// </summary>
    public void ActualizarUsuarioEnLocal()
    {
        ResultadoLogin result = new ResultadoLogin();
        result.CONTACTO_ID = Editar.Elementos[0].Entero;
        result.EMAIL = Editar.Elementos[1].CadenaEntrada.text;
        result.CELULAR = Editar.Elementos[2].CadenaEntrada.text;
        result.NOMBRE = Editar.Elementos[4].CadenaEntrada.text;
        result.APELLIDOS = Editar.Elementos[5].CadenaEntrada.text;
        result.FECHANACIMIENTO = Editar.Elementos[6].TextoFijo.text;
        result.PAIS = Editar.Elementos[7].Cadena;
        result.ESTADO = Editar.Elementos[8].Entero;
        result.MUNICIPIO = Editar.Elementos[9].Entero;
        result.LOCALIDAD = Editar.Elementos[10].Entero.ToString();
        result.CP = InputCP.text;
        result.ACEPTAPUBLICIDADMAIL = EditorAceptarMail.isOn ? 1 : 0;
        result.ACEPTAPUBLICIDADSMS = EditorAceptarSMS.isOn ? 1 : 0;
        result.PREFIERECONTACTO = "C";
        result.PASSWORD = string.Empty;
        result.TERMINOS_CONDICIONES = 1;
        result.CONDICIONES_COMERCIALES = 1;
        result.ID_FACEBOOK = ID_FB;

        File.WriteAllText(Application.persistentDataPath + "/usr.json", JsonUtility.ToJson(result));
        Debug.Log("Archivo sobreescrito exitosamente en: " + Application.persistentDataPath + "/usr.json");
    }

    /// <summary>
    /// Función que llama a la API para hacer Login en caso de que los datos sean correctos
    /// </summary>
    public void Login()
    {
        if (string.IsNullOrEmpty(inputUserLogin.text.Trim()) || string.IsNullOrEmpty(inputPassLogin.text.Trim()))
        {
            LabelErrores.text = "Ingresa correo de usuario y contraseña";
            VM.showPopUp(15);
            return;
        }
        // Elementos 4–7 carry the device type, the operating system, the login kind and the device
        // id.
        ConsultaLogin.Elementos[4].Cadena = SystemInfo.deviceType.ToString(); //Metodo que maneja el unity para determinar el tipo de dispositivo
        ConsultaLogin.Elementos[5].Cadena = SystemInfo.operatingSystem; //Metodo que maneja el unity para determinar el sistema operativo

        ConsultaLogin.Elementos[6].Entero = 0;
        ConsultaLogin.Elementos[7].Cadena = FindObjectOfType<Notificador>().Id_dispositivo; //Id del dispositivo

        ConsultaLogin.ConsultaHeadersPost();
        V.ActivarPantallaBloqueo("Cargando...");
    }

    /// <summary>
    /// Función que prepara los datos de Login con la cuenta de Facebook
    /// </summary>
    public void LoginFaceBook()
    {
        ConsultaLogin.Elementos[0].CadenaEntrada.text = CorreoFB;
        ConsultaLogin.Elementos[1].CadenaEntrada.text = string.Empty;
        ConsultaLogin.Elementos[4].Cadena = SystemInfo.deviceType.ToString(); //Metodo que maneja el unity para determinar el tipo de dispositivo
        ConsultaLogin.Elementos[5].Cadena = SystemInfo.operatingSystem; //Metodo que maneja el unity para determinar el sistema operativo

        // 1 marks a Facebook login, which is sent with an empty password.
        ConsultaLogin.Elementos[6].Entero = 1;
        ConsultaLogin.Elementos[7].Cadena = FindObjectOfType<Notificador>().Id_dispositivo; //Id del dispositivo
    }

    /// <summary>
    /// Función que guarda la información de Login del usuario al celular
    /// </summary>
    public void GuardarUsuarioLogin()
    {
        ResultadoLogin result = new ResultadoLogin();
        result = JsonUtility.FromJson<ResultadoLogin>(ConsultaLogin.Resultado);
        // The password is blanked before the response is saved to disk.
        result.PASSWORD = string.Empty;
        result.REGISTRADO = false;
        File.WriteAllText(Application.persistentDataPath + "/usr.json", JsonUtility.ToJson(result, true));
        Debug.Log("Archivo guardado exitosamente en: " + Application.persistentDataPath + "/usr.json");
        Registrado = true;
        LlenarDatosUsuario();
    }

    /// <summary>
    /// Función que comprueba el resultado de la respuesta del login en caso de que haya algún error
    /// </summary>
    public void InterpretarErroresLogin()
    {
        Errores er = new Errores();
        try
        {
            er = JsonUtility.FromJson<Errores>(ConsultaLogin.Resultado);
        }
        catch
        {
            LabelErrores.text = "Error de conexión, intenta de nuevo más tarde.";
            VM.showPopUp(15);
            return;
        }
        switch (ConsultaLogin.CasoDeError)
        {
            case 0:
                LabelErrores.text = "El usuario no existe. \nVerifique Usuario y/o contraseña";
                break;
            default:
                LabelErrores.text = "Email y/o contraseña incorrectos.";
                break;
        }
        VM.showPopUp(15);
    }

    /// <summary>
    /// Función para cerrar sesión de Usuario
    /// </summary>
    public void CerrarSesion()
    {
        // DeleteAll also removes the "Id_userr" fallback read by LlenarDatosUsuario.
        File.Delete(Application.persistentDataPath + "/usr.json");
        PlayerPrefs.DeleteAll();
        Registrado = false;
    }

    //MODULO DE FACEBOOK
    //Funcion para login de facebook
    public void LoginFB()
    {
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    //Funcion para logear y obtener informacion del usuario si el login fue exitoso
    private void AuthCallback(ILoginResult result)
    {
        Debug.Log(result.RawResult);
        if (FB.IsLoggedIn)
        {
            //Accodiendo a usuario
            // AccessToken class will have session details
            var aToken = Facebook.Unity.AccessToken.CurrentAccessToken;

            // The Graph API /me response always includes "id", even though only the name and email
            // fields are requested.
            FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, (IGraphResult graphResult) =>
            {
                if (!string.IsNullOrEmpty(graphResult.Error))
                {
                    Debug.Log("No pudo sacar el mail " + graphResult.Error);
                    return;
                }
                CorreoFB = graphResult.ResultDictionary["email"] as string;
                NombreFB = graphResult.ResultDictionary["first_name"] as string;
                AppellFB = graphResult.ResultDictionary["last_name"] as string;
                IDFacebook= graphResult.ResultDictionary["id"] as string;
                InputRegistroNombreUsuario.text = NombreFB;
                InputRegistroApellidoUsuario.text = AppellFB;
                InputRegistroCorreoUsuario.text = CorreoFB;
                Debug.Log("Obtuvo el mail " + CorreoFB);
                // Checks whether this email already has an account before registration continues.
                ComprobarCorreo(CorreoFB);
        });
        }
        else
        {
            Debug.Log("User cancelled login");
            VM.showPopUp(44);
        }
    }

    //Initiate FB SDK
    public void FAcebookAwake()
    {
        //Inicializacion de SDK de Facebok
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    //Funcion que indica si la inicializacion fue exitosa
    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
    }

    //Funciones iportantes para el login de facebook
    private void OnHideUnity(bool isGameShown)
    {
        // Time stops while the Facebook UI covers the app and resumes when the app is shown again.
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// "null" is the same text sent at Registrar.Elementos[19] when Facebook is not linked.
    /// </summary>
    public void GuardarRegistroFB(bool AlmacenarFB)
    {
        LoginDesdeFacebook = AlmacenarFB;
        if (!AlmacenarFB)
            IDFacebook = "null";
    }

    public void PreguntaGuardarFB()
    {
        if (LoginDesdeFacebook)
        {
            GuardarUsuarioLoginFB();
        }
    }

    public void GuardarUsuarioLoginFB()
    {
        InputRegistroNombreUsuario.text = NombreFB;
        InputRegistroApellidoUsuario.text = AppellFB;
        InputRegistroCorreoUsuario.text = CorreoFB;
    }

    public void TerminarRegistroFB()
    {
        if (LoginDesdeFacebook)
        {
            CorreoFB = InputRegistroCorreoUsuario.text;
            ComprobarCorreo(CorreoFB);
            V.goBackTo(0);
        }
        else
        {
            V.goBackTo(0);
            VM.showPopUp(16);
        }
    }

    public void ComprobarCorreo(string CorreoConsultador)
    {
        Debug.Log("Consultar correo de " + CorreoConsultador);
        ConsultaCorreo.ReemplazarCabecera("pEmail", CorreoConsultador);
        ConsultaCorreo.ConsultaConHeaders();
    }

    public void ColocarCorreoRecuperacion(ConsultasAPI ConsultaRecuperaPass)
    {
        ConsultaRecuperaPass.Valores[0] = InputCorreoOlvidado.text;
    }

    public void InterpretarErroresOlvidada(ConsultasAPI ConsultaRecuperaPass)
    {
        Errores er = new Errores();
        try
        {
            er = JsonUtility.FromJson<Errores>(ConsultaRecuperaPass.Resultado);
        }
        catch
        {
            NotificacionEmergenteOlvidada.SetActive(true);
            TextoNotificacionOlvidado.text = "Error de conexión, intenta de nuevo más tarde.";
            return;
        }
        NotificacionEmergenteOlvidada.SetActive(true);
        switch (ConsultaRecuperaPass.CasoDeError)
        {
            case 0:
                TextoNotificacionOlvidado.text = "El usuario no existe verifique correo";
                break;
            default:
                TextoNotificacionOlvidado.text = "Email incorrecto";
                break;
        }
    }

    public void PasarPantallas()
    {
        // Ignored when not registered or while a transition runs. The profile button is disabled
        // to prevent opening the same screen twice.
        if (Registrado && !V.EnTransicion)
        {
            V.goToIndexNoMov(13);
            BotonPerfil.interactable = false;
            BotonCentral.interactable = true;
            BotonCalendario.interactable = true;
        }
    }
}
