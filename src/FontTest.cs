/*
 * On each GUI pass, logs a fixed "&" and draws it with the fontt style.
 */
using UnityEngine;

public class FontTest : GUIBehaviour
{
	public GUIStyle fontt;

	public override bool DoGUI(Event e)
	{
		string s = "&";
		Debug.Log(s);
		Rect r= new Rect(200, 200 , 500,500);
		GUI.Label(r,s,fontt);
		return true;
	}

}
