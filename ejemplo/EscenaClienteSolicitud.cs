// La escena "cliente", pedir una instalación: la dirección (pantalla 5), los grupos de productos con sus instaladores (6),
// los productos de un grupo (7), sus instaladores con su galería (8) y la solicitud, que avisa al dispositivo del instalador.
using UnityEngine;
using UnityEngine.UI;

namespace Ejemplo
{
    public partial class EscenaCliente
    {
        /// <summary>
        /// Places the address, group, product and installer objects. It then builds the prefabs
        /// whose buttons call ScriptInstalador, ScriptBotones and ReferenciaInstalador methods.
        /// </summary>
        void LugaresDeSolicitud()
        {
            var admin = Componente<Administrador>();
            var instalador = Componente<ScriptInstalador>();
            var instalaciones = Componente<ScriptInstalaciones>();
            Ubicar(Pantalla(5), "BusquedaDirecciones", "TextoInformacion", "PadreResultados", "InputNumeroExterior", "InputNumeroInterior", "BotonEnviarParaBusqueda");
            Ubicar(Pantalla(6), "PadreInstalacionConProductos");
            Ubicar(Pantalla(7), "TituloInstalacion", "ColumaProductos1", "ColumaProductos2", "PadrePrefabProductos");
            Ubicar(Pantalla(8), "PadrePrefabInstalador", "NombreUsuario", "LabelNombreInstalador", "LabelCalificacion", "ImagenesFotos");
            Ubicar(PopUp(35), "controladorGaleria");
            Ubicar(PopUp(36), "inputNombreUsuarioPopUp");
            // ImagenesFotos is given the size 5.
            Tamanios["ImagenesFotos"] = 5;

            // Un solo campo de dirección y los mismos números exterior e interior para ScriptInstalador y ScriptInstalaciones
            instalador.InputDireccion = admin.BusquedaDirecciones = Entrada("BusquedaDirecciones", Pantalla(5));
            // Chained assignments give ScriptInstalaciones and ScriptInstalador the very same
            // InputField for each house number, so a value typed once is seen by both.
            instalaciones.CampoNumExt = instalador.InputNumeroExterior = Entrada("InputNumeroExterior", Pantalla(5));
            instalaciones.CampoNumInt = instalador.InputNumeroInterior = Entrada("InputNumeroInterior", Pantalla(5));

            // Each address result is a button whose click calls BuscarUbicacionEnMapa on that same
            // result.
            var resultado = Prefab<ScriptBotones>("PrefabResultado", typeof(LayoutElement), typeof(Button));
            Texto("Direccion", resultado.transform, "");
            Conectar(resultado.GetComponent<Button>().onClick, resultado, "BuscarUbicacionEnMapa");
            admin.PrefabResultado = resultado.gameObject;

            var grupo = Prefab<InstanciaElementosInstaladores>("PrefabInstalacionConProductos", typeof(LayoutElement), typeof(Image));
            // BotonVerProductos and BotonVerInstaladores are read right after Prefab returns, so
            // both must be set by then. Each passes the group object, so the handlers know which
            // group was tapped.
            Conectar(grupo.BotonVerProductos.onClick, instalador, "PoblarProductosConInstalacion", grupo);
            Conectar(grupo.BotonVerInstaladores.onClick, instalador, "PoblarInstaladores", grupo);
            instalador.PrefabInstalacionConProductos = grupo.gameObject;
            instalador.PrefabProductos = PrefabDeProducto("PrefabProductos", "ActivarDesactivarPanel");
            // La ficha del instalador es también el botón que abre su galería
            var ficha = Prefab<ReferenciaInstalador>("PrefabInstalador", typeof(LayoutElement), typeof(Button));
            Conectar(ficha.GetComponent<Button>().onClick, ficha, "VerGaleria");
            instalador.PrefabInstalador = ficha.gameObject;
            instalador.SeparadorPantalla8 = Prefab<LayoutElement>("SeparadorPantalla8").gameObject;
        }

        /// <summary>
        /// Connects the request flow: address search, the nearby-installers query, the screen and
        /// pop-up buttons, and the queries that create the installation and fetch the installer's
        /// device.
        /// </summary>
        void ConsultasDeSolicitud()
        {
            var admin = Componente<Administrador>();
            var instalador = Componente<ScriptInstalador>();
            var instalaciones = Componente<ScriptInstalaciones>();
            var gestor = Componente<GestorInstalaciones>();
            instalador.PadrePrefabInstalador.gameObject.AddComponent<ToggleGroup>();
            // Searching stays disabled until an exterior number is entered;
            // ComprobarNumeroExterior, wired below, handles that field.
            instalador.BotonEnviarParaBusqueda.interactable = false;

            // Pantalla 5: buscar la dirección, el número exterior habilita la búsqueda de instaladores
            ConectarDinamico(admin.BusquedaDirecciones.onEndEdit, admin, "BuscarDireccion");
            Conectar(instalador.InputNumeroExterior.onEndEdit, instalador, "ComprobarNumeroExterior");
            // The first listener shows the lock screen with its message, and the second starts
            // BuscarInstaladoresCercanos.
            Conectar(instalador.BotonEnviarParaBusqueda.onClick, Vista, "ActivarPantallaBloqueo", "Buscando instaladores...");
            Conectar(instalador.BotonEnviarParaBusqueda.onClick, instalador, "BuscarInstaladoresCercanos");
            var cercanos = Consulta("ConsultaInstaladoresCercanos", "/api/instaladores/cercanos");
            Conectar(cercanos.EventoExito, instalador, "PoblarInstaladoresCercanos");
            // Empty and error results hide the lock screen here. On success only
            // PoblarInstaladoresCercanos is attached.
            Conectar(cercanos.EventoVacio, Vista, "DesactivarPantallaBloqueo");
            Conectar(cercanos.EventoError, Vista, "DesactivarPantallaBloqueo");

            // Pantallas 6 a 8 y los pop ups de cambiar el nombre (36), la galería (35), la solicitud al instalador elegido (7) y sin
            // instalador elegido (11)
            Conectar(Boton("BotonTerminarSolicitudes", Pantalla(6), "Terminar").onClick, instalaciones, "ComprobarInstalacionesDesdePendientes");
            // This call passes no group, unlike the group prefab's BotonVerInstaladores.
            Conectar(Boton("BotonElegirInstalador", Pantalla(7), "Elegir instalador").onClick, instalador, "PoblarInstaladores");
            Conectar(Boton("BotonLlamarInstalador", Pantalla(8), "Llamar").onClick, instalador, "LlamarInstalador");
            var elegido = Texto("TextoInstaladorElegido", PopUp(7), "");
            // The label in pop-up 7 is handed to ColocarNombreInstalador.
            Conectar(Boton("BotonSolicitarInstalador", Pantalla(8), "Solicitar").onClick, instalador, "ColocarNombreInstalador", elegido);
            var cambiar = Boton("BotonCambiarNombre", PopUp(36), "Aceptar");
            Conectar(cambiar.onClick, instalador, "ConfirmarCambioNombreInstalacion");
            Conectar(cambiar.onClick, Emergentes, "hidePopUp");
            // The installer's eventoFinalizarFotos is wired back to PoblarGaleriaInstalador on the
            // same script.
            Conectar(instalador.eventoFinalizarFotos, instalador, "PoblarGaleriaInstalador");
            Conectar(Boton("BotonEnviarSolicitud", PopUp(7), "Enviar").onClick, instalador, "EnviarSolicitudInstalador");

            // Both queries use /api/instalaciones/generar. Only the first one takes pContacto_id,
            // and each answer goes to a different script.
            var generar = Consulta("ConsultaGenerarInstalacion", "/api/instalaciones/generar", "pContacto_id");
            Conectar(generar.EventoExito, instalador, "InstalacionCreada");
            var pendiente = Consulta("ConsultaInstalacionPendiente", "/api/instalaciones/generar");
            Conectar(pendiente.EventoExito, instalaciones, "CrearInstalacionPendienteExitosa");

            // El dispositivo del instalador para avisarle
            Conectar(Consulta("ConsultaIdInstalador", "/api/instaladores/dispositivo", "pUsuClave").EventoExito, gestor, "EnviarNotificacion");
        }
    }
}
