/// <summary>
/// Filter option lists. Each wrapper has a RESULTADO string and an array of pairs: a name and a
/// key.
/// </summary>
[System.Serializable]
public class Franquicias
{
    public string RESULTADO;
    public Franquicia[] FRANQUICIAS;
}

[System.Serializable]
public class Franquicia
{
    public string NOMBRE;
    /// <summary>
    /// Franquicia's VALOR is an int, while the other option keys are strings.
    /// </summary>
    public int VALOR;
}

[System.Serializable]
public class TiposFactura
{
    public string RESULTADO;
    public TipoFactura[] TIPOS;
}

[System.Serializable]
public class TipoFactura
{
    public string TIPO;
    public string VALOR;
}

[System.Serializable]
public class TiposArticulo
{
    public string RESULTADO;
    public FiltroTipo[] TIPOS;
}

[System.Serializable]
public class FiltroTipo
{
    public string TIPO;
    public string TIPCLAVE;
}

[System.Serializable]
public class FiltrosMedida
{
    public string RESULTADO;
    public Medida[] MEDIDAS;
}

[System.Serializable]
public class Medida
{
    public string MEDIDA;
    public string MEDCLAVE;
}

[System.Serializable]
public class FiltroGrupos
{
    public string RESULTADO;
    public Grupo[] GRUPOS;
}

[System.Serializable]
public class Grupo
{
    /// <summary>
    /// In Grupo, the name field is GRUPOS, the same key FiltroGrupos uses for its array. Each class
    /// maps its own level of the JSON.
    /// </summary>
    public string GRUPOS;
    public string GPOCLAVE;
}

[System.Serializable]
public class FiltroLineas
{
    public string RESULTADO;
    public Linea[] LINEAS;
}

[System.Serializable]
public class Linea
{
    public string LINEA;
    public string LINCLAVE;
}
