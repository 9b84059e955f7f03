/*
 * Destroys its game object when a level with an index above 0 finishes loading.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour{
	void OnLevelWasLoaded(int level){
		if (level > 0)
			Destroy(gameObject);
	}	
}
