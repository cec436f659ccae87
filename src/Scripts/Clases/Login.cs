/// <summary>
/// Login data shapes. ResultadoLogin is an account record with flags held as ints, LoginRespuesta
/// holds credentials and device data, and Existencia holds one existe int.
/// </summary>
[System.Serializable]
public class ResultadoLogin
{
    public string RESULTADO;
    public int CONTACTO_ID;
    public string NOMBRECOMPLETO;
    public string NOMBRE;
    public string APELLIDOS;
    public string CELULAR;
    public string EMAIL;
    public string PASSWORD;
    public string STATUS;
    public string PAIS;
    public int    ESTADO;
    public int    MUNICIPIO;
    public string LOCALIDAD;
    public string CP;
    public string FECHANACIMIENTO;
    public string FECHAALTA;
    public int    ACEPTAPUBLICIDADMAIL;
    public int    ACEPTAPUBLICIDADSMS;
    public int    TERMINOS_CONDICIONES;
    public int    CONDICIONES_COMERCIALES;
    public string PREFIERECONTACTO;
    public int    REGISTROFACEBOOK;
    public string ID_FACEBOOK;
    public bool   REGISTRADO;
}
//-----------------------------------------
[System.Serializable]
public class LoginRespuesta
{
    public string email;
    public string password;
    public string claveApp;
    /// <summary>
    /// macAdress must keep this spelling, because JsonUtility writes the field name as the JSON
    /// key.
    /// </summary>
    public string macAdress;
    public string dispositivo;
    public string sistOperativo;
    /// <summary>
    /// login_facebook is an int, and this class uses lowercase keys, unlike ResultadoLogin.
    /// </summary>
    public int login_facebook;
}

[System.Serializable]
public class Existencia
{
	public int existe;
}
