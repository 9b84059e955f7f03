/*
 * Lets the points of all of an NPC's walk actions be edited as one set: the first pass sizes a
 * single array, the second copies each WalkAction's points into it in child order, a handle editor
 * changes it using the NPC's local-to-world matrix, and any edits are written back in that same
 * order.
 */
using System;
using System.Collections;
using UnityEngine;

public class NPCEditor : MonoBehaviour 
{
	private NPC target;
	
	//testing...
	private ArrayList points = new ArrayList();
	
	
	//custom method
	private void SetTarget(GameObject go)
	{
		target = (NPC)go.GetComponent(typeof(NPC));
	}
	
	//custom method
	private bool CheckMonoHandle(Event e)
	{
		if(!target) return false;
		
		Component[] actions = target.GetComponentsInChildren<Action>();
			
		int totalLength = 0;
		foreach(Action a in actions)
		{
				// Exact type match, so subclasses of WalkAction are skipped here and in the copy
				// and write-back passes.
				if(a.GetType() == typeof(WalkAction))
				{
					totalLength += ((WalkAction)a).points.Length;
				}
		}
				
		Vector3[] allPoints = new Vector3[totalLength];
				
		int counter = 0;
		foreach(Action a in actions)
		{
				if(a.GetType() == typeof(WalkAction))
				{
					int length = ((WalkAction)a).points.Length;
					Array.Copy(((WalkAction)a).points, 0, allPoints, counter, length);
					counter += length;
				}
		}
				
		bool changed = TestHandles.DoEditPoints(e, ref allPoints, target.transform.localToWorldMatrix);
		if(changed)
		{
				int count = 0;
				foreach(Action a in actions)
				{
						if(a.GetType()== typeof(WalkAction))
						{
								WalkAction action = (WalkAction)a;
								for(int i = 0; i < action.points.Length; i++)
								{
										action.points[i] = allPoints[count];
										count++;
								}
						}
				}
		}

		if(e.type == EventType.repaint)
		{
				Gizmos.color = Color.white;
				target.DrawActionGizmos();
		}

		return changed;
	}
}
