/*
 * Coroutine that asks the player to pick a map region, then a faction, echoing each choice in the
 * ActionMgr text; a null pick ends it early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAction : FactionAction {
	public IEnumerator Execute(){
		Debug.Log ("Pick territory..");
		ActionMgr am = ActionMgr.instance;
		am.title = "Test Action";
		am.text = "<p>Pick Region: </p>";
		am.Rebuild();
		
		MapClicker.Retval r = MapClicker.PickRegion();
		yield return r.coroutine;
		if(r.value==null){
			yield break;
		}
		
		am.text = "<p>Pick Region: " + ((MapRegion)r.value).humanName;
		
		am.text += "</p><p>Pick Faction:";
		am.Rebuild();
		r = MapClicker.PickFaction();
		yield return r.coroutine;
		if(r.value==null){
			yield break;
		}
		am.text += ((Faction)r.value).name;
		am.Rebuild();
	}
}
