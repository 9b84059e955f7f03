using UnityEngine;
using System.Collections;

/// <summary>
/// Keeps one object per hierarchy path across loads. A later copy at the same path destroys itself,
/// and the first one is kept alive.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour {

	static Hashtable objects = new Hashtable();
	
	void Awake(){
	
		if ((DontDestroyOnLoad)objects[GetHierachyPath(transform)] == null)
			objects[GetHierachyPath(transform)] = this;
		// Another instance is set to this to the original. Any references initiated 
		// before Awake() are therefore invalid
		else if ((DontDestroyOnLoad)objects[GetHierachyPath(transform)] != this)	
			Destroy(gameObject);
		
		Application.DontDestroyOnLoad((DontDestroyOnLoad)objects[GetHierachyPath(transform)]);
	}
	
	private string GetHierachyPath(Transform t)
	{
		string path = "";
		
		do
		{
			// Uses the Transform's string form, not only its name. Paths differ from
			// DialogueCamera's format and only need to be unique here.
			path = t + "/" + path;
			t = t.parent;
		} while(t != null);
		
		return path;
	}
	
}
