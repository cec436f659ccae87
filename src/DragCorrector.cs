using UnityEngine;
using UnityEngine.EventSystems;

public class DragCorrector : MonoBehaviour 
{
	public int dragTH = 0;			
	public int baseTH = 6;			//TH of the drag for iPad2
	public int basePPI = 210;		//PPI of the assumed iPad2
	
	void Start()
	{
		// Integer math scales the threshold with screen DPI, for example 6 * 420 / 210 = 12.
		dragTH = baseTH * (int) Screen.dpi / basePPI;                    //formula for drag
		EventSystem eventsystem = GetComponent<EventSystem>();
		if(eventsystem != null)
		{
			eventsystem.pixelDragThreshold = dragTH;
		}
		
	}
}
