/*
 * Spawns bystander NPC prefabs for the scene: the always list plus the one mission list picked by
 * MissionManager.missionIdx, and marks every NPC inside them as a fixed bystander. Once the
 * deferred SetupAll runs, it fires the s_BystanderStart mission event and drops each bystander
 * onto the ground.
 */
using UnityEngine;
using System.Collections;

public class BystanderSpawner : MonoBehaviour {
    public Transform[] always;
    public Transform[] mission1;
    public Transform[] mission2;
    public Transform[] mission3;
    public Transform[] mission4;
    public Transform[] mission5;
    public Transform[] mission6;

    public Transform[] randomprefabs;
    public int randomcount = 10;

    ArrayList created = new ArrayList();
    ArrayList m_Used;


    void Start(){
        Populate(always);

	    // Indices 0 to 5 pick mission1 to mission6; any other value spawns only the always list.
	    switch(MissionManager.missionIdx){
            case 0: 
		        Populate(mission1);
		        break;
	        case 1:
                Populate(mission2);
		        break;
	        case 2:
                Populate(mission3);
		        break;
	        case 3:
                Populate(mission4);
		        break;
	        case 4:
                Populate(mission5);
		        break;
	        case 5:
                Populate(mission6);
		        break;
        }

        // Wait for NPCs to add themselves in their Start().
	        Invoke("SetupAll", 0f);
    }


    void SetupAll(){
        MissionManager.get.FireMissionEvent("s_BystanderStart");
        foreach(NPC npc in NPCManager.get.GetNPCs()){
            if(npc.isBystander){
                npc.SnapToGround();
            }
        }
    }

    /// <summary>
    /// Every NPC anywhere under each spawned copy is flagged cutscene-critical, non-wandering and a
    /// bystander, which is the flag SetupAll later filters on.
    /// </summary>
    void Populate(Transform[] trans){
        foreach(Transform t in trans){
            Transform t1 = Instantiate(t) as Transform;
            foreach(NPC npc in t1.GetComponentsInChildren(typeof(NPC))){
                npc.isCutsceneCritical = true;
                npc.randomWalker = false;
                npc.isBystander = true;
            }
	    }
    }
}
