// El almacén en memoria del reemplazo de la API, sembrado con el archivo datos.json de esta carpeta.
// Los usuarios nuevos y las instalaciones viven aquí mientras corre el servidor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServidorAPI
{
    public class Cliente
    {
        public int CONTACTO_ID;
        public string EMAIL, PASSWORD, NOMBRE, APELLIDOS, CELULAR, PAIS = "1", LOCALIDAD = "0", CP = "";
        public int ESTADO, MUNICIPIO;
        public string FECHANACIMIENTO = "01/01/1990", FECHAALTA, STATUS = "A", PREFIERECONTACTO = "C", ID_FACEBOOK = "null";
        public int ACEPTAPUBLICIDADMAIL, ACEPTAPUBLICIDADSMS, TERMINOS_CONDICIONES = 1, CONDICIONES_COMERCIALES = 1, REGISTROFACEBOOK;
        public string DISPCLAVE = "";
    }

    public class Instalador
    {
        public string USUCLAVE, EMAIL, NOMBRE, PASS, TELEFONO, DISPCLAVE = "";
        public int CALIFICACION;
        public double LATITUD, LONGITUD, RADIO_KM = 30;
        /// <summary>Claves de los tipos de producto que instala.</summary>
        public List<string> TIPOS = new List<string>();
        /// <summary>Fotos de su galería (archivos de la carpeta imagenes/).</summary>
        public List<string> GALERIA = new List<string>();
    }

    public class Evidencia
    {
        public string IMAGEN_ID, STATUS = "PA", MOMENTO;
        [JsonIgnore] public byte[] Datos;
    }

    public class Instalacion
    {
        public int INSTALACION_ID, CONTACTO_ID;
        public string USUCLAVE, DESCRIPCION = "", STATUS = "PE";
        public string FECHAALTA = "", FECHAAGENDADA = "", FECHAREAGENDA = "", REAGENDO = "", RECHAZOREAGENDA = "", FECHACANCELA = "";
        public string MOTIVO = "", CALIFICACIONINS = "", COMENTARIOS = "", UBICACION = "", COORDENADAS = "", DIRECCION = "", NUMINT = "", NUMEXT = "", INSTALACION_PDF = "";
        public List<Evidencia> EVIDENCIA = new List<Evidencia>();
        public List<JObject> PRODUCTOS = new List<JObject>();
    }

    public class Almacen
    {
        public const string FormatoFecha = "dd/MM/yyyy HH:mm:ss";

        public List<string> CLAVESAPP = new List<string>();
        public List<Cliente> CLIENTES = new List<Cliente>();
        public List<Instalador> INSTALADORES = new List<Instalador>();
        public List<Instalacion> INSTALACIONES = new List<Instalacion>();
        /// <summary>Catálogos y datos de consulta tal como los sirve la API (países, facturas, productos, direcciones…).</summary>
        public JObject CATALOGOS = new JObject();
        [JsonIgnore] public string Carpeta;

        public static Almacen Cargar(string archivo)
        {
            var a = JsonConvert.DeserializeObject<Almacen>(File.ReadAllText(archivo));
            a.Carpeta = Path.GetDirectoryName(Path.GetFullPath(archivo));
            return a;
        }

        public static string Fecha(DateTime f) => f.ToString(FormatoFecha, CultureInfo.InvariantCulture);
        public static DateTime? LeerFecha(string texto) =>
            DateTime.TryParseExact(texto, FormatoFecha, CultureInfo.InvariantCulture, DateTimeStyles.None, out var f) ? f : (DateTime?)null;

        public Cliente ClientePorId(int id) => CLIENTES.FirstOrDefault(c => c.CONTACTO_ID == id);
        public Instalador InstaladorPorClave(string clave) => INSTALADORES.FirstOrDefault(i => string.Equals(i.USUCLAVE, clave, StringComparison.OrdinalIgnoreCase));
        public Instalacion InstalacionPorId(int id) => INSTALACIONES.FirstOrDefault(i => i.INSTALACION_ID == id)
            ?? throw new ErrorApi(404, "La instalación no existe");

        /// <summary>El estado con que se lista: una agendada cuya fecha ya pasó está retrasada ("RE").</summary>
        public static string EstadoListado(Instalacion i)
        {
            if (i.STATUS == "AG" && LeerFecha(i.FECHAAGENDADA) is DateTime f && f < DateTime.Now) return "RE";
            return i.STATUS;
        }
    }
}
