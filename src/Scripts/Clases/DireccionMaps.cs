/// <summary>
/// Serializable classes that mirror a geocoding JSON reply: a status plus Results, each with
/// address components, a formatted address and a Geometry. JsonUtility fills only fields of types
/// marked Serializable, matching them by name to the JSON keys.
/// </summary>
[System.Serializable]
public class Address_Components{
	public string long_name;
	public string short_name;
	public string[] types;        
}

[System.Serializable]
public class Location{
	public float lat;
	public float lng;        
}

[System.Serializable]
public class Northeast{
	public float lat;
	public float lng;        
}

[System.Serializable]
public class Southwest{
	public float lat;
	public float lng;        
}

[System.Serializable]
public class Viewport{
    public Northeast northeast;
    public Southwest southwest; 
}

[System.Serializable]
public class Geometry{
    /// <summary>
    /// Bounds reuses the Viewport type, a box made of Northeast and Southwest corners.
    /// </summary>
    public Viewport bounds;
    public Location location;
    public string location_type; 
    public Viewport viewport; 
}

[System.Serializable]
public class Types{
	public string[] type;        
}

[System.Serializable]
public class Results{
    public Address_Components[] address_components;
    public string formatted_address; 
    public Geometry geometry; 
    public bool partial_match; 
    public string place_id; 
    public string[] types;    
}

[System.Serializable]
public class Direcciones{
    public Results[] results;
    public string status;            
}
