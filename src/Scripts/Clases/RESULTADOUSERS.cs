/// <summary>
/// User data shapes. InfoUsuario holds profile fields with mixed-case names, Tokens holds a token
/// and its expiry as strings, and Errores holds one ERROR text.
/// </summary>
[System.Serializable]
public class InfoUsuario
{
      public int Contacto_Id;
      public string Email;
      public string Celular;
      public string Nombre;
      public string Apellidos;
      public string FechaNacimiento;
      /// <summary>
      /// Pais is an int here, while ResultadoLogin keeps PAIS as a string.
      /// </summary>
      public int Pais;
      public int Estado;
      public int Municipio;
      public string CodigoPostal;
      public int Localidad;
      public int AceptarPublicidadMail;
      public int AceptarPublicidadSMS;
      public string Contacto;
      public string Password;
      public int AceptaTerm;
      public int CondicTerm;
      public string ClaveApp;
      public string ID_Facebook;
}

[System.Serializable]
public class Tokens
{
      public string Token;
      public string Expire;
}

[System.Serializable]
public class Errores
{
      public string ERROR;
}
