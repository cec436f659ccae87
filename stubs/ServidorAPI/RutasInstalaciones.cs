// Las instalaciones de un cliente (pContacto_id) o de un instalador (pUsuClave), agrupadas por estado.
// pStatus filtra los grupos ("PEAGRE", "CU", "TECA", …; vacío: todos) y pInstalacion_id una sola instalación.
// La consulta de una instalación (la que lleva pInstalacion_id) la pone en el grupo de su estado: una agendada retrasada va en AGENDADAS.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServidorAPI
{
    public partial class Servidor
    {
        static readonly (string codigo, string grupo)[] Grupos =
        {
            ("PE", "PENDIENTES"), ("AG", "AGENDADAS"), ("RE", "RETRASADAS"), ("CU", "CURSO"), ("TE", "TERMINADAS"), ("CA", "CANCELADAS"),
        };

        JObject Agrupar(IEnumerable<Instalacion> instalaciones, Peticion p, bool paraInstalador)
        {
            string filtro = p.Cabecera("pStatus") ?? "";
            int id = p.CabeceraEntera("pInstalacion_id");
            bool una = p.Cabecera("pInstalacion_id") != null;
            var r = new JObject { ["RESULTADO"] = "OK" };
            foreach (var (codigo, grupo) in Grupos)
                r[grupo] = new JArray(instalaciones
                    .Where(i => (una ? i.STATUS : Almacen.EstadoListado(i)) == codigo && (filtro.Length == 0 || filtro.Contains(codigo)) && (id == 0 || i.INSTALACION_ID == id))
                    .Select(i => Describir(i, paraInstalador)));
            return r;
        }

        JObject Describir(Instalacion i, bool paraInstalador)
        {
            var r = new JObject
            {
                ["INSTALACION_ID"] = i.INSTALACION_ID,
                ["DESCRIPCION"] = i.DESCRIPCION,
                ["FECHAALTA"] = i.FECHAALTA,
                ["FECHAAGENDADA"] = i.FECHAAGENDADA,
                ["FECHAREAGENDA"] = i.FECHAREAGENDA,
                ["REAGENDO"] = i.REAGENDO,
                ["RECHAZOREAGENDA"] = i.RECHAZOREAGENDA,
                ["FECHACANCELA"] = i.FECHACANCELA,
                ["CALIFICACIONINS"] = i.CALIFICACIONINS,
                ["UBICACION"] = i.UBICACION,
                ["COORDENADAS"] = i.COORDENADAS,
                ["DIRECCION"] = i.DIRECCION,
                ["NUMINT"] = i.NUMINT,
                ["INSTALACION_PDF"] = i.INSTALACION_PDF.Length == 0 ? "" : DireccionBase + i.INSTALACION_PDF,
                ["EVIDENCIA"] = new JArray(i.EVIDENCIA.Select(e => new JObject
                {
                    ["IMAGEN_ID"] = e.IMAGEN_ID,
                    ["STATUS"] = e.STATUS,
                    ["MOMENTO"] = e.MOMENTO,
                    ["IMAGEN"] = DireccionBase + "/api/evidencias/" + e.IMAGEN_ID,
                })),
                ["PRODUCTOS"] = new JArray(i.PRODUCTOS.Select(x => x.DeepClone())),
            };
            if (paraInstalador)
            {
                var c = Datos.ClientePorId(i.CONTACTO_ID);
                r["CLIENTE"] = new JArray(new JObject
                {
                    ["CONTACTO_ID"] = i.CONTACTO_ID.ToString(),
                    ["NOMBRE"] = c == null ? "" : c.NOMBRE + " " + c.APELLIDOS,
                    ["TELEFONO"] = c?.CELULAR ?? "",
                });
            }
            else
            {
                var ins = Datos.InstaladorPorClave(i.USUCLAVE);
                r["INSTALADOR"] = new JArray(new JObject
                {
                    ["USUCLAVE"] = i.USUCLAVE,
                    ["NOMBRE"] = ins?.NOMBRE ?? "",
                    ["TELEFONO"] = ins?.TELEFONO ?? "",
                });
            }
            return r;
        }

        object InstalacionesCliente(Peticion p)
        {
            int contacto = p.CabeceraEntera("pContacto_id");
            if (Datos.ClientePorId(contacto) == null) throw new ErrorApi(404, "El contacto enviado no existe");
            var r = Agrupar(Datos.INSTALACIONES.Where(i => i.CONTACTO_ID == contacto), p, false);
            r["CONTACTO_ID"] = contacto;
            return r;
        }

        object InstalacionesInstalador(Peticion p)
        {
            string clave = p.Cabecera("pUsuClave") ?? "";
            var r = Agrupar(Datos.INSTALACIONES.Where(i => string.Equals(i.USUCLAVE, clave, System.StringComparison.OrdinalIgnoreCase)), p, true);
            r["USUCLAVE"] = clave;
            return r;
        }
    }
}
