// La escena "instalador", las fotos: la pantalla de fotos (6) con las casillas de antes, durante y después, las subidas y
// sus botones de borrar; la cámara (8) con un ScriptFotosNativo por momento; ver una foto tomada (pop up 22) o una subida (20)
// y subiendo (12).
using UnityEngine;
using UnityEngine.UI;

namespace Ejemplo
{
    public partial class EscenaInstalador
    {
        /// <summary>Cinco casillas de foto: su imagen, su marca de "cargando" y su botón, que llama al método con su índice.</summary>
        RawImage[] Casillas(string nombre, Transform padre, Component objetivo, string metodo)
        {
            // The array holds ScriptFotosNativo.MaximoFotos slots. The index i given to Conectar
            // is what lets one handler method tell the slots apart.
            var casillas = new RawImage[ScriptFotosNativo.MaximoFotos];
            for (int i = 0; i < ScriptFotosNativo.MaximoFotos; i++)
            {
                casillas[i] = Nuevo(nombre + i, padre).AddComponent<RawImage>();
                // The loading marker is a child of the slot and starts inactive, so a fresh slot
                // shows only its RawImage.
                Nuevo("Cargando", casillas[i].transform).AddComponent<Image>().gameObject.SetActive(false);
                Conectar(casillas[i].gameObject.AddComponent<Button>().onClick, objetivo, metodo, i);
            }
            return casillas;
        }

        /// <summary>
        /// Fills the six slot arrays on AdminInstalador. ConsultasDeFotos reads ImagenesAceptadas,
        /// ImagenesDuranteInstalacion and ImagenesDespuesInstalacion, so this method has to run
        /// before it, or that loop indexes null arrays.
        /// </summary>
        void LugaresDeFotos()
        {
            var admin = Componente<AdminInstalador>();
            (admin.ImagenesAceptadas, admin.ImagenesDuranteInstalacion, admin.ImagenesDespuesInstalacion) =
                (Casillas("ImagenesAceptadas", Pantalla(6), admin, "VerFoto"), Casillas("ImagenesDuranteInstalacion", Pantalla(6), admin, "VerFotoDurante"),
                 Casillas("ImagenesDespuesInstalacion", Pantalla(6), admin, "VerFotoDespues"));
            (admin.DescargadasAntes, admin.DescargadasDurante, admin.DescargadasDespues) =
                (Casillas("DescargadasAntes", Pantalla(6), admin, "VerFotoDescargadaAntes"), Casillas("DescargadasDurante", Pantalla(6), admin, "VerFotoDescargadaDurante"),
                 Casillas("DescargadasDespues", Pantalla(6), admin, "VerFotoDescargadaDespues"));
            Ubicar(Pantalla(6), "BotonBorrarAceptadas", "BotonBorrarDurantes", "BotonBorrarDespeus");
            // Each of these names gets MaximoFotos in Tamanios. ConsultasDeFotos indexes borrar[i]
            // and ImagenesAsignar[i] for every i below MaximoFotos, so they need at least that
            // many entries.
            foreach (var n in new[] { "BotonBorrarAceptadas", "BotonBorrarDurantes", "BotonBorrarDespeus", "ImagenesAsignar" }) Tamanios[n] = ScriptFotosNativo.MaximoFotos;
            Ubicar(Pantalla(8), "ScriptFotos", "ScriptFotosDurante", "ScriptFotosDespues");
            Ubicar(PopUp(22), "BotonAvanzarFoto", "BotonAtrasFoto");
            Ubicar(PopUp(20), "BotonAvanzarFotoDescargada", "BotonAtrasFotoDescargada");
            admin.ImagenPreview = Nuevo("ImagenPreview", PopUp(22)).AddComponent<RawImage>();
            admin.ImagenPreview.gameObject.AddComponent<AspectRatioFitter>();
            admin.ImagenPreviewDescargadas = Nuevo("ImagenPreviewDescargadas", PopUp(20)).AddComponent<RawImage>();
            admin.ImagenPreviewDescargadas.gameObject.AddComponent<AspectRatioFitter>();
        }

        void ConsultasDeFotos()
        {
            var admin = Componente<AdminInstalador>();
            // Each tuple is one moment: its camera script, its stage code, its delete buttons, the
            // delete method name and its slot array. All three run through one loop, so every
            // moment is wired alike.
            var momentos = new[] { (admin.ScriptFotos, "AN", admin.BotonBorrarAceptadas, "BorrarFotoAntes", admin.ImagenesAceptadas),
                (admin.ScriptFotosDurante, "DU", admin.BotonBorrarDurantes, "BorrarFotoDurante", admin.ImagenesDuranteInstalacion),
                (admin.ScriptFotosDespues, "DE", admin.BotonBorrarDespeus, "BorrarFotoDespues", admin.ImagenesDespuesInstalacion) };
            foreach (var (camara, etapa, borrar, metodo, casillas) in momentos)
            {
                // Cada momento con su cámara; todas las casillas empiezan con la textura por omisión de AdminInstalador
                camara.Etapa = etapa;
                camara.TexturaDefault = admin.TexturaDefault;
                Conectar(camara.BotonCaptura.onClick, admin, "TomarFoto");
                for (int i = 0; i < ScriptFotosNativo.MaximoFotos; i++)
                {
                    // Each gallery image gets its own Button here. VerFotoDesdeGaleria receives
                    // only the index i, not the moment.
                    Conectar(camara.ImagenesAsignar[i].gameObject.AddComponent<Button>().onClick, admin, "VerFotoDesdeGaleria", i);
                    Conectar(borrar[i].onClick, admin, metodo, i);
                    // Delete buttons start hidden; nothing in this method shows them again.
                    borrar[i].gameObject.SetActive(false);
                    casillas[i].texture = admin.TexturaDefault;
                }
            }
            Conectar(Boton("BotonListoFotos", Pantalla(8), "Listo").onClick, Vista, "goBack");
            Conectar(Boton("BotonEliminarFoto", PopUp(22), "Eliminar").onClick, admin, "EliminarDeterminadaFoto");
            // The bool picks the direction on both pop ups: true moves forward, false moves back.
            Conectar(admin.BotonAvanzarFoto.onClick, admin, "MostrarOtraFoto", true);
            Conectar(admin.BotonAtrasFoto.onClick, admin, "MostrarOtraFoto", false);
            Conectar(admin.BotonAvanzarFotoDescargada.onClick, admin, "MostrarOtraFotoDescargada", true);
            Conectar(admin.BotonAtrasFotoDescargada.onClick, admin, "MostrarOtraFotoDescargada", false);

            // Subir: una foto por consulta, la siguiente al responder; al final se avisa al cliente; Aceptar recarga las fotos
            Conectar(Boton("BotonSubirFotos", Pantalla(6), "Subir fotos").onClick, admin, "SubirTodasLasFotos");
            var subir = Consulta("ConsultaSubirFotos", "/api/instaladores/fotos", "pInstalacion_id", "pMomento");
            Conectar(subir.EventoExito, admin, "SubirFotosPreviasInstalacion");
            // This query is made with ConsultaDeLaEscena rather than Consulta and asks for status
            // CU. The query object itself is passed to its success handler and to the reload calls
            // below.
            var fotos = ConsultaDeLaEscena("consultaUnicaInstalacionFotos", "/api/instaladores/instalaciones", "pUsuClave", "pStatus=CU");
            Conectar(fotos.EventoExito, admin, "ActualizarInstalacionConFotos", fotos);
            var listo = Boton("BotonAceptarSubida", PopUp(12), "Aceptar");
            // Aceptar is wired twice: first to hide the pop up, then to reload the photos through
            // the same fotos query.
            Conectar(listo.onClick, Emergentes, "hidePopUp");
            Conectar(listo.onClick, admin, "ActualizarFotosInstalacion", fotos);
            // BotonAgregarFotos and BotonVerFotos are LayoutElement fields filled by reflection in
            // LugaresDeInstalaciones. Their Button is therefore fetched with GetComponent, and
            // that method must have run first.
            foreach (var boton in new[] { admin.BotonAgregarFotos, admin.BotonVerFotos })
                Conectar(boton.GetComponent<Button>().onClick, admin, "ActualizarFotosInstalacion", fotos);
            // The download query is created with an empty path; each success calls FotoDescargada.
            Conectar(Consulta("ConsultaDescargaFoto", "").EventoExito, admin, "FotoDescargada");
        }
    }
}
