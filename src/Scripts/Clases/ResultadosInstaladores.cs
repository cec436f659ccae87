/// <summary>
/// Installation request and reply shapes for JsonUtility, so each field name must match its JSON
/// key. BodyPeticionInstalacion and BodyInstaladores list products as Producs with lowercase keys;
/// the other classes use uppercase keys. Instalaciones, Muebles and Loseta share one installer
/// field set with gallery and products. ResultadoInstalaciones sorts a contact's installations into
/// six state arrays, and Calendario reads the AGENDADAS and RETRASADAS dates from it.
/// </summary>
[System.Serializable]
public class BodyInstaladores
{
    public string         coordenadas;
    public string         direccion;
    public Producs[]      productos;
}

/// <summary>
/// Same codes as Productos under lowercase keys, without the _NOMBRE fields.
/// </summary>
[System.Serializable]
public class Producs
{
    public int    producto;
    public int    artnum;
    public string tipClave;
    public string medClave;
    public string gpoClave;
    public string linClave;
    public string documento;
}
//-------------------------------------------
[System.Serializable]
public class ClaseInstalaciones
{
    /// <summary>
    /// ClaseInstalaciones and ArregloInstaladores have identical fields, so either can parse the
    /// same reply.
    /// </summary>
    public string RESULTADO;
    public Instalaciones[] INSTALACIONES;
}

[System.Serializable]
public class ArregloInstaladores
{
    public string         RESULTADO;
    public Instalaciones[] INSTALACIONES;
}

[System.Serializable]
public class Instalaciones
{
    /// <summary>
    /// USUCLAVE is a string here but an int in InstalacionesClientes.
    /// </summary>
    public string USUCLAVE;
    public string NOMBRE;
    public string TELEFONO;
    public int    CALIFICACION;
    public string DISPOSITIVO;
    /// <summary>
    /// GALERRIA is spelled exactly as the JSON key it reads; renaming the field would leave it
    /// unset after parsing.
    /// </summary>
    public Galeria[] GALERRIA;
    public Productos[] PRODUCTOS;
}
//--------------------------------
[System.Serializable]
public class Muebles
{
    /// <summary>
    /// Same fields as Instalaciones and Loseta, kept as separate types for the MB and LOSETAS
    /// arrays.
    /// </summary>
    public string          USUCLAVE;
    public string          NOMBRE;
    public string          TELEFONO;
    public int             CALIFICACION;
    public string          DISPOSITIVO;
    public Galeria[]       GALERRIA;
    public Productos[]     PRODUCTOS;
}

[System.Serializable]
public class Loseta
{
    public string      USUCLAVE;
    public string      NOMBRE;
    public string      TELEFONO;
    public int         CALIFICACION;
    public string      DISPOSITIVO;
    public Galeria[]   GALERRIA;
    public Productos[] PRODUCTOS;
}

//-----------------------------
[System.Serializable]
public class InstalacionesNuevas
{
    /// <summary>
    /// Each entry holds two installer arrays, one under the MB key and one under LOSETAS.
    /// </summary>
    public Muebles[]      MB;
    public Loseta[]       LOSETAS;
}

[System.Serializable]
public class InstalacionesNuevoFormato
{
    public string             RESULTADO;
    public string             PAIS;
    public int                ESTADO;
    public int                MUNICIPIO;
    /// <summary>
    /// A list of InstalacionesNuevas groups, next to PAIS as a string and ESTADO and MUNICIPIO as
    /// ints.
    /// </summary>
    public InstalacionesNuevas[] INSTALACIONES;
}

[System.Serializable]
public class Galeria
{
    public string URL;
}

[System.Serializable]
public class Productos
{
    /// <summary>
    /// Each code field is paired with a _NOMBRE field for its name. PRODUCTO and ARTNUM are ints.
    /// </summary>
    public int    PRODUCTO;
    public int    ARTNUM;
    public string ARTNUM_NOMBRE;
    public string TIPCLAVE;
    public string TIPO_NOMBRE;
    public string MEDCLAVE;
    public string MEDIDA_NOMBRE;
    public string GPOCLAVE;
    public string GRUPO_NOMBRE;
    public string LINCLAVE;
    public string LINEA_NOMBRE;
    public string DOCUMENTO;
    public string NOMBREARTICULO;
}
//-----------------------------------------
[System.Serializable]
public class BodyPeticionInstalacion
{
	//********* INPUT ************
	public string usuclave;
    public string direccion;
    public string coordenadas;
    /// <summary>
    /// contacto_id is an int, like CONTACTO_ID in ResultadoInstalaciones.
    /// </summary>
    public int contacto_id;
    public string numint;
    public string numext;
    public string descripcion;
    public Producs[] productos;
}

[System.Serializable]
public class ResultadoInstalaciones
{
    public string RESULTADO;
    public int CONTACTO_ID;
    public ArregloInstalaciones[] PENDIENTES;
    /// <summary>
    /// ConsultarMesAgenda marks days only from AGENDADAS and RETRASADAS; the other four arrays are
    /// not read there.
    /// </summary>
    public ArregloInstalaciones[] AGENDADAS;
    public ArregloInstalaciones[] RETRASADAS;
    public ArregloInstalaciones[] CURSO;
    public ArregloInstalaciones[] TERMINADAS;
    public ArregloInstalaciones[] CANCELADAS;
}

[System.Serializable]
public class ArregloInstalaciones
{
    public int INSTALACION_ID;
    public string DESCRIPCION;
    public string FECHAALTA;
    /// <summary>
    /// Parsed with "dd/MM/yyyy HH:mm:ss" in Calendario; any other layout throws there.
    /// </summary>
    public string FECHAAGENDADA;
    /// <summary>
    /// Both FECHAREAGENDADA and FECHAREAGENDA exist, and each is filled only from its own JSON key.
    /// </summary>
    public string FECHAREAGENDADA;
    public string FECHAREAGENDA;
    public string REAGENDO;
    public string FECHACANCELA;
    /// <summary>
    /// CALIFICACIONINS is a string, unlike the int CALIFICACION on installer records.
    /// </summary>
    public string CALIFICACIONINS;
    public string UBICACION;
    public string COORDENADAS;
    public string DIRECCION;
    public string NUMINT;
    /// <summary>
    /// TipoInstalacion is mixed case, and JsonUtility matches names case-sensitively.
    /// </summary>
    public int TipoInstalacion;
    public ArregloEvidencias[] EVIDENCIA;
    public Instaladores[] INSTALADOR;
    public Productos[] PRODUCTOS;
}

[System.Serializable]
public class ArregloEvidencias
{
    /// <summary>
    /// Every evidence field, the id included, is held as a string.
    /// </summary>
    public string IMAGEN_ID;
    public string STATUS;
    public string MOMENTO;
    public string IMAGEN;
}

[System.Serializable]
public class Instaladores
{
    public string USUCLAVE;
    public string NOMBRE;
    public string TELEFONO;
}

[System.Serializable]
public class InstalacionCreadaExitosa
{
    public string RESULTADO;
    /// <summary>
    /// The installation id is an int, while the RESULTADO and STATUS texts are strings.
    /// </summary>
    public int INSTALACION_ID;
    public string STATUS;
}
//--------------------------------
[System.Serializable]
public class PosibleInstalador
{
    /// <summary>
    /// Mixed-case fields for one installer, with its calificación as an int and its gallery as
    /// Galeria entries.
    /// </summary>
    public string ClaveInstalador;
    public string NombreInstalador;
    public string TelefonoInstalador;
    public int CalificacionInstalador;
    public string Id_DispositivoInstalador;
    public Galeria[] GaleriaInstalador;
}
