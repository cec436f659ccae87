// La escena "instalador", las instalaciones: listas por estado (pantallas 1, 2 y 3), agenda (4), perfil (5), detalle (9) y los
// pop ups de elegir fecha (10), cancelar (11), la instalación de un día (19), la fecha que propone el cliente (18 y 25) y la
// instalación agendada (7).
using UnityEngine;
using UnityEngine.UI;

namespace Ejemplo
{
    public partial class EscenaInstalador
    {
        static readonly string[] Listas = { "PrefabPendientes", "PrefabReagendada", "PrefabAgendada", "PrefabRetrasada", "PrefabEnCurso", "PrefabCancelada", "PrefabTerminada" };
        /// <summary>
        /// Same reflection rule as Listas. Each field receives a LayoutElement, and the button text
        /// drops "Boton"/"boton": "BotonPDF" shows "PDF", and "botonAceptarFechaPropuesta" shows
        /// "AceptarFechaPropuesta".
        /// </summary>
        static readonly string[] BotonesDetalle = { "BotonAsignarFecha", "BotonReagendar", "BotonIniciarInsalacion", "BotonPDF", "BotonAgregarFotos", "BotonTerminarInstalacion",
            "BotonVerFotos", "BotonCancelar", "BotonEliminar", "botonPoponerNuevaFecha", "botonAceptarFechaPropuesta" };

        /// <summary>
        /// Lays out the list screens, the agenda, the detail screen and the scheduling pop ups, and
        /// fills the AdminInstalador fields.
        /// </summary>
        void LugaresDeInstalaciones()
        {
            var admin = Componente<AdminInstalador>();
            Ubicar(Contenedor("PadreInstalacionesSolicitadas", Pantalla(1)), "LabelsInstalacionesSolicitadas");
            Contenedor("PadreInstalacionesEnCurso", Pantalla(2));
            Ubicar(Contenedor("PadreInstalacionesTerminadas", Pantalla(3)), "LabelsInstalacionesTerminadas");
            Tamanios["LabelsInstalacionesSolicitadas"] = 4;
            Tamanios["LabelsInstalacionesTerminadas"] = 2;
            Ubicar(Pantalla(4), "AgendaInstalador");

            // Detalle (pantalla 9): el ScrollRect en la pantalla misma; los productos en una lista dentro de PadreProductos
            Pantalla(9).gameObject.AddComponent<ScrollRect>();
            Ubicar(Pantalla(9), "Titulo", "TextoFechaAgenda", "NombreContactoInstalador", "LabelDireccion", "BarraSuperior", "ImagenMapaInstalacion");
            Ubicar(Contenedor("ObjetoCargandoImagen", Pantalla(9)), "labelCargandoImagen");
            admin.PadreProductos = Nuevo("PadreProductos", Contenedor("Productos", Pantalla(9))).AddComponent<LayoutElement>();
            Nuevo("Lista", admin.PadreProductos.transform).AddComponent<VerticalLayoutGroup>();
            foreach (var campo in BotonesDetalle)
                typeof(AdminInstalador).GetField(campo).SetValue(admin, Boton(campo, Pantalla(9), campo.Replace("Boton", "").Replace("boton", "")).gameObject.AddComponent<LayoutElement>());
            admin.PrefabProducto = Etiqueta("PrefabProducto");
            admin.PrefabDocumento = Etiqueta("PrefabDocumento");
            foreach (var nombre in Listas) typeof(AdminInstalador).GetField(nombre).SetValue(admin, RenglonDeInstalacion(nombre));

            Ubicar(PopUp(10), "scrollHora", "scrollMinuto", "campoEntradaHora", "campoEntradaMinutos");
            Ubicar(PopUp(11), "CampoComentarios");
            Ubicar(PopUp(18), "LabelFechaPropuesta", "LabelNombreCliente");
            Ubicar(PopUp(19), "FechaAgendadaPopUp", "NombreInstaladorPopUp", "PadrePopUpDocumentos", "imagenGooglePopUp", "ObjetoCargandoImagenPopUp");
            admin.PadreProductosPopUp = Nuevo("PadreProductosPopUp", Nuevo("ProductosPopUp", PopUp(19)).AddComponent<LayoutElement>().transform).AddComponent<VerticalLayoutGroup>();
            Ubicar(PopUp(25), "textoFechaPopUpReagenda", "texxtoNombrePopUpReagenda");
        }

        /// <summary>
        /// Wires the menu lists, agenda, profile, detail buttons and every server query of the
        /// installations.
        /// </summary>
        void ConsultasDeInstalaciones()
        {
            var admin = Componente<AdminInstalador>();
            var agenda = admin.AgendaInstalador;
            // Assigned first, because the success listeners below are read from
            // agenda.ConsultaAgenda.
            agenda.ConsultaAgenda = admin.ConsultaAgendaInstalador;

            // Menú: cada botón pide su lista; perfil, menú y agenda con los toggles de la barra
            var listas = new[] { ("Solicitadas", admin.ConsultaInstalacionesPEAGRE, "PEAGRE"), ("EnCurso", admin.ConsultaInstalacionesCU, "CU"), ("Terminadas", admin.ConsultaInstalacionesTECA, "TECA") };
            foreach (var (nombre, consulta, estado) in listas)
            {
                // The status filter is fixed per list, e.g. "pStatus=PEAGRE" for the Solicitadas
                // button.
                Consulta(consulta.name, "/api/instaladores/instalaciones", "pUsuClave", "pStatus=" + estado);
                // Method names are built from the tuple, e.g. "ConsultarEnCurso" and
                // "ResultadoConsultaInstalacionesCU". AdminInstalador must have a method for each.
                Conectar(Boton("Boton" + nombre, Pantalla(0), nombre).onClick, admin, "Consultar" + nombre);
                Conectar(consulta.EventoExito, admin, "ResultadoConsultaInstalaciones" + estado);
            }
            Conectar(admin.togPerfil.onValueChanged, admin, "IrAEditarCuenta", admin.togPerfil);
            Conectar(admin.togMenu.onValueChanged, admin, "IrAMenu", admin.togMenu);
            Conectar(admin.togCalendario.onValueChanged, agenda, "PreguntarPorAgendaInstalador", admin.togCalendario);
            // Both listeners share one success event and run in this order, so the result is
            // processed before the month is queried.
            Conectar(agenda.ConsultaAgenda.EventoExito, agenda, "ResultadoConsultaInstalacionesInstaladorAGRE");
            Conectar(agenda.ConsultaAgenda.EventoExito, agenda, "ConsultarMesAgendaInstalador");
            ConectarCalendario(agenda, "ConsultarMesAgendaInstalador", admin, "VerPopUpInstalacion");
            // El pop up del día (19) abre en el detalle la instalación que muestra; dejar la agenda por él o una pantalla por
            // atrás apaga los toggles (antes de cambiar de pantalla, con la agenda aún a la vista)
            var verDia = Boton("BotonVerDia", PopUp(19), "Ver");
            GrupoDelMenu(new Selectable[0], new[] { Vista.BotonAtras, verDia }, admin.togMenu, admin.togPerfil, admin.togCalendario);
            Conectar(verDia.onClick, admin, "LlenarCampos");
            Conectar(verDia.onClick, Emergentes, "hidePopUp");

            // Perfil: cambiar la contraseña y cerrar sesión; en el inicio de sesión, recuperar la contraseña
            Conectar(Boton("BotonCambiarContrasenia", Pantalla(5), "Cambiar contraseña").onClick, admin, "ComprobarCambioContrasenia");
            var cerrar = Boton("BotonCerrarSesion", Pantalla(5), "Cerrar sesión");
            Conectar(cerrar.onClick, admin, "CerrarSesion");
            // Detrás del inicio de sesión queda el menú, con togMenu encendido (que apaga y habilita los otros toggles)
            Conectar(cerrar.onClick, Vista, "goBackTo", 0);
            Conectar(cerrar.onClick, admin.togMenu, "set_isOn", true);
            var correo = Entrada("inputMailPass", PantallaLogin);
            Conectar(Boton("BotonRecuperarContrasenia", PantallaLogin, "¿Olvidaste tu contraseña?").onClick, admin, "RecuperarContrasenia", correo);
            var cambia = Consulta("ConsultaCambiaPass", "/api/instaladores/contrasena", "pContrasenaAnt", "pContrasenaNva", "pUsuClave");
            var olvida = Consulta("ConsultaOlvidarPass", "/api/instaladores/recuperar", "pEmail");
            Conectar(cambia.EventoExito, admin, "ContraseniaCambiada");
            foreach (var (c, exito, error) in new[] { (cambia, "Tu contraseña se cambió.", "No se pudo cambiar la contraseña."),
                (olvida, "Te enviamos un correo para recuperar tu contraseña.", "El correo no es de ningún instalador.") })
            {
                // set_text is connected before showPopUp, so pop up 3 opens with this query's
                // message already in place.
                Conectar(c.EventoExito, admin.TextoNotificacion, "set_text", exito);
                Conectar(c.EventoError, admin.TextoNotificacion, "set_text", error);
                Conectar(c.EventoExito, Emergentes, "showPopUp", 3);
                Conectar(c.EventoError, Emergentes, "showPopUp", 3);
            }

            // Detalle: cada botón con su consulta; al responder el servidor se recarga el detalle en su nuevo estado
            Button B(string campo) => ((LayoutElement)typeof(AdminInstalador).GetField(campo).GetValue(admin)).GetComponent<Button>();
            var calendario = (Calendario)Fabricar("CalendarioInstalador", typeof(Calendario), PopUp(10));
            ConectarCalendario(calendario);
            // All three detail buttons open the same date picker, whose Agendar button hands the
            // calendar to AgendarOReagendar.
            foreach (var boton in new[] { "BotonAsignarFecha", "BotonReagendar", "botonPoponerNuevaFecha" }) Conectar(B(boton).onClick, Emergentes, "showPopUp", 10);
            Conectar(Boton("BotonAgendar", PopUp(10), "Agendar").onClick, admin, "AgendarOReagendar", calendario);
            // AdminInstalador lee la hora como el índice de la opción + 1 (la última, las 00)
            for (int h = 0; h < 24; h++)
            {
                var opcion = admin.scrollHora.EsteScroll.content.GetChild(h + 1);
                // Child h + 1 gets the next hour: h = 0 gives "01", h = 22 gives "23", and h = 23
                // wraps to "00". The content needs at least 25 children, and child 0 is left as it
                // is.
                opcion.name = opcion.GetComponent<Text>().text = (h >= 23 ? 0 : h + 1).ToString("00");
            }
            Conectar(admin.campoEntradaHora.onEndEdit, admin, "ArreglarFormatosHoras", admin.campoEntradaHora);
            Conectar(admin.campoEntradaMinutos.onEndEdit, admin, "ArreglarFormatosMinutos", admin.campoEntradaMinutos);
            Conectar(B("botonAceptarFechaPropuesta").onClick, admin, "AceptarNuevaFecha");
            Conectar(Boton("BotonAceptarPropuesta", PopUp(18), "Aceptar").onClick, admin, "AceptarNuevaFecha");
            // Replaces pop up 18 with the date picker (10).
            Conectar(Boton("BotonProponerOtra", PopUp(18), "Proponer otra").onClick, Emergentes, "ReplacePopUp", 10);
            // La fecha que propuso el cliente en un aviso (pop up 25): aceptarla, o reagendar con el día y la hora del pop up 10
            Conectar(Boton("BotonAceptarPropuestaPopUp", PopUp(25), "Aceptar").onClick, admin, "AceptarNuevaFechaPopUp");
            // Same for pop up 25. The picker's "Reagendar la propuesta" button then sends the
            // chosen day and hour through ReagendarPopUp.
            Conectar(Boton("BotonReagendarPopUp", PopUp(25), "Reagendar").onClick, Emergentes, "ReplacePopUp", 10);
            Conectar(Boton("BotonReagendarPropuesta", PopUp(10), "Reagendar la propuesta").onClick, admin, "ReagendarPopUp", calendario);
            Conectar(Boton("BotonMarcarClientePopUp", PopUp(25), "Llamar").onClick, admin, "MarcarClientePopUp");
            Conectar(B("BotonIniciarInsalacion").onClick, admin, "IniciarInstalacion");
            Conectar(B("BotonTerminarInstalacion").onClick, admin, "TerminarInstalacion");
            Conectar(B("BotonCancelar").onClick, Emergentes, "showPopUp", 11);
            Conectar(Boton("BotonEnviarCancelacion", PopUp(11), "Cancelar instalación").onClick, admin, "CancelarInstalacion");
            Conectar(B("BotonEliminar").onClick, admin, "EliminarInstalacion");
            Conectar(B("BotonPDF").onClick, admin, "DescargarPDF");
            Conectar(Boton("BotonMarcarCliente", Pantalla(9), "Llamar").onClick, admin, "MarcarCliente");
            Conectar(Boton("BotonUbicacion", Pantalla(9), "Ver ubicación").onClick, admin, "AbrirUbicacion");

            var aviso = Texto("TextoAgendada", PopUp(7), "");
            var agendar = Consulta("ConsultaAgendar", "/api/instaladores/agendar", "pFecha", "pInstalacion_id");
            var reagendar = Consulta("ConsultaReagendar", "/api/instaladores/reagendar", "pFecha", "pInstalacion_id", "pUsuClave");
            var aceptar = Consulta("consultaAceptar", "/api/instaladores/aceptar", "pInstalacion_id", "pUsuClave");
            // Schedule and reschedule share one notification. The reload codes follow
            // TipoInstalacion: 1 scheduled, 3 in progress, 4 cancelled, 5 finished.
            foreach (var (c, notificacion) in new[] { (agendar, "NotificacionAgendar"), (reagendar, "NotificacionAgendar"), (aceptar, "NotificacionAceptar") })
            {
                Conectar(c.EventoExito, admin, "InstalacionAceptada");
                Conectar(c.EventoExito, admin, notificacion, aviso);
                Conectar(c.EventoExito, admin, "RecargarInstalacion", 1);
            }
            Conectar(Consulta("ConsultaIniciar", "/api/instaladores/iniciar", "pInstalacion_id").EventoExito, admin, "RecargarInstalacion", 3);
            Conectar(Consulta("ConsultaTerminar", "/api/instaladores/terminar", "pInstalacion_id").EventoExito, admin, "RecargarInstalacion", 5);
            var cancelar = Consulta("ConsultaCancelar", "/api/instaladores/cancelar", "pMotivo", "pInstalacion_id");
            // The cancel pop up closes before the detail reloads as cancelled (4).
            Conectar(cancelar.EventoExito, Emergentes, "hidePopUp");
            Conectar(cancelar.EventoExito, admin, "RecargarInstalacion", 4);
            var eliminar = Consulta("consultaEliminar", "/api/instaladores/eliminar", "pInstalacion_id", "pUsuClave");
            // After deleting, the view returns to screen 0 and every installation list is
            // requested again.
            Conectar(eliminar.EventoExito, Vista, "goBackTo", 0);
            Conectar(eliminar.EventoExito, admin, "ConsultarCadaInstalacion");

            // Notificaciones: el dispositivo del cliente para avisarle; una abierta trae su instalación
            Conectar(Consulta("ConsultaIDCliente", "/api/clientes/dispositivo", "pContacto_id").EventoExito, admin, "EnviarNotificacion");
            // La consulta de una instalación lleva pInstalacion_id, como la del cliente: el servidor la da en el grupo de su estado
            Conectar(Consulta("consultaUnaInstalacion", "/api/instaladores/instalaciones", "pUsuClave", "pInstalacion_id").EventoExito, admin, "ResultadoConsultaUnaInstalacion");
        }
    }
}
