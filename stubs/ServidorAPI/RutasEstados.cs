// Los cambios de estado de una instalación (cancelar, agendar, reagendar, iniciar, terminar, calificar…), sus fotos de evidencia,
// la imagen estática del mapa, el PDF de una instalación y la cuenta del instalador (dispositivo del cliente, cambio y recuperación de contraseña).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using StbImageWriteSharp;

namespace ServidorAPI
{
    public partial class Servidor
    {
        void RegistrarRutasEstados()
        {
            // App del cliente
            Ruta("POST /api/instalaciones/cancelar", p => Cancelar(DelCliente(p, false), p));
            Ruta("POST /api/instalaciones/reagendar", ReagendarCliente);
            Ruta("POST /api/instalaciones/eliminar", p => Eliminar(Con(DelCliente(p, true), "eliminar", "CA", "TE")));
            Ruta("POST /api/instalaciones/calificar", Calificar);
            Ruta("POST /api/instalaciones/nombre", CambiarNombre);
            Ruta("POST /api/evidencias/estado", RevisarFoto);
            RutaPrefijo("GET /api/evidencias/", Foto);
            RutaPrefijo("POST /api/evidencias/", Foto);
            // La app la manda al crear la instalación con un cuerpo de un byte (sin foto): solo confirma que la instalación existe.
            Ruta("POST /api/instalaciones/imagen", p => Ok(Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id"))));
            Ruta("GET /maps/api/staticmap", MapaEstatico);
            RutaPrefijo("GET /api/instalaciones/pdf/", Pdf);
            // App del instalador
            Ruta("POST /api/instaladores/aceptar", AceptarFechaDelCliente);
            Ruta("POST /api/instaladores/agendar", Agendar);
            Ruta("POST /api/instaladores/reagendar", ReagendarInstalador);
            Ruta("POST /api/instaladores/cancelar", p => Cancelar(Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id")), p));
            Ruta("POST /api/instaladores/iniciar", p => CambiarEstado(p, "iniciar", "CU", "AG"));
            Ruta("POST /api/instaladores/terminar", p => CambiarEstado(p, "terminar", "TE", "CU"));
            Ruta("POST /api/instaladores/eliminar", p => Eliminar(Con(DelInstalador(p), "eliminar", "CA", "TE")));
            Ruta("POST /api/instaladores/fotos", SubirFoto);
            Ruta("GET /api/clientes/dispositivo", p => new JObject
            {
                ["RESULTADO"] = "OK",
                ["DISPCLAVE"] = (Datos.ClientePorId(p.CabeceraEntera("pContacto_id")) ?? throw new ErrorApi(404, "El contacto enviado no existe")).DISPCLAVE,
            });
            Ruta("POST /api/instaladores/contrasena", CambiarContrasena);
            Ruta("POST /api/instaladores/recuperar", RecuperarContrasenaInstalador);
        }

        static readonly Dictionary<string, string> Nombres = new Dictionary<string, string>
        {
            ["PE"] = "pendiente", ["AG"] = "agendada", ["CU"] = "en curso", ["TE"] = "terminada", ["CA"] = "cancelada",
        };

        static JObject Ok(Instalacion i) => new JObject { ["RESULTADO"] = "OK", ["INSTALACION_ID"] = i.INSTALACION_ID, ["STATUS"] = i.STATUS };

        /// <summary>La instalación, si está en uno de los estados a los que se aplica la acción; si no, 409.</summary>
        static Instalacion Con(Instalacion i, string accion, params string[] estados)
        {
            if (!estados.Contains(i.STATUS))
                throw new ErrorApi(409, "No se puede " + accion + ": la instalación está " + Nombres[i.STATUS]);
            return i;
        }

        /// <summary>La instalación de pInstalacion_id; si llega pContacto_id (o es obligatorio) tiene que ser de ese cliente.</summary>
        Instalacion DelCliente(Peticion p, bool obligatorio)
        {
            var i = Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id"));
            if ((obligatorio || p.CabeceraEntera("pContacto_id") != 0) && p.CabeceraEntera("pContacto_id") != i.CONTACTO_ID)
                throw new ErrorApi(403, "La instalación no es de este contacto");
            return i;
        }

        /// <summary>La instalación de pInstalacion_id, que tiene que ser del instalador de pUsuClave.</summary>
        Instalacion DelInstalador(Peticion p)
        {
            var i = Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id"));
            if (!string.Equals(i.USUCLAVE, p.Cabecera("pUsuClave"), StringComparison.OrdinalIgnoreCase))
                throw new ErrorApi(403, "La instalación no es de este instalador");
            return i;
        }

        /// <summary>pFecha como la mandan las apps ("dd-MM-yyyy HH:mm:ss" el cliente, "dd/MM/yyyy H:mm:ss" el instalador), en el formato del almacén.</summary>
        static string FechaPedida(Peticion p)
        {
            if (!DateTime.TryParseExact((p.Cabecera("pFecha") ?? "").Trim(), new[] { "d/M/yyyy H:m:s", "d-M-yyyy H:m:s" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var f))
                throw new ErrorApi(400, "Fecha no válida");
            return Almacen.Fecha(f);
        }

        object Cancelar(Instalacion i, Peticion p)
        {
            Con(i, "cancelar", "PE", "AG", "CU");
            string motivo = (p.Cabecera("pMotivo") ?? "").Trim();
            if (motivo.Length == 0) throw new ErrorApi(400, "El motivo no puede ser nulo");
            i.STATUS = "CA";
            i.MOTIVO = motivo;
            i.FECHACANCELA = Almacen.Fecha(DateTime.Now);
            return Ok(i);
        }

        object Eliminar(Instalacion i)
        {
            Datos.INSTALACIONES.Remove(i);
            return new JObject { ["RESULTADO"] = "OK", ["INSTALACION_ID"] = i.INSTALACION_ID };
        }

        /// <summary>El cliente pide otra fecha: queda propuesta (REAGENDO "CTE") hasta que el instalador la acepte o proponga otra.</summary>
        object ReagendarCliente(Peticion p)
        {
            var i = Con(DelCliente(p, false), "reagendar", "AG");
            i.FECHAREAGENDA = FechaPedida(p);
            i.REAGENDO = "CTE";
            return Ok(i);
        }

        object Calificar(Peticion p)
        {
            var i = Con(Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id")), "calificar", "TE");
            if (i.CALIFICACIONINS.Length > 0) throw new ErrorApi(409, "La instalación ya fue calificada");
            if (!int.TryParse(p.Cabecera("pCalificacion"), out int calificacion) || calificacion < 0 || calificacion > 10)
                throw new ErrorApi(400, "Calificación no válida");
            i.CALIFICACIONINS = calificacion.ToString();
            i.COMENTARIOS = (p.Cabecera("pComentarios") ?? "").Trim();
            return Ok(i);
        }

        object CambiarNombre(Peticion p)
        {
            var i = Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id"));
            string descripcion = (p.Cabecera("pDescripcion") ?? "").Trim();
            if (descripcion.Length == 0) throw new ErrorApi(400, "La descripción no puede ser nula");
            i.DESCRIPCION = descripcion;
            return Ok(i);
        }

        /// <summary>El cliente autoriza ("AU") o rechaza ("NA") una foto pendiente ("PA").</summary>
        object RevisarFoto(Peticion p)
        {
            var i = Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id"));
            var e = i.EVIDENCIA.FirstOrDefault(x => x.IMAGEN_ID == p.Cabecera("pImagen_id")) ?? throw new ErrorApi(404, "La imagen no existe");
            string estado = p.Cabecera("pStatus") ?? "";
            if (estado != "AU" && estado != "NA") throw new ErrorApi(400, "Estado de imagen no válido");
            if (e.STATUS != "PA") throw new ErrorApi(409, "La imagen ya fue revisada");
            e.STATUS = estado;
            return new JObject { ["RESULTADO"] = "OK", ["IMAGEN_ID"] = e.IMAGEN_ID, ["STATUS"] = e.STATUS };
        }

        /// <summary>El tipo de imagen por sus primeros bytes (PNG o JPEG); null si no es ninguna.</summary>
        static string TipoImagen(byte[] d) =>
            d.Length > 8 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' ? "image/png"
            : d.Length > 3 && d[0] == 0xFF && d[1] == 0xD8 && d[2] == 0xFF ? "image/jpeg" : null;

        /// <summary>Los bytes de la foto de /api/evidencias/&lt;IMAGEN_ID&gt;.</summary>
        object Foto(Peticion p)
        {
            string id = p.Ruta.Split('/')[^1];
            var e = Datos.INSTALACIONES.SelectMany(i => i.EVIDENCIA).FirstOrDefault(x => x.IMAGEN_ID == id) ?? throw new ErrorApi(404, "La imagen no existe");
            return new Archivo { Datos = e.Datos, Tipo = TipoImagen(e.Datos) };
        }

        /// <summary>Una imagen en blanco del tamaño que pide size=WxH (reemplazo del mapa estático).</summary>
        static object MapaEstatico(Peticion p)
        {
            // The Google Static Maps API draws a map from the center, zoom and markers in the
            // query. This stub reads only size and always returns a white PNG of that size.
            var partes = (p.Consulta.TryGetValue("size", out var s) ? s : "").Split('x');
            if (partes.Length != 2 || !int.TryParse(partes[0], out int ancho) || !int.TryParse(partes[1], out int alto)
                || ancho < 1 || alto < 1 || ancho > 2048 || alto > 2048)
                throw new ErrorApi(400, "size no válido");
            var pixeles = Enumerable.Repeat((byte)255, ancho * alto * 3).ToArray();
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(pixeles, ancho, alto, ColorComponents.RedGreenBlue, ms);
            return new Archivo { Datos = ms.ToArray(), Tipo = "image/png" };
        }

        /// <summary>El PDF de la instalación cuya INSTALACION_PDF es esta ruta: un documento en blanco (blanco.pdf).</summary>
        object Pdf(Peticion p)
        {
            if (!Datos.INSTALACIONES.Any(i => i.INSTALACION_PDF == p.Ruta)) throw new ErrorApi(404, "El documento no existe");
            return new Archivo { Datos = File.ReadAllBytes(Path.Combine(Datos.Carpeta, "blanco.pdf")), Tipo = "application/pdf" };
        }

        /// <summary>El instalador acepta la fecha que propuso el cliente: pasa a ser la fecha agendada.</summary>
        object AceptarFechaDelCliente(Peticion p)
        {
            var i = Con(DelInstalador(p), "aceptar la fecha", "AG");
            if (i.REAGENDO != "CTE" || i.FECHAREAGENDA.Length == 0) throw new ErrorApi(409, "El cliente no propuso otra fecha");
            i.FECHAAGENDADA = i.FECHAREAGENDA;
            i.FECHAREAGENDA = "";
            i.REAGENDO = "";
            var r = Ok(i);
            r["FECHAAGENDADA"] = i.FECHAAGENDADA;
            return r;
        }

        object Agendar(Peticion p)
        {
            var i = Con(Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id")), "agendar", "PE");
            i.FECHAAGENDADA = FechaPedida(p);
            i.STATUS = "AG";
            var r = Ok(i);
            r["FECHAAGENDADA"] = i.FECHAAGENDADA;
            return r;
        }

        /// <summary>El instalador cambia la fecha (también en lugar de la que propuso el cliente): REAGENDO "INS".</summary>
        object ReagendarInstalador(Peticion p)
        {
            var i = Con(DelInstalador(p), "reagendar", "AG");
            i.FECHAAGENDADA = i.FECHAREAGENDA = FechaPedida(p);
            i.REAGENDO = "INS";
            var r = Ok(i);
            r["FECHAAGENDADA"] = i.FECHAAGENDADA;
            return r;
        }

        object CambiarEstado(Peticion p, string accion, string nuevo, string desde)
        {
            var i = Con(Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id")), accion, desde);
            i.STATUS = nuevo;
            return Ok(i);
        }

        /// <summary>Una foto de evidencia del instalador, pendiente de que el cliente la autorice.</summary>
        object SubirFoto(Peticion p)
        {
            var i = Con(Datos.InstalacionPorId(p.CabeceraEntera("pInstalacion_id")), "subir fotos", "CU");
            string momento = p.Cabecera("pMomento") ?? "";
            if (momento != "AN" && momento != "DU" && momento != "DE") throw new ErrorApi(400, "Momento no válido");
            if (TipoImagen(p.Cuerpo) == null) throw new ErrorApi(400, "El cuerpo no es una imagen");
            int ultimo = Datos.INSTALACIONES.SelectMany(x => x.EVIDENCIA).Select(x => int.TryParse(x.IMAGEN_ID, out int n) ? n : 0).DefaultIfEmpty(0).Max();
            var e = new Evidencia { IMAGEN_ID = (ultimo + 1).ToString(), STATUS = "PA", MOMENTO = momento, Datos = p.Cuerpo };
            i.EVIDENCIA.Add(e);
            return new JObject { ["RESULTADO"] = "OK", ["IMAGEN_ID"] = e.IMAGEN_ID, ["STATUS"] = e.STATUS, ["MOMENTO"] = e.MOMENTO };
        }

        /// <summary>Las contraseñas llegan en base64 (UTF-8), como en el inicio de sesión.</summary>
        object CambiarContrasena(Peticion p)
        {
            var instalador = Datos.InstaladorPorClave(p.Cabecera("pUsuClave")) ?? throw new ErrorApi(404, "El instalador no existe");
            if (Convert.ToBase64String(Encoding.UTF8.GetBytes(instalador.PASS)) != p.Cabecera("pContrasenaAnt"))
                throw new ErrorApi(401, "La contraseña anterior no coincide");
            string nueva;
            try { nueva = Encoding.UTF8.GetString(Convert.FromBase64String(p.Cabecera("pContrasenaNva") ?? "")); }
            catch (FormatException) { throw new ErrorApi(400, "La contraseña nueva no es válida"); }
            if (nueva.Trim().Length < 6) throw new ErrorApi(400, "La contraseña debe tener al menos 6 caracteres");
            instalador.PASS = nueva;
            return new JObject { ["RESULTADO"] = "OK" };
        }

        object RecuperarContrasenaInstalador(Peticion p)
        {
            string email = (p.Cabecera("pEmail") ?? "").Trim();
            if (email.Length == 0) throw new ErrorApi(400, "Email incorrecto");
            var instalador = Datos.INSTALADORES.FirstOrDefault(i => string.Equals(i.EMAIL, email, StringComparison.OrdinalIgnoreCase))
                ?? throw new ErrorApi(404, "El usuario no existe");
            return new JObject { ["RESULTADO"] = "OK", ["MENSAJE"] = "Se enviaron las instrucciones a " + instalador.EMAIL };
        }
    }
}
