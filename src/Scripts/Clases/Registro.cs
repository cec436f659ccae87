/// <summary>
/// A registration result: a RESULTADO string and a CONTACTO_ID int.
/// </summary>
[System.Serializable]
public class ResultadosRegistro
{
    public string RESULTADO;
    public int CONTACTO_ID;
}
