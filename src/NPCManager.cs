/*
 * Keeps the registries of NPCs and conversation agents and spawns wandering random NPCs around the
 * player. Each frame it pushes overlapping NPCs and the player apart, then settles NPCs back onto
 * the walkmesh. Awake resets the static lists and the walker count. The first Update then
 * populates the world and starts the RandomSpawn coroutine, which tops walkers up every
 * respawnInterval. SpawnRandomNPC counts each new walker and NPCDestroyed lowers the count again,
 * so Capacity and PopulateWorld rely on destroyed NPCs being reported. LateUpdate works only on
 * NPCs added through NPCCreated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Code Stuff/NPC Manager")]
public class NPCManager : MonoBehaviourExt
{
    /// <summary>
    /// Pairs closer than maxDistanceNPC are pushed apart, harder as the gap shrinks toward
    /// minDistanceNPC, with the strength capped at maxPushFactor.
    /// </summary>
    const float maxDistanceNPC = 1f;
    const float minDistanceNPC = 0.325f;
    const float maxPushFactor = 0.9f;

    /// <summary>
    /// Static, so one shared registry; Awake replaces both lists, dropping entries left from an
    /// earlier scene.
    /// </summary>
    static ArrayList npcs = new ArrayList(); // all npcs in game
    static ArrayList cas = new ArrayList(); // all convagents in game
    /// <summary>
    /// Random walkers spawned and not yet reported destroyed; Capacity and PopulateWorld compare it
    /// with maxRandomWalkers.
    /// </summary>
    private int randomWalkers;

    public int maxRandomWalkers = 50;
    /// <summary>
    /// Name suffix for random NPCs, running 1 to 9999 and then wrapping to 1.
    /// </summary>
    private int spawned = 1;
    public float maxDistanceToPlayer = 70;
    public float maxSpawnRange = 0f, minSpawnRange = 0f;
    public float respawnInterval = 2f;
    public int maxSpawnPerRound = 5;

    private static NPCManager instance = null;
    public static NPCManager get
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        npcs = new ArrayList();
        cas = new ArrayList();
        this.spawned = 1;
        this.randomWalkers = 0;
        // Replaces any inspector value: quality level 0 gives 5 walkers, level 3 gives 20.
        this.maxRandomWalkers = 5 + 5 * (int)QualitySettings.currentLevel;
        instance = this;
    }

    private bool lateStart = true;
    void Update()
    {
        // Population waits for the first Update so it runs after Start on the scene's enabled
        // objects; the flag keeps it to a single call.
        if (lateStart)
        {
            LateStart();
            lateStart = false;
        }
    }

    private void LateStart()
    {
        // Fills half the walker limit at once; RandomSpawn adds the rest at outer nodes over time.
        this.PopulateWorld(0.5f);
        StartCoroutine("RandomSpawn");
    }

    // DESC: Spawn a random NPC at a random node (random within viewlimit?)
    public NPC SpawnRandomNPC()
    {
        return this.SpawnRandomNPC(PathFinder.get.GetRandomPoint());
    }

    // DESC: Spawn a random NPC at the given x and z
    // PRE:  x and z shall be positive and within the walkmesh
    public NPC SpawnRandomNPC(Vector3 start)
    {
        return this.SpawnRandomNPC(start, SpriteManager.get.GetRandomSprite().spriteName);
    }

    public NPC SpawnRandomNPC(Vector3 start, SpriteName spriteName)
    {
        NPC npc = this.SpawnCustomNPC(spriteName, start);
        // Uses the counter before incrementing it, so the first walker is named NPC 0001.
        npc.name = "NPC " + this.spawned.ToString("0000") + " (Random)";
        ++this.spawned;
        if (this.spawned > 9999)
            this.spawned = 1;

        // Unlike bare SpawnCustomNPC results, random walkers are parented under the manager and
        // get their start point's spawn area and a queued WanderAction.
        npc.transform.parent = NPCManager.get.transform;
        npc.spawnArea = PathFinder.get.GetSpawnArea(start);
        npc.randomWalker = true;

        WanderAction wander = new WanderAction();

        npc.AddToQueue(wander);
        ++this.randomWalkers;
        return npc;
    }

    // DESC: Spawns a NPC that has a custom sprite at the given position. 
    //       Does not set the parenting.
    public NPC SpawnCustomNPC(SpriteName spriteName, Vector3 position)
    {
        GameObject go = new GameObject();
        go.name = spriteName + " (Custom)";
        NPC npc = go.AddComponent(typeof(NPC)) as NPC;
        npc.spriteName = spriteName;
        npc.transform.position = position;
        return npc;
    }

    [ContextMenu("Spawn More")]
    void SpawnMore()
    {
        for (int i = 0; i < this.maxRandomWalkers; i++)
            this.SpawnRandomNPC();
    }

    [ContextMenu("Kill All Random NPC")]
    void KillAllNPC()
    {
        // Each walker is unregistered before it is destroyed so randomWalkers and the npcs list
        // stay in step.
        foreach (NPC npc in FindObjectsOfType(typeof(NPC)))
        {
            if (npc.randomWalker)
            {
                this.NPCDestroyed(npc);
                Destroy(npc.gameObject);
            }
        }
    }

    [ContextMenu("Kill All Conversation NPC")]
    void KillAllConversationNPC()
    {
        foreach (ConversationAgent ca in FindObjectsOfType(typeof(ConversationAgent)))
        {
            // Agents are removed from both lists, because NPCDestroyed also receives the agent as
            // an NPC.
            this.CADestroyed(ca);
            this.NPCDestroyed(ca);
            Destroy(ca.gameObject);
        }
    }

    public void NPCCreated(NPC npc)
    {
        NPCManager.npcs.Add(npc);
    }

    public void NPCDestroyed(NPC npc)
    {
        // An NPC not in the list only logs an error and leaves the walker count unchanged.
        int index = NPCManager.npcs.IndexOf(npc);
        if (index != -1)
        {
            NPCManager.npcs.RemoveAt(index);
            if (npc.randomWalker)
            {
                this.randomWalkers--;
            }

            if (this.randomWalkers < 0)
            {
                Debug.Log("RandomWalkers is less the 0!");
            }
        }
        else
        {
            Debug.LogError("NPC: " + npc + " npt found in npcs array!");
        }
    }

    public void CACreated(ConversationAgent ca)
    {
        NPCManager.cas.Add(ca);
    }

    public void CADestroyed(ConversationAgent ca)
    {
        NPCManager.cas.Remove(ca);
    }

    public ArrayList GetNPCs()
    {
        // Returns the live static list, not a copy, so caller changes affect LateUpdate directly.
        return NPCManager.npcs;
    }

    public ArrayList GetConversationAgents()
    {
        return NPCManager.cas;
    }

    private void LateUpdate()
    {
        // Positions are read once up front and pushes are summed per index, so every pair is
        // tested against start-of-frame positions whatever the order.
        Vector3[] movement = new Vector3[npcs.Count];
        Vector3[] positions = new Vector3[npcs.Count];
        Vector3 mvPlayer = Vector3.zero;
        Vector3 playerPos = PersPlayer.get.cachedTransform.position.GetZeroPosition();
        for (int i = 0; i < npcs.Count; i++)
        {
            NPC npc = npcs[i] as NPC;
            positions[i] = npc.cachedTransform.position.GetZeroPosition();
        }
        for (int i = 0; i < npcs.Count; i++)
        {
            NPC npc = npcs[i] as NPC;
            // Such NPCs are skipped as the first of a pair but can still be pushed as the second
            // by an NPC earlier in the list.
            if (npc.usesSpecialMovement || !npc.IsVisible())
                continue;
            //not-player npc<->npc check
            for (int j = i + 1; j < npcs.Count; j++)
            {
                NPC npc2 = npcs[j] as NPC;
                // Two cutscene-critical NPCs never push each other; with one critical NPC, only
                // the other moves.
                if (npc.isCutsceneCritical && npc2.isCutsceneCritical)
                    continue;
                Vector3 dir = positions[i] - positions[j];
                float magnitude = dir.magnitude;
                // normal points from npc2 toward npc, so adding it moves npc away and subtracting
                // it moves npc2 the opposite way.
                Vector3 normal = dir.normalized;
                if (magnitude < maxDistanceNPC)
                {
                    // factor falls linearly from 1 at minDistanceNPC to 0 at maxDistanceNPC and is
                    // capped at 0.9. For example, a gap of 0.6625 gives (0.325 - 0.6625) / 0.675 +
                    // 1 = 0.5, and any gap under about 0.39 gives 0.9 of a frame's walk.
                    float factor = Mathf.Min((-magnitude + minDistanceNPC) / (maxDistanceNPC - minDistanceNPC) + 1.0f, maxPushFactor);
                    if (!npc.isCutsceneCritical)
                        movement[i] += normal * (npc.walkSpeed * Time.deltaTime) * factor;
                    if (!npc2.isCutsceneCritical)
                        movement[j] -= normal * (npc2.walkSpeed * Time.deltaTime) * factor;
                }
            }
            //npc<->player check
            Vector3 dirPlayer = positions[i] - playerPos;
            float magnitudePlayer = dirPlayer.magnitude;
            if (magnitudePlayer < maxDistanceNPC)
            {
                // A cutscene-critical NPC holds its place and the player is pushed away from it
                // instead; otherwise the NPC is pushed away from the player at the player's speed.
                if (npc.isCutsceneCritical)
                {
                    mvPlayer -= dirPlayer.normalized * (PersPlayer.get.speed * Time.deltaTime) * Mathf.Min((-magnitudePlayer + minDistanceNPC) / (maxDistanceNPC - minDistanceNPC) + 1.0f, maxPushFactor);
                }
                else
                {
                    movement[i] += dirPlayer.normalized * (PersPlayer.get.speed * Time.deltaTime) * Mathf.Min((-magnitudePlayer + minDistanceNPC) / (maxDistanceNPC - minDistanceNPC) + 1.0f, maxPushFactor);
                }
            }
        }
        // The player's summed push is discarded during cutscenes; otherwise the player moves, is
        // grounded, and gets a new node only after leaving the old one.
        if (MissionManager.gameMode != GameMode.CUTSCENE)
        {
            PersPlayer.get.cachedTransform.position += mvPlayer;
            PersPlayer.get.SnapToGround();
            if (!PersPlayer.get.currentNode.IsPointInside(PersPlayer.get.cachedTransform.position))
                PersPlayer.get.currentNode = PathFinder.get.GetNodeFromPosition(PersPlayer.get.cachedTransform.position);
        }
        for (int i = 0; i < npcs.Count; i++)
        {
            NPC npc = npcs[i] as NPC;
            // Skipped NPCs keep their position and node this frame, even if a push was summed for
            // them.
            if (npc.spriteName == SpriteName.theInvisibleMan || !npc.enabled || npc.isBystander)
                continue;

            NavigationNode previous = npc.currentNode;
            if (!npc.isCutsceneCritical && movement[i] != Vector3.zero)
                // Put cutscene critical npc exactly to positions defined there later
                npc.cachedTransform.position += movement[i];
            // Update which walkmesh node is below npc
            if (npc.currentNode != null && !npc.currentNode.IsPointInside(npc.cachedTransform.position))
            {
                bool found = false;
                foreach (NavigationNode neighbor in npc.currentNode.neighbors)
                {
                    if (neighbor != null && neighbor.IsPointInside(npc.cachedTransform.position))
                    {
                        npc.currentNode = neighbor;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    npc.currentNode = null;
            }
            if (npc.currentNode == null)
            {
                npc.currentNode = PathFinder.get.GetNodeFromPosition(npc.cachedTransform.position, true);
                // If no node contains the new position, a non-critical NPC has this frame's push
                // undone and its previous node restored.
                if (npc.currentNode == null && !npc.isCutsceneCritical)
                {
                    npc.cachedTransform.position -= movement[i];
                    npc.currentNode = previous;
                }
            }

            // Critical NPCs in a cutscene skip the node height and take the raycast branch below,
            // even when they have a node.
            bool ignoreWalkmesh = npc.isCutsceneCritical && MissionManager.gameMode == GameMode.CUTSCENE;
            // Npc is inside walkmesh, set height
            if (npc.currentNode != null && !ignoreWalkmesh)
            {
                Vector3 pos = npc.cachedTransform.position;
                pos.y = npc.currentNode.GetHeight(pos);
                npc.cachedTransform.position = pos;
            }
            // Npcs that are not on the walkmesh are still useful in some cutscenes
            else if (npc.isCutsceneCritical)
            {
                RaycastHit hit;
                // Casts down from far above against the ground layer only, so the NPC lands on the
                // topmost ground collider under it.
                if (Physics.Raycast(npc.cachedTransform.position + (Vector3.up * 100000f), Vector3.down, out hit, Mathf.Infinity, 1 << Utilities.groundLayer))
                {
                    npc.cachedTransform.position = new Vector3(npc.cachedTransform.position.x, hit.point.y, npc.cachedTransform.position.z);
                }
                else
                {
                    Debug.LogWarning("NPCManager: Could not detemine ground height. Did you forget to assign ground elements to Ground layer or attach a collider to it?", npc);
                }
            }
            else
                // Shouldn't happen that often really
                if (Application.isEditor)
                    Debug.LogError("NPC is outside walkmesh! This should not happen. Tell me.", npc);
        }
    }

    // PURPOSE: Respawns up to maxRandomWalkers unless the player gets too close
    //          to them. 
    IEnumerator RandomSpawn()
    {
        while (true)
        {
            yield return new WaitForSeconds(this.respawnInterval);
            int count = 0;
            // Spawns at most maxSpawnPerRound per round while Capacity is positive, and each spawn
            // lowers Capacity by one. Capacity 3 with maxSpawnPerRound 5 gives 3 spawns. A null
            // outer node ends the round early.
            while (this.Capacity() > 0 && count < this.maxSpawnPerRound)
            {
                NavigationNode node = PersPlayer.get.currentNode.GetRandomOuterNode();
                if (node != null)
                {
                    // The sprite is picked to meet the node's spawn area requirements.
                    this.SpawnRandomNPC(node.RandomPoint(), SpriteManager.get.GetRandomSprite(node.spawnArea.requirements).spriteName);
                    ++count;
                }
                else
                    break;
            }
        }
    }


    public int Capacity()
    {
        // The walker limit is also bounded by the player node's outer spawn node count: 12 outer
        // nodes, limit 20 and 9 walkers give 3. A negative result stops spawning.
        return Mathf.Min(PersPlayer.get.currentNode.GetOuterSpawnNodes().Count, this.maxRandomWalkers) - this.randomWalkers;
    }

    [ContextMenu("PrintListOfNPC's")]
    public void PrintListOfNPCs()
    {
        string output = "NPC's: (Length = " + npcs.Count + ")";
        foreach (NPC npc in npcs)
            output += "\n" + npc.name;
        Debug.Log(output);
    }

    [ContextMenu("PrintListOfCA's")]
    public void PrintListOfCAs()
    {
        string output = "CA's: (Length = " + cas.Count + ")";
        foreach (ConversationAgent ca in cas)
            output += "\n" + ca.name;
        Debug.Log(output);
    }

    public void PopulateWorld()
    {
        this.PopulateWorld(1.0f);
    }

    public void PopulateWorld(float ratio)
    {
        NavigationNode cur = PathFinder.get.GetNodeFromPosition(PersPlayer.get.cachedTransform.position);
        // i starts at the current walker count and stops at a fractional limit. With limit 20,
        // ratio 0.5 and 4 walkers, it spawns 6 NPCs at inner nodes around the player; a null inner
        // node stops early.
        for (int i = this.randomWalkers; i < this.maxRandomWalkers * ratio; ++i)
        {
            NavigationNode node = cur.GetRandomInnerNode();
            if (node != null)
                this.SpawnRandomNPC(node.RandomPoint(), SpriteManager.get.GetRandomSprite(node.spawnArea.requirements).spriteName);
            else
                break;
        }
    } //PopulateWorld()
} //NPCManager
