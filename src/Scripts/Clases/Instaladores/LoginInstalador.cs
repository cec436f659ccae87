/// <summary>
/// An installer login result: user key, name, device key, phone and PASS.
/// </summary>
[System.Serializable]
public class LoginInstalador
{
	public string RESULTADO;
	public string USUCLAVE;
	public string NOMBRE;
	public string DISPCLAVE;
	public string TELEFONO;
    public string PASS;
}
