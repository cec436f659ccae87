// Productos: facturas por folio, franquicias, formas de pago y el catálogo (tipos, medidas, grupos y líneas).
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ServidorAPI
{
    public partial class Servidor
    {
        void RegistrarRutasProductos()
        {
            Ruta("GET /api/facturas", Factura);
            Ruta("GET /api/franquicias", p => Catalogo("FRANQUICIAS", p));
            Ruta("GET /api/formaspago", p => new JObject { ["RESULTADO"] = "OK", ["TIPOS"] = Datos.CATALOGOS["FORMASPAGO"] });
            Ruta("GET /api/productos/tipos", p => Catalogo("TIPOS", p));
            Ruta("GET /api/productos/medidas", Medidas);
            Ruta("GET /api/productos/grupos", p => Catalogo("GRUPOS", p, ("TIPCLAVE", "pTipClave")));
            Ruta("GET /api/productos/lineas", p => Catalogo("LINEAS", p, ("TIPCLAVE", "pTipClave"), ("GPOCLAVE", "pGpoClave"), ("MEDCLAVE", "pMedClave")));
        }

        /// <summary>La factura de ese folio (y de esa franquicia y forma de pago si llegan); si no existe, la respuesta no trae PARTIDAS.</summary>
        object Factura(Peticion p)
        {
            var factura = ((JArray)Datos.CATALOGOS["FACTURAS"]).Children<JObject>().FirstOrDefault(f =>
                (string)f["FOLIO"] == (p.Cabecera("pFolio") ?? "").Trim()
                && (string.IsNullOrEmpty(p.Cabecera("pEmpNum")) || (string)f["EMPNUM"] == p.Cabecera("pEmpNum"))
                && (string.IsNullOrEmpty(p.Cabecera("pTipo")) || (string)f["TIPO"] == p.Cabecera("pTipo")));
            if (factura == null) return new JObject { ["RESULTADO"] = "La factura no existe" };
            var r = (JObject)factura.DeepClone();
            r["RESULTADO"] = "OK";
            return r;
        }

        /// <summary>Las medidas del tipo cuyos lados empiezan con lo escrito en pMedida1 / pMedida2.</summary>
        object Medidas(Peticion p)
        {
            var lista = ((JArray)Datos.CATALOGOS["MEDIDAS"]).Children<JObject>().Where(m =>
                (string)m["TIPCLAVE"] == p.Cabecera("pTipClave")
                && new[] { "1", "2" }.All(n => ((string)m["MEDIDA" + n]).StartsWith((p.Cabecera("pMedida" + n) ?? "").Trim(), StringComparison.Ordinal)));
            return new JObject { ["RESULTADO"] = "OK", ["MEDIDAS"] = new JArray(lista) };
        }
    }
}
