// La escena "cliente", las instalaciones: listas por estado (pantallas 9, 10 y 11), detalle (12), agenda (13), fotos (15)
// y los pop ups de cancelar (8), reagendar (9), ver un día de la agenda (10), cambiar el nombre (12), autorizar fotos (18),
// ver una foto (22) y calificar (31).
using UnityEngine;
using UnityEngine.UI;

namespace Ejemplo
{
    public partial class EscenaCliente
    {
        /// <summary>
        /// Each name must match a public field of GestorInstalaciones exactly, case included, as in
        /// prefabReagendadas. Otherwise Type.GetField returns null and the SetValue call in
        /// LugaresDeInstalaciones throws a NullReferenceException.
        /// </summary>
        static readonly string[] Listas = { "PrefabPendientes", "PrefabAgendada", "PrefabRetrasada", "PrefabEnCurso", "PrefabTerminada", "PrefabCancelada", "prefabReagendadas" };

        void LugaresDeInstalaciones()
        {
            var gestor = Componente<GestorInstalaciones>();
            var instalaciones = Componente<ScriptInstalaciones>();
            Ubicar(Contenedor("PadreInstalacionesSolicitadas", Pantalla(9)), "LabelsInstalacionesSolicitadas");
            Ubicar(Contenedor("PadreInstalacionesTerminadas", Pantalla(10)), "LabelsInstalacionesTerminadas");
            Contenedor("PadreInstalacionesEnCurso", Pantalla(11));
            // These sizes sit next to the 3 set for BotonesMenuPrincipal in Construir; all are set
            // before the Llenar loop.
            Tamanios["LabelsInstalacionesSolicitadas"] = 4;
            Tamanios["LabelsInstalacionesTerminadas"] = 2;

            // Detalle: el ScrollRect de la pantalla 12 está en la pantalla misma; los productos van en una lista dentro de PadreProductos
            Pantalla(12).gameObject.AddComponent<ScrollRect>();
            Ubicar(Pantalla(12), "Titulo", "TextoFechaAgenda", "NombreContactoInstalador", "LabelDireccion", "BarraSuperior", "ImagenMapaInstalacion", "objetoCargando");
            Ubicar(Contenedor("ObjetoCargandoImagen", Pantalla(12)), "labelCargandoImagen");
            // The chained assignment hands one LayoutElement to both scripts. Its parent, the
            // Productos container, is what BotonOcultarProductos later passes to OcultarProductos.
            instalaciones.PadreProductos = gestor.PadreProductos = Nuevo("PadreProductos", Contenedor("Productos", Pantalla(12))).AddComponent<LayoutElement>();
            Nuevo("Lista", gestor.PadreProductos.transform).AddComponent<VerticalLayoutGroup>();
            // Each button's LayoutElement is written by reflection into the same-named field of
            // both scripts. For ("BotonFotos", "Fotos"), a button labelled Fotos is made, and
            // gestor.BotonFotos and instalaciones.BotonFotos both reference it. A missing field
            // makes GetField return null and SetValue throw, and a field type that cannot hold a
            // LayoutElement throws an ArgumentException.
            foreach (var (campo, etiqueta) in new[] { ("BotonCancelar", "Cancelar"), ("BotonReagendar", "Reagendar"), ("BotonFotos", "Fotos"), ("BotonEliminar", "Eliminar"), ("BotonCambiarFecha", "Cambiar fecha") })
            {
                var boton = Boton(campo, Pantalla(12), etiqueta).gameObject.AddComponent<LayoutElement>();
                typeof(GestorInstalaciones).GetField(campo).SetValue(gestor, boton);
                typeof(ScriptInstalaciones).GetField(campo).SetValue(instalaciones, boton);
            }
            // The same two prefabs are shared by GestorInstalaciones and ScriptInstalaciones.
            instalaciones.PrefabProducto = gestor.PrefabProducto = Etiqueta("PrefabProducto");
            instalaciones.PrefabDocumento = gestor.PrefabDocumento = Etiqueta("PrefabDocumento");

            Ubicar(PopUp(8), "CampoComentarios", "BotonEnviarCancelacion");
            Ubicar(PopUp(9), "CalendarioReagendador", "ScrollHora", "ScrollMin");
            Ubicar(PopUp(10), "FechaAgendadaPopUp", "NombreInstaladorPopUp", "PadrePopUp", "ImagenMapaInstalacionPopUp", "objetoCargandoPoUp");
            // The pop-up list is nested: ProductosPopUp carries the LayoutElement inside pop-up
            // 10, and PadreProductosPopUp carries the VerticalLayoutGroup inside it.
            instalaciones.PadreProductosPopUp = Nuevo("PadreProductosPopUp", Nuevo("ProductosPopUp", PopUp(10)).AddComponent<LayoutElement>().transform).AddComponent<VerticalLayoutGroup>();
            Ubicar(PopUp(18), "imagenFotosIndividual", "textoProgresoFotoIndividual", "textoDescargaStatusImagen");
            Ubicar(PopUp(22), "ImagenPreviewDescargadas", "BotonAvanzarFotoDescargada", "BotonAtrasFotoDescargada");
            // Las flechas del pop up 22 son las mismas para VerFotoDescargada* (BotonAvanzarFoto) y MostrarOtraFotoDescargada
            Omitir.UnionWith(new[] { "GestorInstalaciones.BotonAvanzarFoto", "GestorInstalaciones.BotonAtrasFoto" });
            Ubicar(PopUp(31), "toggleCalificacion", "inputComentariosCalificacion", "botonEnviarCalificacion");
            Ubicar(Pantalla(13), "AgendaCliente");
            Ubicar(Pantalla(15), "imagenesCargandoAntes", "imagenesCargandoDurante", "imagenesCargandoDespues", "objetosFotosDespues");
            foreach (var n in new[] { "imagenesCargandoAntes", "imagenesCargandoDurante", "imagenesCargandoDespues" }) Tamanios[n] = ScriptFotosNativo.MaximoFotos;
            // Size 1 matches the only element used, objetosFotosDespues[0], which receives the
            // after photos at the end of ConsultasDeInstalaciones.
            Tamanios["objetosFotosDespues"] = 1;
            gestor.imagenFotosIndividual = Nuevo("imagenFotosIndividual", PopUp(18)).AddComponent<RawImage>();
            gestor.imagenFotosIndividual.gameObject.AddComponent<AspectRatioFitter>();

            // Las fotos descargadas de cada momento: cinco botones con su imagen y su marca de "cargando"
            string[] momentos = { "Antes", "Durante", "Despues" };
            // The photo count per moment comes from ScriptFotosNativo.MaximoFotos, the same value
            // used for the imagenesCargando sizes above.
            foreach (var m in momentos)
            {
                var fotos = new RawImage[ScriptFotosNativo.MaximoFotos];
                for (int i = 0; i < ScriptFotosNativo.MaximoFotos; i++)
                {
                    // For example, m = "Durante" and i = 2 make an object named
                    // DescargadasDurante2 whose click calls VerFotoDescargadaDurante with 2. The
                    // Cargando child Image is created inside each photo.
                    fotos[i] = Nuevo("Descargadas" + m + i, Pantalla(15)).AddComponent<RawImage>();
                    Nuevo("Cargando", fotos[i].transform).AddComponent<Image>();
                    Conectar(fotos[i].gameObject.AddComponent<Button>().onClick, gestor, "VerFotoDescargada" + m, i);
                }
                // The array goes into the field named Descargadas plus the moment.
                // DescargadasDespues is the array re-parented at the end of
                // ConsultasDeInstalaciones.
                typeof(GestorInstalaciones).GetField("Descargadas" + m).SetValue(gestor, fotos);
            }

            // Each name is both the field written and the argument to RenglonDeInstalacion.
            foreach (var nombre in Listas) typeof(GestorInstalaciones).GetField(nombre).SetValue(gestor, RenglonDeInstalacion(nombre));

            // Una sola consulta de una instalación para los dos scripts (cabeceras pContacto_id, pInstalacion_id, pStatus), y una
            // de todas las del cliente: la que refresca el menú es la que piden ScriptInstalador al terminar y ScriptRegistro al entrar
            gestor.consultaUnaInstalacion = instalaciones.consultaUnicaInstalacion = (ConsultasAPI)Fabricar("consultaUnicaInstalacion", typeof(ConsultasAPI), Consultas);
            // Three scripts get the same all-installations query, which is also the one delete and
            // rating successes refresh in ConsultasDeInstalaciones.
            gestor.ConsultaCadaInstalacion = instalaciones.consultaTODAS = Componente<ScriptInstalador>().consultaTODAS =
                (ConsultasAPI)Fabricar("ConsultaCadaInstalacion", typeof(ConsultasAPI), Consultas);
        }

        void ConsultasDeInstalaciones()
        {
            var gestor = Componente<GestorInstalaciones>();
            var instalaciones = Componente<ScriptInstalaciones>();
            var registro = Componente<ScriptRegistro>();
            var agenda = instalaciones.AgendaCliente;
            // This must be set before agenda.ConsultaAgenda's EventoExito is wired further down
            // this method.
            agenda.ConsultaAgenda = instalaciones.ConsultaAgenda;
            // Both menu markers start hidden; log-out later calls
            // LimpiarNotificacionesInstalaciones.
            gestor.imagenPendientes.gameObject.SetActive(false);
            gestor.calificacionesPendientes.gameObject.SetActive(false);

            // Menú: cada botón pide su lista
            var listas = new[] { (instalaciones.ConsultaInstalacionesPEAGRE, "PoblarListaSolicitadas"), (instalaciones.ConsultaInstalacionesCU, "PoblarListaEnCurso"),
                (instalaciones.ConsultaInstalacionesTECA, "PoblarListaTerminadas") };
            // The i-th menu button sends the i-th query, and that query's success calls the paired
            // gestor method with the query. For example, button 1 sends ConsultaInstalacionesCU,
            // and its success calls PoblarListaEnCurso. The bound 3 must match the tuple count and
            // the size set in Construir.
            for (int i = 0; i < 3; i++)
            {
                Conectar(registro.BotonesMenuPrincipal[i].onClick, listas[i].Item1, "ConsultaConHeaders");
                Conectar(listas[i].Item1.EventoExito, gestor, listas[i].Item2, listas[i].Item1);
            }
            Conectar(instalaciones.ConsultaInstalacionesAGRE.EventoExito, instalaciones, "ResultadoConsultaInstalacionesAGRE");
            Conectar(gestor.consultaUnaInstalacion.EventoExito, gestor, "ResultadoConsultaUnaInstalacion");

            // Detalle: botones de la pantalla 12
            Conectar(gestor.BotonCancelar.GetComponent<Button>().onClick, Emergentes, "showPopUp", 8);
            Conectar(gestor.BotonReagendar.GetComponent<Button>().onClick, Emergentes, "showPopUp", 9);
            // ConsultarCambiosEnFotosPendientes is registered before the request is sent, and the
            // query's success then calls ConsultarFotosPendientes.
            Conectar(gestor.BotonFotos.GetComponent<Button>().onClick, gestor, "ConsultarCambiosEnFotosPendientes", instalaciones.consultaInstalacionConFotos);
            Conectar(gestor.BotonFotos.GetComponent<Button>().onClick, instalaciones.consultaInstalacionConFotos, "ConsultaConHeaders");
            Conectar(instalaciones.consultaInstalacionConFotos.EventoExito, gestor, "ConsultarFotosPendientes", instalaciones.consultaInstalacionConFotos);
            Conectar(gestor.BotonEliminar.GetComponent<Button>().onClick, gestor, "EliminarInstalacion");
            Conectar(Boton("BotonMarcarInstalador", Pantalla(12), "Llamar").onClick, gestor, "MarcarInstalador");
            Conectar(Boton("BotonUbicacion", Pantalla(12), "Ver ubicación").onClick, gestor, "AbrirUbicacion");
            // The argument is the Productos container, so hiding it hides the whole product list.
            Conectar(Boton("BotonOcultarProductos", Pantalla(12), "Productos").onClick, instalaciones, "OcultarProductos", gestor.PadreProductos.transform.parent.gameObject);
            var nombre = Entrada("InputNombreInstalacion", PopUp(12));
            var renombrar = Boton("BotonRenombrar", Pantalla(12), "Cambiar nombre");
            // Fill, select the text, then show: the pop-up opens with the field already filled and
            // selected.
            Conectar(renombrar.onClick, gestor, "PopupNombreInstalacion", nombre);
            Conectar(renombrar.onClick, Componente<ErroresYUtilidades>(), "SeleccionarTextoCompletoInput", nombre);
            Conectar(renombrar.onClick, Emergentes, "showPopUp", 12);
            Conectar(Boton("BotonAceptarNombre", PopUp(12), "Aceptar").onClick, gestor, "ComprobarPopUp", nombre);
            var cambioNombre = Consulta("consultaCambioNombre", "/api/instalaciones/nombre", "pInstalacion_id", "pDescripcion");
            Conectar(cambioNombre.EventoExito, gestor, "CambioNombreInstalacion", nombre);
            Conectar(cambioNombre.EventoExito, Vista, "DesactivarPantallaBloqueo");
            Conectar(cambioNombre.EventoExito, Emergentes, "hidePopUp");
            Conectar(cambioNombre.EventoError, Vista, "DesactivarPantallaBloqueo");

            // Cancelar (pop up 8) y reagendar (pop up 9); el aviso al instalador sale con su dispositivo
            Conectar(gestor.CampoComentarios.onEndEdit, instalaciones, "ComprobarInputVacio", gestor.CampoComentarios);
            // The cancellation button starts disabled; ComprobarInputVacio on the comments field
            // is the only shown path that receives that field.
            instalaciones.BotonEnviarCancelacion.interactable = false;
            Conectar(instalaciones.BotonEnviarCancelacion.onClick, gestor, "CancelarInstalacion");
            var cancelar = Consulta("ConsultaCancelarInstalacion", "/api/instalaciones/cancelar", "pInstalacion_id", "pMotivo");
            var reagendar = Consulta("ConsultaReagendar", "/api/instalaciones/reagendar", "pFecha", "pInstalacion_id", "pContacto_id");
            Conectar(Boton("BotonEnviarReagenda", PopUp(9), "Reagendar").onClick, gestor, "ReagendarInstalacion");
            // Only a reschedule success asks gestor.ConsultaIdInstalador; cancellation does not.
            Conectar(reagendar.EventoExito, gestor.ConsultaIdInstalador, "ConsultaConHeaders");
            foreach (var c in new[] { cancelar, reagendar })
            {
                Conectar(c.EventoExito, Emergentes, "hidePopUp");
                Conectar(c.EventoExito, gestor, "ActualizarInstalacion");
            }
            var eliminar = Consulta("consultaEliminar", "/api/instalaciones/eliminar", "pInstalacion_id", "pContacto_id");
            // After a delete, the view goes back to screen 0 and the all-installations query
            // refreshes.
            Conectar(eliminar.EventoExito, Vista, "goBackTo", 0);
            Conectar(eliminar.EventoExito, gestor.ConsultaCadaInstalacion, "ConsultaConHeaders");

            // Calificar (pop up 31): seis estrellas (0 a 10) y el comentario
            for (int i = 0; i < 6; i++)
            {
                var estrella = Interruptor("Estrella" + i, gestor.toggleCalificacion.transform);
                // All six stars join one ToggleGroup. Each change and the comment's end of editing
                // call ComprobarInputVacioCalificacion with the send button.
                estrella.group = gestor.toggleCalificacion;
                Conectar(estrella.onValueChanged, gestor, "ComprobarInputVacioCalificacion", instalaciones.botonEnviarCalificacion);
            }
            // With allowSwitchOff true, the group can leave no star on. With it false, a
            // ToggleGroup keeps one toggle on.
            gestor.toggleCalificacion.allowSwitchOff = true;
            Conectar(gestor.inputComentariosCalificacion.onEndEdit, gestor, "ComprobarInputVacioCalificacion", instalaciones.botonEnviarCalificacion);
            instalaciones.botonEnviarCalificacion.interactable = false;
            Conectar(instalaciones.botonEnviarCalificacion.onClick, gestor, "EnviarCalificacion");
            var calificar = Consulta("consultaCalificacion", "/api/instalaciones/calificar", "pInstalacion_id", "pCalificacion", "pComentarios");
            Conectar(calificar.EventoExito, Vista, "DesactivarPantallaBloqueo");
            Conectar(calificar.EventoExito, gestor, "CalificacionEnviada");
            Conectar(calificar.EventoExito, Emergentes, "hidePopUp");
            // A successful rating refreshes the same all-installations query as a delete.
            Conectar(calificar.EventoExito, gestor.ConsultaCadaInstalacion, "ConsultaConHeaders");
            Conectar(calificar.EventoError, Vista, "DesactivarPantallaBloqueo");

            // Fotos: autorizar las pendientes (pop up 18) y ver las autorizadas (pantalla 15, pop up 22)
            Conectar(Boton("BotonVerFotosPendientes", PopUp(18), "Ver fotos").onClick, gestor, "MostrarFotosParaAutorizar");
            Conectar(Boton("BotonAutorizarFoto", PopUp(18), "Autorizar").onClick, gestor, "AutorizarFoto", true);
            Conectar(Boton("BotonRechazarFoto", PopUp(18), "Rechazar").onClick, gestor, "AutorizarFoto", false);
            // Autorizar o rechazar todas: cada respuesta pasa a la siguiente foto pendiente
            foreach (var (boton, permitir) in new[] { ("BotonAutorizarTodas", true), ("BotonRechazarTodas", false) })
            {
                var todas = Boton(boton, PopUp(18), permitir ? "Autorizar todas" : "Rechazar todas");
                Conectar(todas.onClick, gestor, "AutorizarFotos", permitir);
                Conectar(todas.onClick, Emergentes, "hidePopUp");
            }
            // Only ConsultaAutorizarFoto gets a listener here. ConsultaActualizaImagen on the next
            // line has the same path and headers but is a separate object with none.
            Conectar(Consulta("ConsultaAutorizarFoto", "/api/evidencias/estado", "pInstalacion_id", "pImagen_id", "pStatus").EventoExito, gestor, "ActualizarStatusFotos");
            Consulta("ConsultaActualizaImagen", "/api/evidencias/estado", "pInstalacion_id", "pImagen_id", "pStatus");
            Conectar(gestor.consultaDescargaFotoIndividual.EventoExito, gestor, "ActualizarFotoIndividual");
            Conectar(gestor.ConsultaDescargaFoto.EventoExito, gestor, "FotoDescargada");
            Consulta("ConsultaCargaImagenes", "/api/instalaciones/imagen", "pInstalacion_id");
            (gestor.BotonAvanzarFoto, gestor.BotonAtrasFoto) = (gestor.BotonAvanzarFotoDescargada, gestor.BotonAtrasFotoDescargada);
            Conectar(gestor.BotonAvanzarFotoDescargada.onClick, gestor, "MostrarOtraFotoDescargada", true);
            Conectar(gestor.BotonAtrasFotoDescargada.onClick, gestor, "MostrarOtraFotoDescargada", false);

            // Agenda (pantalla 13): el toggle de la barra del menú la pide; cada día abre el pop up 10 con su instalación
            var alAgenda = Interruptor("TogAgenda", registro.BotonPerfil.transform.parent);
            Conectar(alAgenda.onValueChanged, agenda, "PreguntarPorAgenda", alAgenda);
            // ResultadoConsultaInstalacionesAGRE is registered before ConsultarMesAgenda, so it
            // runs first on each success.
            Conectar(agenda.ConsultaAgenda.EventoExito, agenda, "ResultadoConsultaInstalacionesAGRE");
            Conectar(agenda.ConsultaAgenda.EventoExito, agenda, "ConsultarMesAgenda");
            ConectarCalendario(agenda, "ConsultarMesAgenda", instalaciones, "VerPopUpInstalacion");
            ConectarCalendario(gestor.CalendarioReagendador);
            // Menu also lists this button among the ones that leave a screen through the menu
            // group.
            var verDia = Boton("BotonVerDia", PopUp(10), "Ver");
            Conectar(verDia.onClick, gestor, "LlenarCampos");
            Conectar(verDia.onClick, Emergentes, "hidePopUp");

            // Las fotos de después van en el objeto que DesactivarFotosDespues oculta
            foreach (var foto in gestor.DescargadasDespues) foto.transform.SetParent(gestor.objetosFotosDespues[0].transform, false);
        }
    }
}
