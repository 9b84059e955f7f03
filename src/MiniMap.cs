using System.Collections;
using UnityEngine;

public class MiniMap : GUIBehaviour
{
	private static MiniMap instance;

	public Texture2D map;
	public Texture2D background;

	public Texture2D playerIcon;
    public Texture2D customIcon;
    public Texture2D npcIcon;

    public Transform bottomLeft;
	public Transform topRight;

	public GUIStyle npcLabel;
	public GUIStyle playerLabel;
	public GUIStyle shadow;

	public static MiniMap get
	{
		get
		{
			if (instance == null)
			{
				instance = (MiniMap)FindObjectOfType(typeof(MiniMap));

				if (instance == null)
				{
					Debug.LogError("Could not locate a MiniMap object. You have to have exactly one minimap in the scene.");
				}
			}

			return instance;
		}
	}

	[System.Serializable]
	public class CustomMapEntry
	{
		public string[] hideIn;

		public string textID = "TextID";
		public Vector3 worldPosition = Vector3.zero;
	}
	private float offset = 7f;
	public CustomMapEntry[] customMapEntries;

	private void Awake()
	{
		// Awake sets the instance directly, so the lookup in get is only needed if get runs before
		// Awake.
		instance = this;
	}

	public void DrawMap()
	{
		// Draw background
		GUI.DrawAspectTexture(background, 1.0f, true);

		// Get corners of the play area
		Vector2 min = GetMapPosition(bottomLeft.position);
		Vector2 max = GetMapPosition(topRight.position);

		// Draw shadow around the minimap
		Rect r = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
		GUI.Box(r, "", shadow);

		// Draw minimap background
        GUI.DrawTexture(r, map, new Rect(0f, 0f, 1f, 1f)); //custom, set uvRect

		DrawIcons();
		DrawLabels();


        // The close button sits just above the top right corner of the map rectangle.
        Rect buttonR = new Rect(r.xMax - 128, r.yMin - 35, 128, 25);
        if (GUI.ActionButton(buttonR, Local.GUI["CLOSE"]))
        {
            PersPlayer.get.Disabled = false;
            MissionManager.gameMode = GameMode.PLAYING;
        }

	}

	private void DrawIcons() // custom method
	{
		if (Application.isPlaying) // update only in play mode so that we can see all conversation agents
		{
			foreach (ConversationAgent npc in NPCManager.get.GetConversationAgents())
			{
                if (npc.dialogueActive && npc.isAvailableForConversation == true) // remove ConversationAgents that are not active right now
                {
                    GUI.DrawIcon(GetMapPosition(npc.transform.position), npcIcon);
                }
			}
		}

        foreach (var cme in this.customMapEntries)
        {
            bool hide = false;

            // An entry is hidden while the current mission id equals any name in hideIn; the icon
            // and label loops must use the same rule so they stay paired.
            foreach (var item in cme.hideIn)
            {
                if (MissionLoader.get != null && MissionLoader.get.currentMissionInfo.id == item)
                    hide = true;
            }

            if (!hide)
            {
                GUI.DrawIcon(GetMapPosition(cme.worldPosition), customIcon);
            }

        }
        // The player icon is drawn last so it sits on top of the other icons.
        GUI.DrawIcon(GetMapPosition(PersPlayer.get.transform.position), playerIcon);
	}

	private void DrawLabels()
	{
		ArrayList usedSpace = new ArrayList();

		// Player Label
		Vector3 pos = PersPlayer.get.transform.position;
		DrawLabel(pos, Local.STR["MAPPlayer"], ref usedSpace, playerLabel);
        foreach (var cme in this.customMapEntries)
        {
            bool hide = false;

            foreach (var item in cme.hideIn)
            {
                if (MissionLoader.get != null && MissionLoader.get.currentMissionInfo.id == item)
                    hide = true;
            }

            if (!hide)
            {
                DrawLabel(cme.worldPosition, Local.STR[cme.textID], ref usedSpace, npcLabel);
            }

        }
		if (Application.isPlaying) // update only in play mode so that we can see all conversation agents
		{
			foreach (ConversationAgent npc in NPCManager.get.GetConversationAgents())
			{
                if (npc.dialogueActive && npc.isAvailableForConversation == true) // remove ConversationAgents that are not active right now
                    DrawLabel(npc.transform.position, npc.npcName, ref usedSpace, npcLabel);
			}
		}
	}

	private void DrawLabel(Vector3 worldPosition, string name, ref ArrayList usedSpace, GUIStyle style)
	{
		Vector2 position = GetMapPosition(worldPosition);
		Vector2 size = style.CalcSize((GUI.Content)name);

		Rect label1 = new Rect(position.x, position.y, size.x, size.y);

		// Each overlap moves the label up by 3 pixels and restores its height, so it slides upward
		// without growing until it is clear of every label placed so far.
		while (Overlap(label1, usedSpace))
		{
			label1.yMin -= 3f;
			label1.height = size.y;
		}

		GUI.Label(label1, name, style);

		// Labels placed earlier keep their spot, so drawing order decides priority: the player
		// first, then custom entries, then characters.
		usedSpace.Add(label1);
	}

	/// <summary>
	/// Convert the worldposition to a 2d position on the map
	/// </summary>
	/// <param name="worldPosition">A 3d position in <paramref name="bottomLeft"/> to <paramref name="topRight"/></param>
	/// <returns>The position on the map</returns>
	private Vector2 GetMapPosition(Vector3 worldPosition)
	{
		float minusX = topRight.position.x - bottomLeft.position.x;
		float minusZ = topRight.position.z - bottomLeft.position.z;

		float expandWX = (worldPosition.x - bottomLeft.position.x) / minusX;
		float expandWZ = (worldPosition.z - bottomLeft.position.z) / minusZ;

		// The map is always drawn 1024 pixels wide and centred horizontally; e.g. on a 1920 wide
		// screen the left edge sits at (1920 - 1024) / 2 = 448.
		float sizeX = expandWX * 1024f + (Screen.width - 1024) / 2; //custom map is 1024 wide

		// Pixels per world unit along x, reused for z so the map keeps the play area's aspect
		// ratio.
		float pU = 1024f / minusX;
		float sizeY = minusZ * pU;
		
		// The map height comes from the z extent at the same scale and is centred vertically; e.g.
		// a 100 by 50 area gives pU 10.24 and a height of 512.
		float sizeZ = sizeY * expandWZ + (Screen.height - sizeY) / 2;

		return new Vector2(sizeX, sizeZ);
	}

	private bool Overlap(Rect label1, ArrayList usedSpace)
	{
		foreach (Rect label2 in usedSpace)
		{
			// Both directions are tested because only corners of the first rect are checked; a
			// rect lying wholly inside the other is still caught this way.
			if (AUXOverlap(label1, label2) || AUXOverlap(label2, label1))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Do the given rectangles overlap?
	/// </summary>
	/// <param name="rect1">The first rect</param>
	/// <param name="rect2">The seconds rect</param>
	/// <returns>True if overlapping, False otherwise</returns>
	private bool AUXOverlap(Rect rect1, Rect rect2)
	{
		//Check the coners of rect1
		if (rect1.xMin >= rect2.xMin && rect1.xMin <= rect2.xMax && rect1.yMin >= rect2.yMin && rect1.yMin <= rect2.yMax)
		{ //topLeft
			return true;
		}
		if (rect1.xMax >= rect2.xMin && rect1.xMax <= rect2.xMax && rect1.yMin >= rect2.yMin && rect1.yMin <= rect2.yMax)
		{ //topRight
			return true;
		}
		if (rect1.xMin >= rect2.xMin && rect1.xMin <= rect2.xMax && rect1.yMax >= rect2.yMin && rect1.yMax <= rect2.yMax)
		{ //bottomLeft
			return true;
		}
		if (rect1.xMax >= rect2.xMin && rect1.xMax <= rect2.xMax && rect1.yMax >= rect2.yMin && rect1.yMax <= rect2.yMax)
		{ //bottomRight
			return true;
		}

		return false;
	}

	[ContextMenu("Init customMapEntries")]
	void InitCustomMapEntries() // just a little intializer
	{
        // Replaces any existing entries with one default entry.
        customMapEntries = new CustomMapEntry[1];
    }
}
