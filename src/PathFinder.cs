/*
 * Builds a navigation graph from the triangles of this object's MeshCollider and searches it with
 * A*. Awake, or auxSetup in the editor, turns each triangle into a NavigationNode with a cost
 * taken from its submesh, links nodes that share an edge, and collects unlinked edges for
 * nearest-edge lookups. Points are mapped to nodes by a downward raycast, with the nearest
 * boundary edge as fallback. FindPath searches within one call, while FindPathQueued queues
 * requests that Update runs one at a time as coroutines capped at maxNodesPerFrame neighbor visits
 * per frame; both use NavigationNode's static open and closed lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshCollider))]
public class PathFinder : MonoBehaviour
{
    /// <summary>
    /// Set to this instance in Awake, so it holds a value only in play mode after this component
    /// has woken; edit-mode drawing uses auxGet instead.
    /// </summary>
    public static PathFinder get;

    /// <summary>
    /// World-space copies of the mesh vertices made by MultiTransform. Node faces are built from
    /// these, while cost keys use the local-space vertices.
    /// </summary>
    private Vector3[] vs;
    /// <summary>
    /// Cost weighting used by the FindPath overload that takes no cost factor.
    /// </summary>
    public Vector4 kDefaultCostFactor;
    /// <summary>
    /// One node per triangle, in the order of the mesh's triangle list, which lets
    /// GetNodeFromPosition index it with a raycast's triangleIndex.
    /// </summary>
    private NavigationNode[] nodes;
    /// <summary>
    /// Remembers which node registered an edge and at which position of its GetLines result, so a
    /// later node sharing that edge can fill the matching neighbors slot.
    /// </summary>
    private struct NavigationNodeIndexPair
    {
        public NavigationNodeIndexPair(NavigationNode tri, int index)
        {
            t = tri;
            i = index;
        }
        public NavigationNode t;
        public int i;
    }
    public NavigationNode[] allNodes { get { return nodes; } }
    public struct MyTriangle
    {
        public MyTriangle(Vector3[] v)
        {
            vertices = v;
        }
        public Vector3[] vertices;
        public Vector3 center
        {
            get
            {
                return (vertices[0] + vertices[1] + vertices[2]) / 3;
            }
        }
        /// <summary>
        /// Rejects on differing hashes first, then accepts when each of the other triangle's
        /// vertices appears in this one. The XOR hash ignores vertex order too, so rotated or
        /// flipped vertex orders compare equal.
        /// </summary>
        public override bool Equals(object o)
        {
            if (!(o is MyTriangle)) return false;
            MyTriangle other = (MyTriangle)o;
            if (GetHashCode() != other.GetHashCode()) return false;
            return System.Array.IndexOf(vertices, other.vertices[0]) >= 0 && System.Array.IndexOf(vertices, other.vertices[1]) >= 0 && System.Array.IndexOf(vertices, other.vertices[2]) >= 0;
        }
        public override int GetHashCode()
        {
            return vertices[0].GetHashCode() ^ vertices[1].GetHashCode() ^ vertices[2].GetHashCode();
        }

        /// <summary>
        /// Returns the smallest of the squared distances to the center and to each edge, as
        /// measured by Line.SqrDistance.
        /// </summary>
        public float SqrDistance(Vector3 point)
        {
            float best = (center - point).sqrMagnitude;
            float d;

            Line line;
            line = new Line(vertices[0], vertices[1]);
            d = line.SqrDistance(point);
            if (d < best) best = d;

            line = new Line(vertices[1], vertices[2]);
            d = line.SqrDistance(point);
            if (d < best) best = d;

            line = new Line(vertices[2], vertices[0]);
            d = line.SqrDistance(point);
            if (d < best) return d;
            return best;
        }

        public void Draw(Color c)
        {
            Draw(1f, c);
        }
        /// <summary>
        /// scale moves each corner along the line from the center. For example, 0.5 draws each
        /// corner halfway to its vertex. The previous gizmo color is restored afterwards.
        /// </summary>
        public void Draw(float scale, Color c)
        {
            Vector3 p0 = Vector3.Lerp(center, vertices[0], scale);
            Vector3 p1 = Vector3.Lerp(center, vertices[1], scale);
            Vector3 p2 = Vector3.Lerp(center, vertices[2], scale);
            Color old = Gizmos.color;
            Gizmos.color = c;
            Gizmos.DrawLine(p0, p1);
            Gizmos.DrawLine(p1, p2);
            Gizmos.DrawLine(p2, p0);
            Gizmos.color = old;
        }
    }
    /// <summary>
    /// An edge with no neighbor across it, paired with the node that owns it; FindClosestEdge scans
    /// these.
    /// </summary>
    struct MeshEdge
    {
        public Line edge;
        public NavigationNode node;

        public MeshEdge(Line e, NavigationNode n)
        {
            edge = e;
            node = n;
        }
    }
    private MeshEdge[] edges;

    struct QueueElement
    {
        public PathResultDelegate handler;
        public Vector3 startPoint;
        public Vector3 targetPoint;
        public Vector4 costFactor;
    }
    /// <summary>
    /// Holds boxed QueueElement values in request order, consumed by ProcessEnqueuedRequests.
    /// </summary>
    private Queue scheduledSearches;
    /// <summary>
    /// Budget of neighbor visits per frame for distributed searches; a search yields once its count
    /// goes past this value.
    /// </summary>
    public int maxNodesPerFrame;
    public float triangleScale;
    public Component[] spawnAreas;
    public Component[] nonSpawnAreas;
    private static PathFinder auxPathFinder;

    /// <summary>
    /// On first access, finds a PathFinder in the scene and builds its graph with auxSetup, so
    /// gizmos can draw in edit mode where Awake has not run.
    /// </summary>
    public static PathFinder auxGet
    {
        get
        {
            if (auxPathFinder == null)
            {
                auxPathFinder = FindObjectOfType(typeof(PathFinder)) as PathFinder;
                auxPathFinder.auxSetup();
            }
            return auxPathFinder;
        }
    }

    public Color[] materialToCost;
    private bool draw;
    private bool searching;

    private int nodesProcessedThisFrame;

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the Inspector. These five colors
    /// are the default costs, picked by submesh index modulo the array length.
    /// </summary>
    private void Reset()
    {
        materialToCost = new Color[] { new Color(0, 0, 1, 0), new Color(0, 1, 0, 0), new Color(1, 0, 0, 0), new Color(0, 0, 0, 1), new Color(1, 1, 1, 1) };
    }

    /// <summary>
    /// Returns a new array of the points converted from this object's local space to world space;
    /// the input array is not written to.
    /// </summary>
    private Vector3[] MultiTransform(Vector3[] vectors)
    {
        Vector3[] vs = new Vector3[vectors.Length];
        Transform parent = transform;
        for (int i = 0; i < vectors.Length; i++)
        {
            vs[i] = parent.TransformPoint(vectors[i]);
        }
        return vs;
    }

    /// <summary>
    /// Registers this instance as get, then builds the graph in dependent stages: costs per
    /// submesh, nodes with neighbor links, boundary edges, then vertex heights. Start relies on
    /// nodes being filled here.
    /// </summary>
    private void Awake()
    {
        get = this;
        scheduledSearches = new Queue();
        MeshCollider mc = (MeshCollider)GetComponent(typeof(MeshCollider));
        vs = MultiTransform(mc.sharedMesh.vertices);
        Hashtable lineToNode = new Hashtable();
        Hashtable centerOfNodeToPenalty = new Hashtable();
        ArrayList allNodes = new ArrayList();
        Vector3[] vertices = mc.sharedMesh.vertices;
        int sub;
        for (sub = 0; sub < mc.sharedMesh.subMeshCount; sub++)
        {
            int[] indices = mc.sharedMesh.GetTriangles(sub);
            // For example, with the five default entries, submesh 0 gets entry 0 and submesh 6
            // wraps round to entry 1.
            Vector4 cost = materialToCost[sub % materialToCost.Length];

            for (int i = 0; i < indices.Length; i += 3)
            {
                Vector3 v1 = vertices[indices[i]];
                Vector3 v2 = vertices[indices[i + 1]];
                Vector3 v3 = vertices[indices[i + 2]];
                // Keys the cost by the rounded sum of the triangle's three local vertices (three
                // times its center), so the second pass can find a triangle's cost without knowing
                // its submesh. If two triangles give the same key, the later submesh's cost wins.
                centerOfNodeToPenalty[Utilities.Round((v1 + v2 + v3), 2)] = cost;
            }
        }
        // Walks the combined triangle list in groups of three, so triangle k of this list becomes
        // nodes[k].
        int[] tri = mc.sharedMesh.triangles;
        int tri_i;
        for (tri_i = 0; tri_i < tri.Length; tri_i += 3)
        {
            Vector3[] face = GetFace(tri, vs, tri_i);
            Vector3 v1 = vertices[tri[tri_i]];
            Vector3 v2 = vertices[tri[tri_i + 1]];
            Vector3 v3 = vertices[tri[tri_i + 2]];
            object o = centerOfNodeToPenalty[Utilities.Round((v1 + v2 + v3), 2)];
            // Fallback cost kept when no submesh entry matches the key.
            Vector4 cost = new Vector4(1, 1, 0, 1);
            if (o == null)
            {
                Debug.Log("Could not find triangle in cost map. This is a SERIOUS error!");
            }
            else
            {
                cost = (Vector4)o;
            }
            NavigationNode n = new NavigationNode(face, cost);
            allNodes.Add(n);
            int i = 0;
            Line[] lines = n.GetLines();
            // Line equality ignores endpoint order and its hash is a symmetric XOR, so two
            // triangles whose shared edge runs in opposite directions still meet in lineToNode.
            // The index i pairs each line with the neighbors slot of the same position.
            foreach (Line line in lines)
            {
                if (lineToNode[line] != null)
                {
                    NavigationNodeIndexPair t = (NavigationNodeIndexPair)lineToNode[line];
                    // A filled slot means a third triangle reached the same edge; after the
                    // warning, the earlier node's link is overwritten with the new node.
                    if (t.t.neighbors[t.i] != null)
                    {
                        Debug.LogWarning("More than two nodes share an edge");
                    }
                    //We now know that the lines share two vertices of the triangles and thus they have a neighborrelationship
                    t.t.neighbors[t.i] = n;
                    n.neighbors[i] = t.t;
                }
                // Overwritten each time, so the table keeps the most recent node for each edge.
                lineToNode[line] = new NavigationNodeIndexPair(n, i);

                i++;
            }
        }
        this.nodes = new NavigationNode[allNodes.Count];
        allNodes.CopyTo(nodes, 0);

        ArrayList allEdges = new ArrayList();
        // Every edge slot still without a neighbor after linking lies on the mesh boundary; these
        // are collected for FindClosestEdge.
        for (int i = 0; i < nodes.Length; i++)
        {
            Line[] lines = nodes[i].GetLines();
            for (int l = 0; l < 3; l++)
            {
                if (nodes[i].neighbors[l] == null)
                {
                    MeshEdge e = new MeshEdge(lines[l], nodes[i]);
                    allEdges.Add(e);
                }
            }
        }
        this.edges = new MeshEdge[allEdges.Count];
        allEdges.CopyTo(edges, 0);

        // Reset so that the check below reports only what this build produced.
        NavigationNode.protrusionError = 0;
        foreach (NavigationNode n in nodes)
            n.CalculateVerticeHeight();
        if (NavigationNode.protrusionError > 0)
        {
            Debug.LogWarning(NavigationNode.protrusionError + " vertice(s) protrudes out over the ground plane. Or perhaps you just forgot to assign the ground layer. It might also just be an border case. In any case h is assumed to be 0, but you should probably fix this.");
        }
    }

    /// <summary>
    /// Start runs after Awake, so nodes exist here. Spawn areas are gathered before SetupSpawnAreas
    /// needs them, and each node then computes its spawn nodes from the full node array.
    /// </summary>
    private void Start()
    {
        spawnAreas = GetComponentsInChildren(typeof(SpawnArea));
        // Non-spawn areas are searched across the whole scene, not only among children.
        nonSpawnAreas = FindObjectsOfType(typeof(NonSpawnableArea)) as Component[];
        SetupSpawnAreas();
        foreach (NavigationNode n in nodes)
            n.SetupSpawnNodes(nodes);
    }

    [ContextMenu("Toggle draw")]
    private void ToggleDraw()
    {
        draw = !draw;
    }

    /// <summary>
    /// With draw toggled on, nodes are drawn even when the object is not selected.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (draw)
        {
            OnDrawGizmosSelected();
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Play mode draws the graph built in Awake, edit mode the one auxGet builds; each node is
        // tinted by the x, y and z of its cost.
        foreach (NavigationNode n in Application.isPlaying ? get.allNodes : auxGet.allNodes)
            n.Draw(triangleScale, new Color(n.cost.x, n.cost.y, n.cost.z, 1));
    }

    /// <summary>
    /// Linear scan over every node using MyTriangle.SqrDistance; returns null when there are no
    /// nodes.
    /// </summary>
    private NavigationNode FindClosestNode(Vector3 point)
    {
        float best = float.MaxValue;
        NavigationNode bestNode = null;
        int numChecks = 0;

        foreach (NavigationNode n in nodes)
        {
            float d = (new MyTriangle(n.vertices)).SqrDistance(point);
            if (d < best)
            {
                best = d;
                bestNode = n;
            }
            numChecks++;
        }
        return bestNode;
    }

    /// <summary>
    /// Scans boundary edges only and returns the node owning the nearest one, or null when the mesh
    /// has no boundary edge.
    /// </summary>
    private NavigationNode FindClosestEdge(Vector3 point)
    {
        float best = float.MaxValue;
        NavigationNode bestNode = null;
        int numChecks = 0;

        foreach (MeshEdge e in edges)
        {
            float d = e.edge.SqrDistance(point);
            if (d < best)
            {
                best = d;
                bestNode = e.node;
            }
            numChecks++;
        }
        return bestNode;
    }

    public NavigationNode GetRandomNode()
    {
        // Random.Range with int arguments excludes the upper bound, so the index stays between 0
        // and nodes.Length - 1.
        return nodes[(int)Mathf.Round(Random.Range(0, nodes.Length))];
    }

    public Vector3 GetRandomPoint()
    {
        return GetRandomNode().RandomPoint();
    }

    public NavigationNode GetNodeFromPosition(Vector3 position)
    {
        return GetNodeFromPosition(position, false);
    }

    /// <summary>
    /// Keeps the caller's x and z and casts straight down from 101 units above this object's y. For
    /// example, (5, 0, 3) on an object at y 2 casts from (5, 103, 3). Only hits on this collider
    /// count, and the hit triangle index picks the node directly. On a miss it returns null if
    /// canReturnNull is set, otherwise the node of the boundary edge nearest the original point.
    /// </summary>
    public NavigationNode GetNodeFromPosition(Vector3 position, bool canReturnNull)
    {
        Vector3 point = position;
        position.y = transform.position.y + 100;
        RaycastHit hit;
        if (Physics.Raycast(position + Vector3.up, Vector3.down, out hit, Mathf.Infinity, 1 << Utilities.pathFindingLayer) && hit.collider.gameObject == gameObject && hit.triangleIndex < nodes.Length)
        {
            return nodes[hit.triangleIndex];
        }
        else return canReturnNull ? null : FindClosestEdge(point);
    }

    public NavigationPath FindPath(Vector3 startPoint, Vector3 targetPoint)
    {
        return FindPath(startPoint, targetPoint, kDefaultCostFactor);
    }

    /// <summary>
    /// Finds nodes for both points, clears the shared lists, and expands nodes cheapest first. The
    /// goal test happens when the end node is taken from the open list, not when it is first
    /// reached. ExtractPath then builds the path from the end node.
    /// </summary>
    public NavigationPath FindPath(Vector3 startPoint, Vector3 targetPoint, Vector4 costFactor)
    {
        NavigationNode startNode;
        NavigationNode endNode;
        startNode = GetNodeFromPosition(startPoint);
        endNode = GetNodeFromPosition(targetPoint);
        // With the single-argument GetNodeFromPosition, null arises only when there is no boundary
        // edge to fall back on.
        if (startNode == null || endNode == null) return null;
        // The open and closed lists are static on NavigationNode and shared by every search, so
        // they must be cleared before each one.
        NavigationNode.ClearLists();


        startNode.parent = null;
        startNode.g = 0;
        startNode.h = 0;
        startNode.AddToOpenList();
        bool found = false;

        while (NavigationNode.open.Count > 0 && !found)
        {
            NavigationNode current = NavigationNode.GetSmallestOpen();
            foreach (NavigationNode tentative in current.neighbors)
            {
                if (tentative == null) continue;
                // h is recomputed every time a neighbor is visited, using the same cost factor as
                // the parent updates.
                tentative.h = NavigationNode.CalculateH(tentative, endNode, costFactor);
                // Open neighbors may take a cheaper parent, unseen ones get current as parent and
                // join the open list, and closed ones are left alone.
                if (tentative.isInOpenList)
                {
                    tentative.SetParentIfBetter(current, costFactor);
                }
                else if (!tentative.isInClosedList)
                {
                    tentative.SetParent(current, costFactor);
                    tentative.AddToOpenList();
                }
            }
            current.AddToClosedList();
            if (current == endNode)
            {
                found = true;
            }
        }

        if (found)
        {
            return endNode.ExtractPath(targetPoint);
        }
        else
        {
            // Reached when the open list empties before the end node is closed, so no connection
            // exists between the two nodes.
            return null;
        }
    }

    /*
    * Finds the path from startpoint to targetpoint, calls handler upon completion.
    */
    public void FindPathQueued(PathResultDelegate handler, Vector3 startPoint, Vector3 targetPoint, Vector4 costFactor)
    {
        QueueElement e;
        e.handler = handler;
        e.startPoint = startPoint;
        e.targetPoint = targetPoint;
        e.costFactor = costFactor;
        scheduledSearches.Enqueue(e);
    }

    private void Update()
    {
        // The budget is per frame, so it is reset before a queued search may start; a search
        // already running continues from its own yield.
        nodesProcessedThisFrame = 0;
        ProcessEnqueuedRequests();
    }
    private void ProcessEnqueuedRequests()
    {
        // The searching flag lets one distributed search run at a time; further requests wait in
        // the queue.
        if (!searching && scheduledSearches.Count > 0)
        {
            QueueElement e = (QueueElement)scheduledSearches.Dequeue();
            // StartCoroutine by name passes a single argument, so the request is packed into an
            // array and unpacked in FindPathDistributed.
            object[] parameters = { e.startPoint, e.targetPoint, e.costFactor, e.handler };
            searching = true;
            StartCoroutine("FindPathDistributed", parameters);
        }
    }

    //Is done in a distributed way (yield return null at the end of each loop), these are coroutines. One function call per search
    IEnumerator FindPathDistributed(object[] parameters)
    {
        Vector3 startPoint = (Vector3)parameters[0];
        Vector3 targetPoint = (Vector3)parameters[1];
        Vector4 costFactor = (Vector4)parameters[2];
        PathResultDelegate handler = (PathResultDelegate)parameters[3];


        NavigationNode startNode;
        NavigationNode endNode;
        startNode = GetNodeFromPosition(startPoint);
        endNode = GetNodeFromPosition(targetPoint);
        if (startNode == null || endNode == null)
        {
            handler(null);
            searching = false;
            yield break;
        }
        NavigationNode.ClearLists();
        // Keeps the list reference from after clearing, so after a yield the code can tell whether
        // NavigationNode.open still refers to the same list.
        ArrayList open = NavigationNode.open;


        startNode.parent = null;
        startNode.g = 0;
        startNode.h = 0;
        startNode.AddToOpenList();
        bool found = false;

        while (NavigationNode.open.Count > 0 && !found)
        {
            NavigationNode current = NavigationNode.GetSmallestOpen();
            foreach (NavigationNode tentative in current.neighbors)
            {
                if (tentative == null) continue;
                tentative.h = NavigationNode.CalculateH(tentative, endNode, costFactor);
                if (tentative.isInOpenList)
                {
                    tentative.SetParentIfBetter(current, costFactor);
                }
                else if (!tentative.isInClosedList)
                {
                    tentative.SetParent(current, costFactor);
                    tentative.AddToOpenList();
                }
                nodesProcessedThisFrame++;
                if (nodesProcessedThisFrame > maxNodesPerFrame)
                {
                    nodesProcessedThisFrame = 0;
                    // The search resumes next frame; a synchronous FindPath in the meantime clears
                    // the shared lists under it, so the search then starts over.
                    yield return null;
                    if (NavigationNode.open != open)
                    {
                        // The new coroutine redoes the node lookup and the whole search with the
                        // same parameters. searching stays true meanwhile, so no other queued
                        // search starts.
                        StartCoroutine("FindPathDistributed", parameters);
                        yield break;
                    }
                }
            }
            current.AddToClosedList();
            if (current == endNode)
            {
                found = true;
            }
        }

        if (found)
        {
            handler(endNode.ExtractPath(targetPoint));
        }
        else
        {
            handler(null);
        }
        searching = false;
    }

    /// <summary>
    /// Builds the same graph as Awake for use through auxGet and the Recalculate WalkMesh menu,
    /// without setting get or the request queue. Here cost keys pass 6 instead of 2 to
    /// Utilities.Round, and a failed lookup is logged as an error.
    /// </summary>
    private void auxSetup()
    {
        MeshCollider mc = (MeshCollider)GetComponent(typeof(MeshCollider));
        vs = MultiTransform(mc.sharedMesh.vertices);
        Hashtable lineToNode = new Hashtable();
        Hashtable centerOfNodeToPenalty = new Hashtable();
        ArrayList allNodes = new ArrayList();
        Vector3[] vertices = mc.sharedMesh.vertices;
        int sub;
        for (sub = 0; sub < mc.sharedMesh.subMeshCount; sub++)
        {
            int[] indices = mc.sharedMesh.GetTriangles(sub);
            Vector4 cost = materialToCost[sub % materialToCost.Length];

            for (int i = 0; i < indices.Length; i += 3)
            {
                Vector3 v1 = vertices[indices[i]];
                Vector3 v2 = vertices[indices[i + 1]];
                Vector3 v3 = vertices[indices[i + 2]];
                centerOfNodeToPenalty[Utilities.Round((v1 + v2 + v3), 6)] = cost;
            }
        }

        // temp is the same Mesh object as sharedMesh, so each submesh's triangles are written back
        // to that mesh before it is reassigned to the collider.
        Mesh temp = mc.sharedMesh;
        for (int i = 0; i < mc.sharedMesh.subMeshCount; i++)
        {
            temp.SetTriangles(mc.sharedMesh.GetTriangles(i), i);
        }
        mc.sharedMesh = temp;

        int[] tri = mc.sharedMesh.triangles;
        int tri_i;
        for (tri_i = 0; tri_i < tri.Length; tri_i += 3)
        {
            Vector3[] face = GetFace(tri, vs, tri_i);
            Vector3 v1 = vertices[tri[tri_i]];
            Vector3 v2 = vertices[tri[tri_i + 1]];
            Vector3 v3 = vertices[tri[tri_i + 2]];
            object o = centerOfNodeToPenalty[Utilities.Round((v1 + v2 + v3), 6)];
            Vector4 cost = new Vector4(1, 1, 0, 1);
            if (o == null)
            {
                Debug.LogError("Could not find triangle in cost map. This is a SERIOUS error!");
            }
            else
            {
                cost = (Vector4)o;
            }
            NavigationNode n = new NavigationNode(face, cost);
            allNodes.Add(n);
            int i = 0;
            Line[] lines = n.GetLines();
            foreach (Line line in lines)
            {
                if (lineToNode[line] != null)
                {
                    NavigationNodeIndexPair t = (NavigationNodeIndexPair)lineToNode[line];
                    if (t.t.neighbors[t.i] != null)
                    {
                        Debug.LogWarning("More than two nodes share an edge");
                    }
                    t.t.neighbors[t.i] = n;
                    n.neighbors[i] = t.t;
                }
                lineToNode[line] = new NavigationNodeIndexPair(n, i);

                i++;
            }
        }
        this.nodes = new NavigationNode[allNodes.Count];
        allNodes.CopyTo(nodes, 0);

        ArrayList allEdges = new ArrayList();
        for (int i = 0; i < nodes.Length; i++)
        {
            Line[] lines = nodes[i].GetLines();
            for (int l = 0; l < 3; l++)
            {
                if (nodes[i].neighbors[l] == null)
                {
                    MeshEdge e = new MeshEdge(lines[l], nodes[i]);
                    allEdges.Add(e);
                }
            }
        }
        this.edges = new MeshEdge[allEdges.Count];
        allEdges.CopyTo(edges, 0);

        NavigationNode.protrusionError = 0;
        foreach (NavigationNode n in nodes)
            n.CalculateVerticeHeight();
        if (NavigationNode.protrusionError > 0)
        {
            Debug.LogWarning(NavigationNode.protrusionError + " vertice(s) protrudes out over the ground plane. Or perhaps you just forgot to assign the ground layer. It might also just be an border case. In any case h is assumed to be 0, but you should probably fix this.");
        }
    }

    /// <summary>
    /// Returns a new three-element array holding the vertices at positions index to index + 2 of
    /// the triangle list; callers pass the world-space vs.
    /// </summary>
    private Vector3[] GetFace(int[] triangles, Vector3[] vertices, int index)
    {
        Vector3[] vs = new Vector3[3];
        vs[0] = vertices[triangles[index]];
        vs[1] = vertices[triangles[index + 1]];
        vs[2] = vertices[triangles[index + 2]];
        return vs;
    }

    // Updates the spawn nodes of the walkmesh. 
    // Does not call SetupSpawnAreas..
    [ContextMenu("Recalculate spawn nodes")]
    public void RecalculateSpawnNodes()
    {
        // spawnAreas and the nodes already assigned to them are left as they are.
        foreach (NavigationNode n in nodes)
            n.SetupSpawnNodes(nodes);
    }

    [ContextMenu("Recalculate WalkMesh")]
    void RecalculateWalkMesh()
    {
        // Rebuilds nodes and edges on this instance from the collider's current mesh.
        auxSetup();
    }

    /// <summary>
    /// Returns the first area in spawnAreas order that contains the point, or null.
    /// </summary>
    public SpawnArea GetSpawnArea(Vector3 position)
    {
        foreach (SpawnArea a in spawnAreas)
        {
            if (a.IsPointInside(position))
            {
                return a;
            }
        }
        return null;
    }

    /// <summary>
    /// Gives each node to at most one spawn area: the first whose IsNodeInside accepts it, provided
    /// the node's cost is not exactly (1, 0, 0, 0) and no NonSpawnableArea holds any of its
    /// vertices. With the default materialToCost, triangles of submeshes 2, 7, 12 and so on have
    /// that cost and are never added.
    /// </summary>
    void SetupSpawnAreas()
    {
        ArrayList spawnNodes = new ArrayList();
        foreach (NavigationNode node in allNodes) //Check all NodeS
        {
            foreach (SpawnArea area in spawnAreas) //checkall areas
            {
                if (node.cost != new Vector4(1, 0, 0, 0)) //No red
                {
                    if (area.IsNodeInside(node)) //Check if node is in area
                    {
                        bool isInside = false;
                        foreach (NonSpawnableArea nonarea in nonSpawnAreas)
                        {
                            if (nonarea.IsNodeInside(node))
                            {
                                isInside = true;
                                break;
                            }
                        }

                        if (!isInside)
                        {
                            area.AddNode(node);
                            spawnNodes.Add(node);
                            // Leaves the area loop so the node is not added to a second area.
                            break;
                        }


                    }
                }

            }
        }
    }
}
