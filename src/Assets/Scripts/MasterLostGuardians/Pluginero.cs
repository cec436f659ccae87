/*
 * Reads the battery level through an Android Java plugin using Unity's JNI wrappers, and returns a
 * fixed 1 on every other platform.
 */
using UnityEngine;

public class Pluginero : MonoBehaviour
{
    public Pluginero()
    {

    }

    public static float ChecaBateria()
    {
		if (Application.platform == RuntimePlatform.Android)
		{
			// Each call looks up the current activity, builds a new plugin object with it and
			// calls GetBatteryPct; the using blocks release every JNI reference afterwards.
			using (AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject jobject = jclass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (AndroidJavaObject pluginInstance = new AndroidJavaObject("com.RSG.AndroidPlugin.AndroidPlugin", jobject))
					{
						return pluginInstance.Call<float>("GetBatteryPct");
					}
				}
			}
		}
		else
			return 1;
	}

	public static void VerGPS()
	{
		try
		{
			Debug.Log("Intentara hacer la llamada");
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		}
		catch(System.Exception e)
		{
			Debug.Log("NEL dijo que: " + e);
		}
	}
}
