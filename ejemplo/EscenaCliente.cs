// La escena "cliente": la app del cliente armada en código como la guarda su archivo de escena.
using System.Collections.Generic;
using PluginImagenes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ejemplo
{
    public class EscenaCliente : Escena
    {
        public EscenaCliente(string api) : base(api) { }

        static readonly Dictionary<int, string> Mensajes = new Dictionary<int, string>
        {
            [16] = "¡Registro exitoso! Revisa tu correo para confirmar tu cuenta.",
            [39] = "Bienvenido a Syrorel. Inicia sesión o regístrate para continuar.",
            [44] = "No se pudo iniciar sesión con Facebook.",
        };

        protected override void Construir()
        {
            Esqueleto(17, 45, Mensajes);

            // Pantalla de inicio de sesión (encima de todo) y menú principal (pantalla 0)
            // Encabezado con el nombre del usuario, inicio de sesión (encima de todo), menú principal (pantalla 0)
            // y nueva instalación (pantalla 2, la que abre un usuario sin instalaciones)
            Ubicar(Contenedor("Encabezado", Canvas), "LabelNombreUsuario");
            var login = Contenedor("PantallaLogin", Canvas);
            var menu = Contenedor("PantallaMenuPrincipal", Pantalla(0));
            Contenedor("PantallaNuevaInstalacion", Pantalla(2));
            Ubicar(login, "inputUserLogin", "inputPassLogin");
            Ubicar(menu, "TextoInstalacionesSolicitadas", "TextoInstalacionesCurso", "TextoInstalacionesTerminadas",
                "imagenPendientes", "calificacionesPendientes", "BotonesMenuPrincipal", "BotonPerfil", "BotonCentral", "BotonCalendario");
            Enmarcar.UnionWith(new[] { "TextoInstalacionesSolicitadas", "TextoInstalacionesCurso", "TextoInstalacionesTerminadas" });
            Ubicar(PopUp(15), "LabelErrores");
            Ubicar(PopUp(29), "labelError");
            Tamanios["BotonesMenuPrincipal"] = 3;

            Nuevo("EventSystem", null).AddComponent<EventSystem>().gameObject.AddComponent<DragCorrector>();
            var scripts = new List<MonoBehaviour>
            {
                Script<Notificador>(), Script<ScriptRegistro>(), Script<GestorInstalaciones>(), Script<ScriptInstalaciones>(),
                Script<ScriptProductos>(), Script<ConsultadorProductos>(), Script<ScriptInstalador>(), Script<ScriptInstaladores>(),
                Script<Administrador>(), Script<ManagerFotos>(), Script<ErroresYUtilidades>(), Script<ScannerQR>(), Script<AppQR>(),
            };
            Omitir.UnionWith(new[] { "InstanciaGuardada", "ListaPosiblesInstaladores" });
            foreach (var s in scripts) Llenar(s);

            ConsultasDeSesion();
        }

        /// <summary>Los elementos del cuerpo de las consultas de registro y de edición, en los índices que usa ScriptRegistro.</summary>
        void ConsultasDeCuenta(ScriptRegistro r)
        {
            var registrar = Consulta("Registrar", "/api/usuarios/registro");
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

            ConsultasDeCuenta(registro);

            var login = Consulta("ConsultaLogin", "/api/usuarios/login");
            login.Elementos = new[]
            {
                DeEntrada("email", registro.inputUserLogin), DeEntrada("password", registro.inputPassLogin),
                Cadena("claveApp", "APP_KEY_PLACEHOLDER"), Cadena("macAdress"), Cadena("dispositivo"), Cadena("sistOperativo"),
                Entero("login_facebook"), Cadena("idDispositivo"),
            };
            login.CasosDeError.Add("El usuario no existe");
            Conectar(login.EventoExito, Vista, "DesactivarPantallaBloqueo");
            Conectar(login.EventoExito, registro, "GuardarUsuarioLogin");
            ConectarActivar(login.EventoExito, registro.PantallaLogin, false);
            Conectar(login.EventoExito, Emergentes, "hidePopUp");
            Conectar(login.EventoError, Vista, "DesactivarPantallaBloqueo");
            Conectar(login.EventoError, registro, "InterpretarErroresLogin");

            var instalaciones = Consulta("ConsultaCadaInstalacion", "/api/instalaciones", "pContacto_id");
            instalaciones.CasosDeError.Add("El contacto enviado no existe");
            Conectar(instalaciones.EventoExito, gestor, "LlenarInstalaciones");
            Conectar(instalaciones.EventoError, errores, "InterpretarError", instalaciones);

            Consulta("ConsultaInstalacionesPEAGRE", "/api/instalaciones", "pContacto_id", "pStatus=PEAGRE");
            Consulta("ConsultaInstalacionesCU", "/api/instalaciones", "pContacto_id", "pStatus=CU");
            Consulta("ConsultaInstalacionesTECA", "/api/instalaciones", "pContacto_id", "pStatus=TECA");
            Consulta("ConsultaInstalacionesAGRE", "/api/instalaciones", "pContacto_id", "pStatus=AGRE");
            Consulta("ConsultaAgenda", "/api/instalaciones", "pContacto_id", "pStatus=AGRE");
            Consulta("consultaUnicaInstalacion", "/api/instalaciones", "pContacto_id", "pInstalacion_id", "pStatus");
            Consulta("consultaInstalacionConFotos", "/api/instalaciones", "pContacto_id", "pInstalacion_id", "pStatus=CU");
            Consulta("consultaTODAS", "/api/instalaciones", "pContacto_id");
        }
    }
}
