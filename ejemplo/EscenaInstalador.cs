// La escena "instalador": la app del instalador armada en código como la guarda su archivo de escena.
using System.Collections.Generic;
using PluginImagenes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Ejemplo
{
    public partial class EscenaInstalador : Escena
    {
        /// <summary>
        /// The API base address is only forwarded to Escena.
        /// </summary>
        public EscenaInstalador(string api) : base(api) { }

        /// <summary>
        /// Construir sets this field, and ConsultasDeSesion later uses it as the parent of the
        /// login button.
        /// </summary>
        Transform PantallaLogin;

        /// <summary>
        /// The keys are sparse. A failed login opens pop-up 1, the key whose text reports wrong
        /// credentials.
        /// </summary>
        static readonly Dictionary<int, string> Mensajes = new Dictionary<int, string>
        {
            [1] = "Usuario y/o contraseña incorrectos.",
            [2] = "Ingresa tu usuario y tu contraseña.",
            [7] = "Instalación agendada.",
            [12] = "Subiendo fotos…",
            [18] = "El cliente propone otra fecha.",
            [21] = "No tienes instalaciones en este estado.",
            [24] = "Inicia sesión para ver tus instalaciones.",
            [25] = "El cliente propone otra fecha.",
        };

        protected override void Construir()
        {
            // Esqueleto runs first, before Canvas is used as the parent of PantallaLogin and
            // BarraMenu.
            Esqueleto(13, 37, Mensajes);

            PantallaLogin = Contenedor("PantallaLogin", Canvas);
            Ubicar(PantallaLogin, "inputUser", "inputPassword");
            Ubicar(Pantalla(0), "textoNombreInstalador", "TextoInstalacionesSolicitadas", "TextoInstalacionesCurso", "TextoInstalacionesTerminadas");
            Ubicar(Contenedor("BarraMenu", Canvas), "togPerfil", "togMenu", "togCalendario");
            Enmarcar.UnionWith(new[] { "TextoInstalacionesSolicitadas", "TextoInstalacionesCurso", "TextoInstalacionesTerminadas" });
            Ubicar(Pantalla(5), "textoNombreInstalador1", "PassAnterior", "PassNueva", "PassConfirmar");
            Ubicar(PopUp(3), "TextoNotificacion");
            Ubicar(PopUp(29), "labelError");

            // DragCorrector sits on the same object as the EventSystem, which has no parent.
            Nuevo("EventSystem", null).AddComponent<EventSystem>().gameObject.AddComponent<DragCorrector>();
            // The four scripts are created first and filled only after LugaresDeInstalaciones and
            // LugaresDeFotos, so the objects they take are placed by then. The Consultas methods
            // run last because they read the filled fields.
            var scripts = new List<MonoBehaviour> { Script<Notificador>(), Script<AdminInstalador>(), Script<ManagerFotos>(), Script<ErroresYUtilidades>() };
            LugaresDeInstalaciones();
            LugaresDeFotos();
            foreach (var s in scripts) Llenar(s);

            ConsultasDeSesion();
            ConsultasDeInstalaciones();
            ConsultasDeFotos();
        }

        void ConsultasDeSesion()
        {
            var admin = Componente<AdminInstalador>();

            var login = Consulta("ConsultaLogin", "/api/instaladores/login");
            // Only usuario comes from a field, admin.inputUser, which Construir placed under
            // PantallaLogin. The other entries are plain strings; claveApp is the one given a
            // value here.
            login.Elementos = new[]
            {
                DeEntrada("usuario", admin.inputUser), Cadena("password"), Cadena("claveApp", "APP_KEY_PLACEHOLDER"), Cadena("macAdress"),
                Cadena("dispositivo"), Cadena("sistOperativo"), Cadena("idDispositivo"),
            };
            // On success the lock screen and pop-up are hidden and the installer is saved locally.
            // On error the lock screen is hidden and pop-up 1 is shown.
            Conectar(Boton("BotonIniciarSesion", PantallaLogin, "Entrar").onClick, admin, "ComprobarLogin");
            Conectar(login.EventoExito, Vista, "DesactivarPantallaBloqueo");
            Conectar(login.EventoExito, admin, "GuardarInstaladorEnLocal");
            Conectar(login.EventoExito, Emergentes, "hidePopUp");
            Conectar(login.EventoError, Vista, "DesactivarPantallaBloqueo");
            Conectar(login.EventoError, Emergentes, "showPopUp", 1);

            var token = Consulta("ConsultaToken", "/api/token");
            Conectar(token.EventoExito, admin, "TokenConvertirAJSON");

            var instalaciones = Consulta("ConsultaCadaInstalacion", "/api/instaladores/instalaciones", "pUsuClave");
            Conectar(instalaciones.EventoExito, admin, "LlenarInstalaciones");
            // The agenda query uses the same path with pStatus=AGRE added, and no listener is
            // attached to it here.
            Consulta("ConsultaAgendaInstalador", "/api/instaladores/instalaciones", "pUsuClave", "pStatus=AGRE");
        }
    }
}
