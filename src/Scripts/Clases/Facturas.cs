/// <summary>
/// Invoice data shapes: an invoice header with customer fields and its PARTIDAS lines, and a folio
/// reply whose PARTIDAS are ProductoFactura items. The uppercase field names are the JSON keys
/// JsonUtility matches.
/// </summary>
[System.Serializable]
public class ProductosFactura
{
    public string RESULTADO;
    public int EMPNUM;
    public string SUCCLAVE;
    public string STATUS;
    public string FECHA;
    public int CTENUM;
    public string NOMBRECOMPLETOCTE;
    public string CALLECTE; 
    /// <summary>
    /// ESTADO, MUNICIPIO and COLONIA are ints, while LOCALIDAD is a string.
    /// </summary>
    public int ESTADO;
    public int MUNICIPIO;
    public int COLONIA;
    public string LOCALIDAD;
    public int CPCTE;
    public string TELEFONOCTE;
    public string RFCCTE;
    public string EMAILCTE;
    public string URLPDF;
    public PartidasProductosFactura[]  PARTIDAS;
}

[System.Serializable]
public class PartidasProductosFactura
{
    public int    ARTNUM;
    public string ARTCLAVE;
    public float  PESO;
    public string CALIBRETONO;
    public string UNICLAVE;
    public float  METROUVENTA;
    public string TIPO;
    public int    CANTIDAD;
    public string TIPOPRECIO;
    public string ALMCLAVE;
    public string DESCRIPCION;
    public string LINCLAVE;
}

[System.Serializable]
public class ResultadoFacturas
{
    public string RESULTADO;
    public int    EMPNUM;
    public string SUCCLAVE;
    public string TIPO;
    public int    FOLIO;
    /// <summary>
    /// These PARTIDAS are ProductoFactura, a different type from ProductosFactura's
    /// PartidasProductosFactura lines.
    /// </summary>
    public ProductoFactura[] PARTIDAS;
}

[System.Serializable]
public class ProductoFactura
{
    public int    ARTNUM;
    public string ARTCLAVE;
    public string CALIBRETONO;
    public string DESCRIPCION;
    public string TIPO;
    /// <summary>
    /// Each code field here is followed by a _NOMBRE field that holds its name.
    /// </summary>
    public string TIPO_NOMBRE;
    public string GRUPO;
    public string GRUPO_NOMBRE;
    public string SUBGRUPO;
    public string SUBGRUPO_NOMBRE;
    public string LINCLAVE;
    public string LINEA_NOMBRE;
    public string MEDIDA;
    public string MEDIDA_NOMBRE;
    public string COLOR;
    public string COLOR_NOMBRE;
}
