// Pedir una instalación: buscar la dirección (reemplazo del servicio de geocodificación), los instaladores que cubren los
// productos cerca de ella, su galería, crear la instalación pendiente, el dispositivo del instalador y el servicio de push.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace ServidorAPI
{
    public partial class Servidor
    {
        /// <summary>Las notificaciones por entregar a cada dispositivo (servicio de push).</summary>
        readonly Dictionary<string, List<JObject>> notificaciones = new Dictionary<string, List<JObject>>();

        void RegistrarRutasSolicitudes()
        {
            Ruta("GET /maps/api/geocode/json", Geocodificar);
            Ruta("POST /api/instaladores/cercanos", InstaladoresCercanos);
            RutaPrefijo("GET /api/instaladores/galeria/", FotoDeGaleria);
            Ruta("POST /api/instalaciones/generar", GenerarInstalacion);
            Ruta("GET /api/instaladores/dispositivo", p => new JObject
            {
                ["RESULTADO"] = "OK",
                ["DISPCLAVE"] = (Datos.InstaladorPorClave(p.Cabecera("pUsuClave")) ?? throw new ErrorApi(404, "El instalador no existe")).DISPCLAVE,
            });
            Ruta("POST /api/v1/notifications", EnviarPush);
            RutaPrefijo("GET /api/v1/players/", NotificacionesDelDispositivo);
        }

        /// <summary>Las notificaciones que esperan a ese dispositivo (las pruebas las miran sin entregarlas).</summary>
        public List<JObject> Pendientes(string dispositivo)
        {
            lock (candado) return notificaciones.TryGetValue(dispositivo ?? "", out var l) ? l.ToList() : new List<JObject>();
        }

        static string SinAcentos(string texto) =>
            new string(texto.Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray()).ToLowerInvariant();

        /// <summary>Las direcciones del archivo de datos que llevan todas las palabras buscadas, con la forma de la respuesta de
        /// Google: las partes de la dirección como sus componentes y los tipos en listas de textos.</summary>
        object Geocodificar(Peticion p)
        {
            // Only the address parameter is read and the key parameter is ignored, so a request
            // without a valid key still gets results, unlike Google, which answers REQUEST_DENIED;
            // the address is also matched word by word against a fixed list in the data file
            // rather than really geocoded.
            var palabras = SinAcentos(p.Consulta.TryGetValue("address", out var a) ? a : "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Each address component here has the single type "political", and each result has the
            // type "street_address", while Google gives each component its own types, such as
            // route or locality.
            var resultados = ((JArray)Datos.CATALOGOS["DIRECCIONES"]).Children<JObject>()
                .Where(d => palabras.Length > 0 && palabras.All(w => SinAcentos((string)d["formatted_address"]).Contains(w)))
                .Select(d => new JObject
                {
                    ["address_components"] = new JArray(((string)d["formatted_address"]).Split(", ")
                        .Select(parte => new JObject { ["long_name"] = parte, ["short_name"] = parte, ["types"] = new JArray("political") })),
                    ["formatted_address"] = d["formatted_address"],
                    ["geometry"] = new JObject { ["location"] = new JObject { ["lat"] = d["lat"], ["lng"] = d["lng"] } },
                    ["types"] = new JArray("street_address"),
                }).ToList();
            // A missing or empty address gives no words, so the answer is ZERO_RESULTS here, while
            // Google answers INVALID_REQUEST when no address is sent.
            return new JObject { ["results"] = new JArray(resultados), ["status"] = resultados.Count > 0 ? "OK" : "ZERO_RESULTS" };
        }

        static double Distancia(double lat1, double lng1, double lat2, double lng2)
        {
            double r(double g) => g * Math.PI / 180;
            double a = Math.Pow(Math.Sin(r(lat2 - lat1) / 2), 2) + Math.Cos(r(lat1)) * Math.Cos(r(lat2)) * Math.Pow(Math.Sin(r(lng2 - lng1) / 2), 2);
            return 6371 * 2 * Math.Asin(Math.Sqrt(a));
        }

        static string Nombre(JToken catalogo, string clave, string campoClave, string campoNombre) =>
            (string)((JArray)catalogo).Children<JObject>().FirstOrDefault(x => (string)x[campoClave] == clave && !string.IsNullOrEmpty(clave))?[campoNombre] ?? "";

        /// <summary>Un producto del cuerpo (producto, artnum, claves) con los nombres del catálogo, como lo lee Productos.</summary>
        JObject ProductoConNombres(JObject p)
        {
            int artnum = (int?)p["artnum"] ?? 0;
            var factura = ((JArray)Datos.CATALOGOS["FACTURAS"]).Children<JObject>()
                .FirstOrDefault(f => f["PARTIDAS"].Any(x => (int)x["ARTNUM"] == artnum && artnum != 0));
            string tipo = (string)p["tipClave"] ?? "", medida = (string)p["medClave"] ?? "", grupo = (string)p["gpoClave"] ?? "", linea = (string)p["linClave"] ?? "";
            return new JObject
            {
                ["PRODUCTO"] = (int?)p["producto"] ?? 0, ["ARTNUM"] = artnum,
                ["ARTNUM_NOMBRE"] = (string)factura?["PARTIDAS"].First(x => (int)x["ARTNUM"] == artnum)["DESCRIPCION"] ?? "",
                ["TIPCLAVE"] = tipo, ["TIPO_NOMBRE"] = Nombre(Datos.CATALOGOS["TIPOS"], tipo, "TIPCLAVE", "TIPO"),
                ["MEDCLAVE"] = medida, ["MEDIDA_NOMBRE"] = Nombre(Datos.CATALOGOS["MEDIDAS"], medida, "MEDCLAVE", "MEDIDA"),
                ["GPOCLAVE"] = grupo, ["GRUPO_NOMBRE"] = Nombre(Datos.CATALOGOS["GRUPOS"], grupo, "GPOCLAVE", "GRUPOS"),
                ["LINCLAVE"] = linea, ["LINEA_NOMBRE"] = Nombre(Datos.CATALOGOS["LINEAS"], linea, "LINCLAVE", "LINEA"),
                ["DOCUMENTO"] = factura == null ? "" : "Factura " + factura["FOLIO"],
                ["NOMBREARTICULO"] = "",
            };
        }

        static (double, double) Coordenadas(string texto)
        {
            var partes = (texto ?? "").Split(',');
            if (partes.Length != 2 || !double.TryParse(partes[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                || !double.TryParse(partes[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lng))
                throw new ErrorApi(400, "Coordenadas no válidas");
            return (lat, lng);
        }

        /// <summary>Cada instalador a su alcance de las coordenadas con los productos pedidos de los tipos que instala.</summary>
        object InstaladoresCercanos(Peticion p)
        {
            var cuerpo = p.Json();
            var (lat, lng) = Coordenadas((string)cuerpo["coordenadas"]);
            var productos = (cuerpo["productos"] as JArray ?? new JArray()).Children<JObject>().ToList();
            var lista = new JArray();
            foreach (var i in Datos.INSTALADORES.Where(i => Distancia(lat, lng, i.LATITUD, i.LONGITUD) <= i.RADIO_KM))
            {
                var cubiertos = productos.Where(x => i.TIPOS.Contains((string)x["tipClave"] ?? "")).Select(ProductoConNombres).ToList();
                if (cubiertos.Count == 0) continue;
                lista.Add(new JObject
                {
                    ["USUCLAVE"] = i.USUCLAVE, ["NOMBRE"] = i.NOMBRE, ["TELEFONO"] = i.TELEFONO, ["CALIFICACION"] = i.CALIFICACION, ["DISPOSITIVO"] = i.DISPCLAVE,
                    ["GALERRIA"] = new JArray(i.GALERIA.Select((f, n) => new JObject { ["URL"] = DireccionBase + "/api/instaladores/galeria/" + i.USUCLAVE + "/" + n })),
                    ["PRODUCTOS"] = new JArray(cubiertos),
                });
            }
            return new JObject { ["RESULTADO"] = "OK", ["INSTALACIONES"] = lista };
        }

        object FotoDeGaleria(Peticion p)
        {
            var partes = p.Ruta.Split('/');
            var instalador = Datos.InstaladorPorClave(partes[^2]) ?? throw new ErrorApi(404, "El instalador no existe");
            if (!int.TryParse(partes[^1], out int n) || n < 0 || n >= instalador.GALERIA.Count) throw new ErrorApi(404, "La foto no existe");
            return new Archivo { Datos = File.ReadAllBytes(Path.Combine(Datos.Carpeta, "imagenes", instalador.GALERIA[n])), Tipo = "image/png" };
        }

        /// <summary>Crea la instalación como pendiente para el instalador y el cliente.</summary>
        object GenerarInstalacion(Peticion p)
        {
            var c = p.Json();
            var instalador = Datos.InstaladorPorClave(Texto(c, "usuclave")) ?? throw new ErrorApi(404, "El instalador no existe");
            int contacto = p.CabeceraEntera("pContacto_id") > 0 ? p.CabeceraEntera("pContacto_id") : (int?)c["contacto_id"] ?? 0;
            if (Datos.ClientePorId(contacto) == null) throw new ErrorApi(404, "El contacto enviado no existe");
            Coordenadas(Texto(c, "coordenadas"));
            var nueva = new Instalacion
            {
                INSTALACION_ID = Datos.INSTALACIONES.Select(x => x.INSTALACION_ID).DefaultIfEmpty(3000).Max() + 1,
                CONTACTO_ID = contacto, USUCLAVE = instalador.USUCLAVE, STATUS = "PE", FECHAALTA = Almacen.Fecha(DateTime.Now),
                DESCRIPCION = Texto(c, "descripcion"), DIRECCION = Texto(c, "direccion"), NUMINT = Texto(c, "numint"), NUMEXT = Texto(c, "numext"),
                COORDENADAS = Texto(c, "coordenadas"),
                PRODUCTOS = (c["productos"] as JArray ?? new JArray()).Children<JObject>().Select(ProductoConNombres).ToList(),
            };
            Datos.INSTALACIONES.Add(nueva);
            return new JObject { ["RESULTADO"] = "OK", ["INSTALACION_ID"] = nueva.INSTALACION_ID, ["STATUS"] = nueva.STATUS };
        }

        object EnviarPush(Peticion p)
        {
            var c = p.Json();
            var ids = (c["include_player_ids"] as JArray ?? new JArray()).Select(x => (string)x).Where(x => !string.IsNullOrEmpty(x)).ToList();
            if (ids.Count == 0) throw new ErrorApi(400, "All included players are not subscribed");
            string id = Guid.NewGuid().ToString();
            foreach (var d in ids)
            {
                if (!notificaciones.ContainsKey(d)) notificaciones[d] = new List<JObject>();
                notificaciones[d].Add(new JObject { ["id"] = id, ["contents"] = c["contents"], ["data"] = c["data"] ?? new JObject() });
            }
            return new JObject { ["id"] = id, ["recipients"] = ids.Count };
        }

        /// <summary>Entrega (y quita) las notificaciones que esperan al dispositivo de /api/v1/players/&lt;id&gt;/notifications.</summary>
        object NotificacionesDelDispositivo(Peticion p)
        {
            string id = p.Ruta.Split('/')[^2];
            var lista = notificaciones.TryGetValue(id, out var l) ? l.ToList() : new List<JObject>();
            notificaciones.Remove(id);
            return new JArray(lista);
        }
    }
}
