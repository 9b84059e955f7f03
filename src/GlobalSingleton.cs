/*
 * Keeps one instance per concrete type across level loads: Awake claims an empty slot for the
 * type, and Start destroys the game object of any instance that holds no slot.
 */
using UnityEngine;
using System.Collections;

public class GlobalSingleton : MonoBehaviour {

	static Hashtable gets = new Hashtable();

	void Awake()
	{
		if (gets[GetType()] == null)
		{
			gets[GetType()] = this;
		}
		
		
	}
	
	void Start () {
		if (gets[GetType()] != null && gets[GetType()] != this)
		{
			Destroy(gameObject);
		}
		
		Application.DontDestroyOnLoad(this);
	}
	
}
