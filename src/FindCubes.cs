/*
 * An editor context-menu command that logs every active trigger BoxCollider, with each log entry
 * linked to its collider.
 */
using UnityEngine;

public class FindCubes : MonoBehaviour {
	
	[ContextMenu("Show all cube triggers")]
	private void  ShowCubeTriggers () {
		foreach (BoxCollider trigBox in FindObjectsOfType(typeof(BoxCollider))) {
			if (trigBox.isTrigger) {
				Debug.Log(trigBox.name, trigBox);
			}
		}
	}
}
