/// <summary>
/// Location lists for countries, states, cities and colonias. Each is an array of code and name
/// strings under uppercase keys.
/// </summary>
[System.Serializable]
public class Paises {
	public Pais[] PAISES;	
}

[System.Serializable]
public class Pais{
	public string PAIS;
	public string NOMBRE;	
}

[System.Serializable]
public class Estados {
	public Estado[] ESTADOS;	
}

[System.Serializable]
public class Estado{
	public string ESTADO;
	public string NOMBRE;	
}

[System.Serializable]
public class Ciudades {
	public Ciudad[] CIUDADES;	
}

[System.Serializable]
public class Ciudad{
	public string CIUDAD;
	public string NOMBRE;	
}

[System.Serializable]
public class Colonias {
	public Colonia[] COLONIAS;	
}

[System.Serializable]
public class Colonia{
	public string COLONIA;
	public string NOMBRE;	
}
