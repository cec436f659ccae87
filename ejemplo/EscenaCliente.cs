// La escena "cliente": la app del cliente armada en código como la guarda su archivo de escena.
using System.Collections.Generic;
using PluginImagenes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Ejemplo
{
    public partial class EscenaCliente : Escena
    {
        /// <summary>
        /// The api string goes straight to the Escena base. This class keeps no copy of it, and all
        /// the building happens in Construir.
        /// </summary>
        public EscenaCliente(string api) : base(api) { }

        /// <summary>
        /// Texts keyed by number are handed to Esqueleto at the start of Construir. The keys are
        /// not contiguous and their order in the initializer does not matter. Indexer initializers
        /// only set entries, so a repeated key would silently overwrite the earlier text instead of
        /// throwing.
        /// </summary>
        static readonly Dictionary<int, string> Mensajes = new Dictionary<int, string>
        {
            [2] = "Marca al menos un producto para continuar.",
            [3] = "No hay instaladores de esos productos cerca de la dirección.",
            [4] = "El instalador aún no tiene fotos.",
            [6] = "No tienes instalaciones en este estado.",
            [8] = "¿Por qué cancelas la instalación?",
            [7] = "¿Enviar la solicitud de instalación a este instalador?",
            [11] = "Elige un instalador para enviarle la solicitud.",
            [18] = "El instalador subió fotos para que las autorices.",
            [31] = "Califica al instalador.",
            [16] = "¡Registro exitoso! Revisa tu correo para confirmar tu cuenta.",
            [39] = "Bienvenido a Syrorel. Inicia sesión o regístrate para continuar.",
            [44] = "No se pudo iniciar sesión con Facebook.",
        };

        /// <summary>
        /// Builds the scene in a fixed order: skeleton, placements, scripts, Lugares* steps, the
        /// Llenar loop, then event wiring. The wiring steps read script fields that are assigned
        /// earlier, such as registro.PantallaLogin and gestor.PadreProductos, so they must stay
        /// after the Lugares* calls and the Llenar loop.
        /// </summary>
        protected override void Construir()
        {
            Esqueleto(17, 45, Mensajes);

            // Encabezado con el nombre del usuario, inicio de sesión (encima de todo), menú principal (pantalla 0)
            // y nueva instalación (pantalla 2, la que abre un usuario sin instalaciones)
            Ubicar(Contenedor("Encabezado", Canvas), "LabelNombreUsuario");
            // The three bar buttons become registro.BotonPerfil, BotonCentral and BotonCalendario.
            // Menu and ConsultasDeLugares wire them later.
            Ubicar(Contenedor("BarraMenu", Canvas), "BotonPerfil", "BotonCentral", "BotonCalendario");
            // This login container is reused further down for the forgotten-password field and its
            // notification panel, not only for the two credential fields.
            var login = Contenedor("PantallaLogin", Canvas);
            var menu = Contenedor("PantallaMenuPrincipal", Pantalla(0));
            Contenedor("PantallaNuevaInstalacion", Pantalla(2));
            Ubicar(login, "inputUserLogin", "inputPassLogin");
            Ubicar(menu, "TextoInstalacionesSolicitadas", "TextoInstalacionesCurso", "TextoInstalacionesTerminadas",
                "imagenPendientes", "calificacionesPendientes", "BotonesMenuPrincipal");
            // UnionWith adds the three names to the Enmarcar set, and a name already present is
            // not added twice.
            Enmarcar.UnionWith(new[] { "TextoInstalacionesSolicitadas", "TextoInstalacionesCurso", "TextoInstalacionesTerminadas" });
            // Registro (pantalla 1), perfil (13) y edición de la cuenta (14); recuperar la contraseña desde el inicio de sesión
            Ubicar(Pantalla(1), "InputRegistroNombreUsuario", "InputRegistroApellidoUsuario", "TextoNombreCompleto", "InputRegistroCorreoUsuario",
                "InputRegistroContrasenia", "InputRegistroConfirmaContrasenia", "InputRegistroTelefono", "Dia", "Mes", "Anio", "TextoFechaNacimiento",
                "DropPaises", "DropEstados", "DropCiudades", "DropColonias", "CodigoPostalRegistro", "ToggleRecibirPorMail", "ToggleRecibirPorSMS", "TogTerminos", "TogPrivacidad");
            // These screen-14 fields are the ones the Editar body in ConsultasDeCuenta binds,
            // through InputMail, InputTelefono, InputCP, InputPassw and the others.
            Ubicar(Pantalla(14), "InputMail", "InputTelefono", "InputNombre", "InputApellidos", "EditorDia", "EditorMes", "EditorAnio",
                "EditorPais", "EditorEstado", "EditorCiudad", "InputCP", "EditorColonia", "EditorAceptarMail", "EditorAceptarSMS", "InputPassw");
            Ubicar(login, "InputCorreoOlvidado");
            Ubicar(Contenedor("NotificacionEmergenteOlvidada", login), "TextoNotificacionOlvidado");
            Ubicar(PopUp(15), "LabelErrores");
            Ubicar(PopUp(29), "labelError");
            // Keep this 3 in step with the three-entry loop over BotonesMenuPrincipal in
            // ConsultasDeInstalaciones. That loop indexes elements 0 to 2.
            Tamanios["BotonesMenuPrincipal"] = 3;

            // Unity UI only dispatches clicks, edits and drags while an EventSystem exists in the
            // scene. Every onClick and onValueChanged connection made below depends on this
            // object.
            Nuevo("EventSystem", null).AddComponent<EventSystem>().gameObject.AddComponent<DragCorrector>();
            // The list keeps the created scripts so the Llenar loop can fill each one after the
            // Lugares* steps have made the objects it needs.
            var scripts = new List<MonoBehaviour>
            {
                Script<Notificador>(), Script<ScriptRegistro>(), Script<GestorInstalaciones>(), Script<ScriptInstalaciones>(),
                Script<ScriptProductos>(), Script<ConsultadorProductos>(), Script<ScriptInstalador>(), Script<ScriptInstaladores>(),
                Script<Administrador>(), Script<ManagerFotos>(), Script<ErroresYUtilidades>(), Script<ScannerQR>(), Script<AppQR>(),
            };
            Omitir.UnionWith(new[] { "InstanciaGuardada", "ListaPosiblesInstaladores" });
            var registro = Componente<ScriptRegistro>();
            // The chained assignment gives both fields one InputField. The postal-code wiring in
            // ConsultasDeLugares goes through CampoEntradaCP, and the codigoPostal element of the
            // Registrar body goes through CodigoPostalRegistro, so both act on the same control.
            registro.CampoEntradaCP = registro.CodigoPostalRegistro = Entrada("CodigoPostalRegistro", Pantalla(1));
            // PantallaEdicion points at screen 13. In the shown code, that screen holds the
            // edit-account toggle and the log-out button, while the edit fields themselves live on
            // screen 14.
            registro.PantallaEdicion = Pantalla(13).gameObject;
            // PantallaCalendario takes screen 11, where LugaresDeInstalaciones puts
            // PadreInstalacionesEnCurso. AgendaCliente is placed on screen 13 instead.
            registro.PantallaCalendario = Pantalla(11).gameObject;
            // These three calls create objects and assign script fields before the Llenar loop.
            // Moving them after it would leave the loop without those objects.
            LugaresDeProductos();
            LugaresDeSolicitud();
            LugaresDeInstalaciones();
            foreach (var s in scripts) Llenar(s);
            // This is hidden only after Llenar, since the panel is reached through the script
            // field. It stays off until the recovery query succeeds and ConectarActivar turns it
            // back on.
            registro.NotificacionEmergenteOlvidada.SetActive(false);
            ConsultasDeProductos();
            ConsultasDeSolicitud();
            ConsultasDeInstalaciones();

            // Creates the account, place, login and installation queries. ConsultasDeCuenta runs
            // inside it before ConsultasDeLugares.
            ConsultasDeSesion();
            // Menu must run last. It looks up TogAgenda and BotonVerDia, which
            // ConsultasDeInstalaciones creates, and TogEditarCuenta, which ConsultasDeLugares
            // creates. Calling it earlier would find none of them.
            Menu();
        }

        /// <summary>La barra del menú: perfil, la pantalla 2 (la que el código llama menú principal, donde empieza una nueva
        /// instalación), la agenda y el regreso al menú; los toggles de menú, agenda y editar la cuenta en un grupo.</summary>
        void Menu()
        {
            // TogMenu is created in the parent of TogAgenda, which ConsultasDeInstalaciones placed
            // under BotonPerfil's parent, so both toggles share the bar.
            var registro = Componente<ScriptRegistro>();
            var agenda = Objeto<Toggle>("TogAgenda");
            var alMenu = Interruptor("TogMenu", agenda.transform.parent);
            // IrAMenu receives the toggle itself, so the handler can read which way the value
            // changed.
            Conectar(alMenu.onValueChanged, Componente<ErroresYUtilidades>(), "IrAMenu", alMenu);
            // Dejar una pantalla por la barra, por atrás o por el detalle de un día de la agenda habilita el perfil y apaga los
            // toggles (antes de cambiar de pantalla, con la del toggle aún a la vista; el perfil se bloquea después al abrirlo)
            GrupoDelMenu(new Selectable[] { registro.BotonPerfil },
                new[] { registro.BotonPerfil, registro.BotonCentral, registro.BotonCalendario, Vista.BotonAtras, Objeto<Button>("BotonVerDia") },
                alMenu, agenda, Objeto<Toggle>("TogEditarCuenta"));
            Conectar(registro.BotonPerfil.onClick, registro, "PasarPantallas");
            // Index 2 is the screen that holds PantallaNuevaInstalacion in Construir. The calendar
            // handler that follows sets agenda.isOn through its setter name. Toggle raises
            // onValueChanged only when the value actually changes, so pressing the calendar while
            // the agenda toggle is already on does not ask PreguntarPorAgenda again.
            Conectar(registro.BotonCentral.onClick, Vista, "goToIndexNoMov", 2);
            // El calendario enciende el toggle de la agenda
            Conectar(registro.BotonCalendario.onClick, agenda, "set_isOn", true);
        }

        /// <summary>Países, estados, ciudades y colonias: cada nivel se pide con las claves elegidas arriba de él.</summary>
        void ConsultasDeLugares(ScriptRegistro r)
        {
            var paises = Consulta("ConsultaPaises", "/api/paises");
            var estados = Consulta("ConsultaEstados", "/api/estados");
            var ciudades = Consulta("ConsultaCiudades", "/api/ciudades");
            var colonias = Consulta("ConsultaColonias", "/api/colonias");
            Conectar(paises.EventoExito, r, "ConsultarPaises");
            // A successful country query chains straight into the state query, and a successful
            // city query likewise chains into colonias. There is no such link from states to
            // cities, which are only asked for when a state dropdown changes.
            Conectar(paises.EventoExito, estados, "ConsultaConHeaders");
            Conectar(estados.EventoExito, r, "ConsultarEstados");
            Conectar(ciudades.EventoExito, r, "ConsultarCiudades");
            // These listeners are registered in this order, so CambiandoCiudad runs after
            // ConsultarCiudades has handled the result and before the colonias request goes out.
            Conectar(ciudades.EventoExito, r, "CambiandoCiudad");
            Conectar(ciudades.EventoExito, colonias, "ConsultaConHeaders");
            Conectar(colonias.EventoExito, r, "ConsultarColonias");
            // The registration dropdowns and the edit dropdowns share the same handler and the
            // same next-level query. For example, changing the country in either DropPaises or
            // EditorPais calls CambiandoPais and then asks the one estados query.
            foreach (var (lista, manejador, consulta) in new[] { (r.DropPaises, "CambiandoPais", estados), (r.EditorPais, "CambiandoPais", estados),
                (r.DropEstados, "CambiandoEstado", ciudades), (r.EditorEstado, "CambiandoEstado", ciudades),
                (r.DropCiudades, "CambiandoCiudad", colonias), (r.EditorCiudad, "CambiandoCiudad", colonias) })
            {
                Conectar(lista.onValueChanged, r, manejador);
                Conectar(lista.onValueChanged, consulta, "ConsultaConHeaders");
            }
            // El código postal del registro (1) y el de la edición (14) piden sus colonias
            foreach (var cp in new[] { r.CampoEntradaCP, r.InputCP })
            {
                // onEndEdit also fires when the field loses focus with unchanged text, so a
                // colonias request goes out each time editing ends.
                Conectar(cp.onEndEdit, r, "CambiandoCiudad");
                Conectar(cp.onEndEdit, colonias, "ConsultaConHeaders");
            }

            // Registro: nombre completo a la vista; el botón pasa los lugares y la fecha de nacimiento a la consulta y valida
            Conectar(r.InputRegistroNombreUsuario.onEndEdit, r, "LlenarNombreCompleto");
            Conectar(r.InputRegistroApellidoUsuario.onEndEdit, r, "LlenarNombreCompleto");
            // Only month and year trigger RecalcularFecha; Dia is not wired here.
            foreach (var lista in new[] { r.Mes, r.Anio }) Conectar(lista.onValueChanged, r, "RecalcularFecha");
            var registrarse = Boton("BotonRegistrarse", r.PantallaLogin.transform, "Regístrate");
            ConectarActivar(registrarse.onClick, r.PantallaLogin, false);
            Conectar(registrarse.onClick, Emergentes, "hidePopUp");
            Conectar(registrarse.onClick, Vista, "goToIndexNoMov", 1);
            // Asking for countries here starts the chain that also fills the states, through the
            // paises-to-estados link above.
            Conectar(registrarse.onClick, paises, "ConsultaConHeaders");
            var registrar = Boton("BotonRegistrar", Pantalla(1), "Registrarme");
            // The order matters. The birth date is written into TextoFechaNacimiento, which the
            // Registrar body reads through DeTexto, before ComprobarFormatosCorrectos runs as the
            // last listener.
            Conectar(registrar.onClick, r, "ReemplazarLugaresConID");
            Conectar(registrar.onClick, r, "LlenarFechaNacimiento", r.TextoFechaNacimiento);
            Conectar(registrar.onClick, r, "ComprobarFormatosCorrectos");
            // Terminar lee el correo recién registrado (el registro con Facebook entra con él) y luego limpia el formulario
            var terminar = Boton("BotonTerminarRegistro", Pantalla(1), "Terminar");
            Conectar(terminar.onClick, r, "TerminarRegistroFB");
            // Clearing runs after TerminarRegistroFB. Swapping the two would empty the form before
            // the email is read.
            Conectar(terminar.onClick, r, "LimpiarCamposRegistro");
            // Both outcomes turn off the lock screen first, so an error still leaves the screen
            // usable.
            Conectar(r.Registrar.EventoExito, Vista, "DesactivarPantallaBloqueo");
            Conectar(r.Registrar.EventoExito, r, "GuardarUsuarioEnLocal");
            Conectar(r.Registrar.EventoError, Vista, "DesactivarPantallaBloqueo");
            Conectar(r.Registrar.EventoError, r, "InterpretarErrores");
            r.Registrar.CasosDeError.AddRange(new[] { "El email ya se encuentra registrado", "Email y/o contraseña no pueden ser nulos" });

            // Facebook: el correo que ya existe entra con Facebook; uno nuevo pasa al registro con los datos de Facebook
            Conectar(Boton("BotonFacebook", r.PantallaLogin.transform, "Facebook").onClick, r, "LoginFB");
            var correo = Consulta("ConsultaCorreo", "/api/usuarios/correo", "pEmail");
            // A successful lookup means the address already exists. LoginFaceBook runs before the
            // login query is posted through ConsultaHeadersPost on r.ConsultaLogin.
            Conectar(correo.EventoExito, r, "LoginFaceBook");
            Conectar(correo.EventoExito, r.ConsultaLogin, "ConsultaHeadersPost");
            // The error path repeats what the Regístrate button does, hiding the login and going
            // to screen 1 with a country request. GuardarRegistroFB and PreguntaGuardarFB run
            // first.
            Conectar(correo.EventoError, r, "GuardarRegistroFB", true);
            Conectar(correo.EventoError, r, "PreguntaGuardarFB");
            ConectarActivar(correo.EventoError, r.PantallaLogin, false);
            Conectar(correo.EventoError, Vista, "goToIndexNoMov", 1);
            Conectar(correo.EventoError, paises, "ConsultaConHeaders");

            // Perfil (13): editar la cuenta y cerrar sesión (que limpia las marcas de las instalaciones del menú); edición (14): guardar
            var editarCuenta = Interruptor("TogEditarCuenta", Pantalla(13));
            Conectar(editarCuenta.onValueChanged, r, "IrAEditarCuenta", editarCuenta);
            // onValueChanged fires for both on and off, so the country query also goes out when
            // the edit toggle is switched off.
            Conectar(editarCuenta.onValueChanged, paises, "ConsultaConHeaders");
            var cerrar = Boton("BotonCerrarSesion", Pantalla(13), "Cerrar sesión");
            Conectar(cerrar.onClick, r, "CerrarSesion");
            // Log-out re-enables the profile button, which the menu group locks when the profile
            // opens.
            Conectar(cerrar.onClick, r.BotonPerfil, "set_interactable", true);
            Conectar(cerrar.onClick, Componente<GestorInstalaciones>(), "LimpiarNotificacionesInstalaciones");
            ConectarActivar(cerrar.onClick, r.PantallaLogin, true);
            var guardar = Boton("BotonGuardarEdicion", Pantalla(14), "Guardar");
            Conectar(guardar.onClick, r, "ReemplazarLugaresConID");
            // Elementos[6] is the fechaNacimiento entry of the Editar body built in
            // ConsultasDeCuenta: contacto_id is 0, email 1, celular 2, nombreCompleto 3, nombre 4
            // and apellidos 5. Inserting an element ahead of it there shifts this index.
            Conectar(guardar.onClick, r, "LlenarFechaNacimiento", r.Editar.Elementos[6].TextoFijo);
            // Unlike the register button, saving runs no format check before posting.
            Conectar(guardar.onClick, r.Editar, "ConsultaHeadersPost");
            Conectar(r.Editar.EventoExito, r, "ActualizarUsuarioEnLocal");
            Conectar(r.Editar.EventoError, r, "InterpretarErroresEdicion");
            r.Editar.CasosDeError.Add("El email no puede ser nulo");

            // Contraseña olvidada: el correo escrito va en la cabecera pEmail
            var recupera = ConsultaDeLaEscena("ConsultaRecuperaPass", "/api/usuarios/recuperar", "pEmail");
            recupera.CasosDeError.Add("El usuario no existe");
            var recuperar = Boton("BotonRecuperarContrasenia", r.PantallaLogin.transform, "¿Olvidaste tu contraseña?");
            // ColocarCorreoRecuperacion is registered before ConsultaConHeaders and is given the
            // query, so the header is set before the request is sent.
            Conectar(recuperar.onClick, r, "ColocarCorreoRecuperacion", recupera);
            Conectar(recuperar.onClick, recupera, "ConsultaConHeaders");
            Conectar(recupera.EventoError, r, "InterpretarErroresOlvidada", recupera);
            ConectarActivar(recupera.EventoExito, r.NotificacionEmergenteOlvidada, true);
            Conectar(Boton("BotonCerrarNotificacion", r.NotificacionEmergenteOlvidada.transform, "Cerrar").onClick, Componente<ErroresYUtilidades>(),
                "ActivarDesactivarPanel", r.NotificacionEmergenteOlvidada);
            // This is registered after the panel is activated, so the text is set on every
            // success, right after the panel shows.
            Conectar(recupera.EventoExito, r.TextoNotificacionOlvidado, "set_text", "Te enviamos un correo para recuperar tu contraseña.");
        }

        /// <summary>Los elementos del cuerpo de las consultas de registro y de edición, en los índices que usa ScriptRegistro.</summary>
        void ConsultasDeCuenta(ScriptRegistro r)
        {
            var registrar = Consulta("Registrar", "/api/usuarios/registro");
            // Twenty elements. The four place entries at indices 6 to 9 are Entero slots with no
            // control bound here. idFacebook carries the four-letter string "null", not a C# null.
            registrar.Elementos = new[]
            {
                DeEntrada("email", r.InputRegistroCorreoUsuario), DeEntrada("celular", r.InputRegistroTelefono), DeTexto("nombreCompleto", r.TextoNombreCompleto),
                DeEntrada("nombre", r.InputRegistroNombreUsuario), DeEntrada("apellidos", r.InputRegistroApellidoUsuario), DeTexto("fechaNacimiento", r.TextoFechaNacimiento),
                Entero("pais"), Entero("estado"), Entero("municipio"), Entero("localidad"),
                DeInterruptor("aceptaPublicidadMail", r.ToggleRecibirPorMail), DeInterruptor("aceptaPublicidadSMS", r.ToggleRecibirPorSMS), Cadena("contacto", "C"),
                DeEntrada("password", r.InputRegistroContrasenia), DeInterruptor("aceptaTerminos", r.TogTerminos), DeInterruptor("condicionesComerciales", r.TogPrivacidad),
                Cadena("claveApp", "APP_KEY_PLACEHOLDER"), DeEntrada("codigoPostal", r.CodigoPostalRegistro), Entero("registroFacebook"), Cadena("idFacebook", "null"),
            };
            var editar = Consulta("Editar", "/api/usuarios/editar");
            // Fifteen elements. Unlike the Registrar body, contacto_id comes first, nombreCompleto
            // is a plain Cadena with no control, and pais is a Cadena while estado, municipio and
            // localidad are Entero. The birth-date Texto is created here on screen 14 with empty
            // text.
            editar.Elementos = new[]
            {
                Entero("contacto_id"), DeEntrada("email", r.InputMail), DeEntrada("celular", r.InputTelefono), Cadena("nombreCompleto"),
                DeEntrada("nombre", r.InputNombre), DeEntrada("apellidos", r.InputApellidos), DeTexto("fechaNacimiento", Texto("TextoFechaNacimientoEdicion", Pantalla(14), "")),
                Cadena("pais"), Entero("estado"), Entero("municipio"), Entero("localidad"),
                DeInterruptor("aceptaPublicidadMail", r.EditorAceptarMail), DeInterruptor("aceptaPublicidadSMS", r.EditorAceptarSMS),
                DeEntrada("codigoPostal", r.InputCP), DeEntrada("password", r.InputPassw),
            };
        }

        void ConsultasDeSesion()
        {
            var registro = Componente<ScriptRegistro>();
            var gestor = Componente<GestorInstalaciones>();
            var errores = Componente<ErroresYUtilidades>();

            // The account queries go first because ConsultasDeLugares reads r.Registrar and
            // r.Editar, including Editar.Elementos[6].
            ConsultasDeCuenta(registro);
            ConsultasDeLugares(registro);

            var login = Consulta("ConsultaLogin", "/api/usuarios/login");
            // The login body has eight elements. Only email and password are bound to inputs; the
            // rest are fixed Cadena or Entero slots.
            login.Elementos = new[]
            {
                DeEntrada("email", registro.inputUserLogin), DeEntrada("password", registro.inputPassLogin),
                Cadena("claveApp", "APP_KEY_PLACEHOLDER"), Cadena("macAdress"), Cadena("dispositivo"), Cadena("sistOperativo"),
                Entero("login_facebook"), Cadena("idDispositivo"),
            };
            login.CasosDeError.Add("El usuario no existe");
            // The Entrar button calls registro.Login rather than posting this query directly.
            Conectar(Boton("BotonIniciarSesion", registro.PantallaLogin.transform, "Entrar").onClick, registro, "Login");
            Conectar(login.EventoExito, Vista, "DesactivarPantallaBloqueo");
            Conectar(login.EventoExito, registro, "GuardarUsuarioLogin");
            ConectarActivar(login.EventoExito, registro.PantallaLogin, false);
            Conectar(login.EventoExito, Emergentes, "hidePopUp");
            Conectar(login.EventoError, Vista, "DesactivarPantallaBloqueo");
            Conectar(login.EventoError, registro, "InterpretarErroresLogin");

            // The single header pContacto_id carries no fixed value, unlike the status queries
            // below. Errors pass the query itself to InterpretarError.
            var instalaciones = Consulta("ConsultaCadaInstalacion", "/api/instalaciones", "pContacto_id");
            instalaciones.CasosDeError.Add("El contacto enviado no existe");
            Conectar(instalaciones.EventoExito, gestor, "LlenarInstalaciones");
            Conectar(instalaciones.EventoError, errores, "InterpretarError", instalaciones);

            // Each status query fixes pStatus in its header list. ConsultaInstalacionesAGRE and
            // ConsultaAgenda have the same path and headers but are separate objects, so
            // ConsultasDeInstalaciones gives each its own listeners.
            Consulta("ConsultaInstalacionesPEAGRE", "/api/instalaciones", "pContacto_id", "pStatus=PEAGRE");
            Consulta("ConsultaInstalacionesCU", "/api/instalaciones", "pContacto_id", "pStatus=CU");
            Consulta("ConsultaInstalacionesTECA", "/api/instalaciones", "pContacto_id", "pStatus=TECA");
            Consulta("ConsultaInstalacionesAGRE", "/api/instalaciones", "pContacto_id", "pStatus=AGRE");
            Consulta("ConsultaAgenda", "/api/instalaciones", "pContacto_id", "pStatus=AGRE");
            // Here pStatus has no fixed value, unlike consultaInstalacionConFotos on the next
            // line. The name matches the one LugaresDeInstalaciones passes to Fabricar.
            Consulta("consultaUnicaInstalacion", "/api/instalaciones", "pContacto_id", "pInstalacion_id", "pStatus");
            Consulta("consultaInstalacionConFotos", "/api/instalaciones", "pContacto_id", "pInstalacion_id", "pStatus=CU");
        }
    }
}
