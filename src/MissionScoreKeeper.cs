using UnityEngine;
using System.Collections;

public class MissionScoreKeeper : MonoBehaviour
{
    /// <summary>How many points does this mission give?</summary>
    [System.NonSerialized] public int totalScore = 0;
    /// <summary>Points gathered</summary>
    [System.NonSerialized] public int currentScore = 0;

    public static MissionScoreKeeper get;

    //Used to find out each conversation agent's trust level
    private string kBonusVariable = "g_bonus";
    private string kTrustVariable = "_trust";

    Hashtable eventsToGo;

    public float bonusScore // Get total of bonus variable
    {
        get
        {
            if (!ConversationManager.get.globalVariables.Contains(kBonusVariable))
                return 0.0F;
            // A bonus value stored as any type other than float counts as 0.
            if (!(ConversationManager.get.globalVariables[kBonusVariable] is float))
                return 0.0F;
            return (float)ConversationManager.get.globalVariables[kBonusVariable];
        }
    }

    public float trustSummed // Sum of trust variables of npcs
    {
        get
        {
            float trustScore = 0;
            foreach (ConversationAgent npc in FindObjectsOfType(typeof(ConversationAgent)))
            {
                // The trust variable for each agent is named "g_" + lower case name + "_trust";
                // missing or non-float values are skipped rather than counted as zero.
                if (!ConversationManager.get.globalVariables.Contains("g_" + npc.Name.ToLower() + kTrustVariable)) //Checks to see if trust variable exists
                    continue;
                if (!(ConversationManager.get.globalVariables["g_" + npc.Name.ToLower() + kTrustVariable] is float))
                    continue;

                trustScore = trustScore + (float)ConversationManager.get.globalVariables["g_" + npc.Name.ToLower() + kTrustVariable]; //Add current npc's trust now
            }
            return trustScore;
        }
    }

    
    void Awake()
    {
        get = this;
    }

	// Use this for initialization
	void Start () {
        // Subscribes before Initialize so the event handler is wired before the start event is
        // sent.
        MissionManager.get.MissionEvent += OnMissionEvent; // link OnMissionEvent to get missionevents 
        Initialize();
    }

    public void Initialize()
    {
        totalScore = 0;
        currentScore = 0;
        eventsToGo = new Hashtable();

        foreach( MissionEventScore mes in FindObjectsOfType(typeof(MissionEventScore)) )
        {
            // Only the first component with a given event name counts toward totalScore; later
            // duplicates are ignored with a warning.
            if (!eventsToGo.Contains(mes.eventName))
            {
                eventsToGo[mes.eventName] = mes;
                totalScore += mes.score;
            }
            else
                Debug.LogWarning(string.Format("Event {0} is defined more than once. Event names must be unique.",mes.eventName), mes);
        }

        // Scores a "_MissionStart" event right away, so a MissionEventScore with that name is
        // earned as soon as scoring is reset.
        OnMissionEvent(this, "_MissionStart");
        
    }

    //custom method
    public void OnMissionEvent(System.Object sender, string name)
    {
        // Each event scores once: it is removed after scoring, so repeats and unknown names add
        // nothing.
        if (eventsToGo.Contains(name))
        {
            currentScore += ((MissionEventScore)eventsToGo[name]).score;
            eventsToGo.Remove(name);
        }
    }
}
