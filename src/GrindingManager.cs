/*
 * Spawns extra mission content, called grinding here, in response to mission events. Awake picks
 * the GrindingMissions entry whose missionName equals the current mission id from MissionLoader,
 * and copies the six serial arrays into a 6 by 10 grid. Start hands that entry's scripts to the
 * two dealers, found by object name, and subscribes to mission events. Each recognised event
 * instantiates a prefab. One frame later it fires a matching start event and reloads localized
 * dialogue scripts.
 */
using UnityEngine;
using System.Collections;

public class GrindingManager : MonoBehaviour {

    /// <summary>
    /// Per-mission set of two prefabs and one conversation script for each dealer; missionName must
    /// match the mission id for the set to be used.
    /// </summary>
    [System.Serializable]
    public class GrindingMissions {
        public string missionName;

        public Object palestine1;
        public Object palestine2;
        public Script palestinianScript;

        public Object israeli1;
        public Object israeli2;
        public Script israeliScript;
    }

    public GrindingMissions mission1;
    public GrindingMissions mission2;
    public GrindingMissions mission3;
    public GrindingMissions mission4;
    public GrindingMissions mission5;
    public GrindingMissions mission6;
    GrindingMissions currentMissions;

    public GameObject[] serial1;
    public GameObject[] serial2;
    public GameObject[] serial3;
    public GameObject[] serial4;
    public GameObject[] serial5;
    public GameObject[] serial6;

    /// <summary>
    /// The row is the serial number minus one and the column is the slot minus one. Each serialN
    /// array may hold at most 10 entries, since a longer one would index past the grid in Awake.
    /// </summary>
    GameObject[,] serials = new GameObject[6,10];

    void Awake(){
        if(MissionLoader.get != null){
            // Entries are checked in order 1 to 6, so if two share a missionName the
            // lower-numbered one wins; with no match, currentMissions stays null.
            if(mission1.missionName == MissionLoader.get.currentMissionInfo.id)
                currentMissions = mission1;
            else if(mission2.missionName == MissionLoader.get.currentMissionInfo.id)
                currentMissions = mission2;
            else if(mission3.missionName == MissionLoader.get.currentMissionInfo.id)
                currentMissions = mission3;
            else if(mission4.missionName == MissionLoader.get.currentMissionInfo.id)
                currentMissions = mission4;
            else if(mission5.missionName == MissionLoader.get.currentMissionInfo.id)
                currentMissions = mission5;
            else if(mission6.missionName == MissionLoader.get.currentMissionInfo.id)
                currentMissions = mission6;
            else
                Debug.LogWarning("No grinding missions found for mission: " + MissionLoader.get.currentMissionInfo.id);
        }else{
            Debug.LogWarning("No MissionLoader found. Grinding mission won't not work");
        }

        for(int i = 0; i<serial1.Length; i++)
            serials[0,i] = serial1[i];
        for(int i = 0; i<serial2.Length; i++)
            serials[1,i] = serial2[i];
        for(int i = 0; i<serial3.Length; i++)
            serials[2,i] = serial3[i];
        for(int i = 0; i<serial4.Length; i++)
            serials[3,i] = serial4[i];
        for(int i = 0; i<serial5.Length; i++)
            serials[4,i] = serial5[i];
        for(int i = 0; i<serial6.Length; i++)
            serials[5,i] = serial6[i];
    }

    void Start(){
        // Dealer scripts and the event subscription are set up only when Awake matched a mission.
        if(currentMissions != null){
            GameObject dealer = GameObject.Find("PalestinianDealer");
            if(dealer != null){
                ConversationAgent dealerConv = dealer.GetComponent(typeof(ConversationAgent)) as ConversationAgent;
                if(dealerConv != null){
                    dealerConv.conversationPartI.conversationScript = currentMissions.palestinianScript;
                    dealerConv.BuildConversationArray();
                }else
                    Debug.LogError("Palestinian dealer isn't have a conversation agent");
            }else{
                Debug.LogWarning("Could not find Palestinian dealer in mission: " + MissionManager.missionId);
            }

            dealer = GameObject.Find("IsraeliDealer");
            if(dealer != null){
                ConversationAgent dealerConv = dealer.GetComponent(typeof(ConversationAgent)) as ConversationAgent;
                if(dealerConv != null){
                    dealerConv.conversationPartI.conversationScript = currentMissions.israeliScript;
                    dealerConv.BuildConversationArray();
                }else
                    Debug.LogError("Israeli dealer isn't have a conversation agent");
            }else{
                Debug.LogWarning("Could not find Israeli dealer in mission: " + MissionManager.missionId);
            }

            MissionManager.get.MissionEvent += OnMissionEvent;
        }
    }

    public void OnMissionEvent(object sender, string name){
        switch(name){
            case "gr_palestine1":
                Instantiate(currentMissions.palestine1);
                // The prefab's own name is passed on, not the clone's, so a prefab named X leads
                // to the event s_XStart.
                StartCoroutine("SendSignalDelayed", currentMissions.palestine1.name);
                break;
            case "gr_palestine2":
                Instantiate(currentMissions.palestine2);
                StartCoroutine("SendSignalDelayed", currentMissions.palestine2.name);
                break;
            case "gr_israeli1":
                Instantiate(currentMissions.israeli1);
                StartCoroutine("SendSignalDelayed", currentMissions.israeli1.name);
                break;
            case "gr_israeli2":
                Instantiate(currentMissions.israeli2);
                StartCoroutine("SendSignalDelayed", currentMissions.israeli2.name);
                break;
        }

        if(name.StartsWith("gr_serial")){
            // Example: gr_serial[2][5] splits into gr_serial, 2, empty, 5 and empty, which is five
            // tokens, giving nr1 2, nr2 5 and the grid cell [1,4]. A non-numeric index makes
            // int.Parse throw a FormatException.
            string[] tokens = name.Split('[',']');
            if(tokens.Length == 5){
                int nr1 = int.Parse(tokens[1]);
                int nr2 = int.Parse(tokens[3]);
                // Both numbers are one-based: serial 1 to 6 and slot 1 to 10; an empty slot only
                // logs a warning.
                if(nr1 <= 6 && nr1 > 0 && nr2 <= 10 && nr2 > 0){
                    if(serials[nr1-1, nr2-1] != null){
                        Instantiate(serials[nr1-1, nr2-1]);
                        StartCoroutine("SendSignalDelayed", serials[nr1-1, nr2-1].name);
                    }else{
                        Debug.LogWarning("No grinding serial found in Serial"+nr1+" slot "+nr2);
                    }
                }else{
                    Debug.LogWarning("Grinding serial doesn't exist (0<X<=6, 0<Y<=10), X was "+nr1+", Y was "+nr2);
                }

            }else{
                Debug.LogWarning("Wrong format in griding serial signal. Corret format is (gr_serial[X][Y]) where X is serial and Y is the number in the serial");
            }
        }
    }

    IEnumerator SendSignalDelayed(string signal){
        // Waiting one frame lets the newly instantiated object's Start run before the event is
        // fired.
        yield return 0;
        MissionManager.get.FireMissionEvent("s_"+signal+"Start");
        // Reloading swaps the conversation scripts of every ConversationAgent in the scene, newly
        // spawned ones included, for the current language's version where one exists.
        if(LocalizationManager.get != null)
            LocalizationManager.get.LoadDialogScripts();
    }
}
