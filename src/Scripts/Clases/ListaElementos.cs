using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds one value in several forms. TiposComparacion tells which form applies to the field named
/// by NombreCampo.
/// </summary>
[System.Serializable]
public class ListaElementos
{
	public enum FormasComparacion
	{
		Int,
		Float,
		String,
		InputField,
		TextField,
		Toggle
	}

	public int Entero;
	public float Flotante;
	public string Cadena;
	public InputField CadenaEntrada;
	public Text TextoFijo;
	public Toggle Togleador;
	public FormasComparacion TiposComparacion;
	public string NombreCampo;
}
