/// <summary>
/// Shapes for a USUCLAVE's installations grouped into six state arrays, plus a viewed flag per
/// installation and a device reply. Calendario parses this reply into ResultadoAgendaInstalador and
/// reads the AGENDADAS and RETRASADAS dates.
/// </summary>
[System.Serializable]
public class InstalacionesClientes
{
      public string                  RESULTADO;
      public int                     USUCLAVE;
      public ArregloInstalacionesInstalador[] PENDIENTES;
      public ArregloInstalacionesInstalador[] AGENDADAS;
      public ArregloInstalacionesInstalador[] RETRASADAS;
      public ArregloInstalacionesInstalador[] CURSO;
      public ArregloInstalacionesInstalador[] TERMINADAS;
      public ArregloInstalacionesInstalador[] CANCELADAS;
}

[System.Serializable]
public class Clientes
{
      public string   CONTACTO_ID;
      public string   NOMBRE;
      public string  TELEFONO;
}

[System.Serializable]
public class ArregloInstalacionesInstalador
{
      public int               INSTALACION_ID;
      public string            DESCRIPCION;
      public string            FECHAALTA;
      /// <summary>
      /// Calendario reads this with "dd/MM/yyyy HH:mm:ss"; any other layout throws there.
      /// </summary>
      public string            FECHAAGENDADA;
      public string FECHAREAGENDA;
      public string REAGENDO;
      public string RECHAZOREAGENDA;
      public string            FECHACANCELA;
      public string         UBICACION;
      public string            COORDENADAS;
      public string            DIRECCION;
      public string            NUMINT;
      public string            INSTALACION_PDF;
      /// <summary>
      /// TipoInstalacion is the one mixed-case key here, and JsonUtility matches names
      /// case-sensitively.
      /// </summary>
      public int               TipoInstalacion;
      public ArregloEvidencias[] EVIDENCIA;
      /// <summary>
      /// An array of contact records, each with CONTACTO_ID, NOMBRE and TELEFONO as strings.
      /// </summary>
      public Clientes[]        CLIENTE;
      public Productos[]       PRODUCTOS;
}

[System.Serializable]
public class InstalacionesVistas
{
      public string Id_Instalacion;
      /// <summary>
      /// Pairs an Id_Instalacion string with a viewed flag.
      /// </summary>
      public bool   Vista;
}

[System.Serializable]
public class DispositivoInstalador
{
	public string RESULTADO;
	public string DISPCLAVE;
}
