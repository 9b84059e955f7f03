/*
 * Holds one triangle of a navigation mesh, with both its geometry and its A* search state. A
 * search calls ClearLists to start a round. It then moves nodes through the shared static open
 * list with AddToOpenList, GetSmallestOpen, SetParent or SetParentIfBetter and AddToClosedList,
 * and finally follows parent links back with ExtractPath. Ground heights from
 * CalculateVerticeHeight feed barycentric interpolation in GetHeight and the gizmo drawing.
 * SetupSpawnNodes sorts nearby nodes into inner and outer rings that the random pickers draw from.
 */
using System.Collections;
using UnityEngine;

public class NavigationNode {
    /// <summary>
    /// Leaves vertices unset, so CalcCenter and any geometry call need vertices assigned first.
    /// </summary>
    public NavigationNode() {
        neighbors = new NavigationNode[3];
        g = 0;
        h = float.MaxValue;
        parent = null;
        verticeHeight = new float[3];
    }

    public NavigationNode(Vector3[] i_Vertices) {
        vertices = i_Vertices;
        neighbors = new NavigationNode[3];
        g = 0;
        h = int.MaxValue;
        parent = null;
        CalcCenter();
        verticeHeight = new float[3];
    }

    public NavigationNode(Vector3[] i_Vertices, Vector4 i_Cost) {
        vertices = i_Vertices;
        neighbors = new NavigationNode[3];
        g = 0;
        h = int.MaxValue;
        parent = null;
        cost = i_Cost;
        CalcCenter();
        verticeHeight = new float[3];
    }

    public float f {
        get { return g + h; }
    }

    /// <summary>
    /// Round counter shared by all nodes. It starts at 1, so the zero stamps of fresh nodes never
    /// count as being in either list.
    /// </summary>
    private static uint m_Round = 1;

    // If this node is in the open list for the current pathfinding round
    public bool isInOpenList {
        get { return m_InOpen == m_Round; }
    }

    public bool isInClosedList {
        get { return m_InClosed == m_Round; }
    }

    /// <summary>
    /// Returns 1 plus the weighted terrain cost. For example, cost (0,1,0,0) with factor (0,2,0,0)
    /// gives 3, and a zero factor gives a plain multiplier of 1.
    /// </summary>
    public float GetCostValue(Vector4 factor) {
        return 1 + Vector4.Dot(cost, factor);
    }

    public override string ToString() {
        return string.Format("???:{0}{1}{2}", vertices[0], vertices[1], vertices[2]);
    }

    /// <summary>
    /// Bumping the round makes every earlier open and closed stamp stale at once, with no pass over
    /// the nodes. The open list starts null, so this must run before AddToOpenList or
    /// GetSmallestOpen.
    /// </summary>
    public static void ClearLists() {
        m_Round++;
        open = new ArrayList();
    }

    /// <summary>
    /// Records the largest open-list size seen, then scans the whole list for the lowest f. The
    /// strict comparison keeps the earliest entry on ties. An empty list makes open[0] throw.
    /// </summary>
    public static NavigationNode GetSmallestOpen() {
        if (open.Count > maxCount) {
            maxCount = open.Count;
        }
        NavigationNode smallest = open[0] as NavigationNode;
        foreach (NavigationNode n in open) {
            if (smallest.f > n.f) {
                smallest = n;
            }
        }
        open.Remove(smallest);
        // Clearing the stamp makes isInOpenList false for the node just taken out.
        smallest.m_InOpen = 0;
        return smallest;
    }

    public void AddToOpenList() {
        m_InOpen = m_Round;
        open.Add(this);
    }

    public void AddToClosedList() {
        m_InClosed = m_Round;
    }

    public void CalcCenter() {
        center = vertices[0] + vertices[1] + vertices[2];
        center /= 3;
    }

    /// <summary>
    /// Picks a uniform point in the triangle from two random values.
    /// </summary>
    public Vector3 RandomPoint() {
        float r1 = Random.value;
        float r2 = Random.value;

        // Coordinates should sum up to 1
        if (r1 + r2 > 1)
        {
            // Reflecting both values folds the outer half of the unit square back into the
            // triangle. For example, 0.7 and 0.6 become 0.3 and 0.4, leaving r3 at 0.3.
            r1 = 1.0f - r1;
            r2 = 1.0f - r2;
        }

        float r3 = 1.0f - r1 - r2;
        return vertices[0] * r1 + vertices[1] * r2 + vertices[2] * r3;
    }

    public Line[] GetLines() {
        Line[] lines = new Line[3];

        lines[0] = new Line(vertices[0], vertices[1]);
        lines[1] = new Line(vertices[1], vertices[2]);
        lines[2] = new Line(vertices[2], vertices[0]);

        return lines;
    }

    /// <summary>
    /// Overwrites the parent unconditionally and recomputes g from it, for a node seen for the
    /// first time.
    /// </summary>
    public void SetParent(NavigationNode p, Vector4 costFactor) {
        parent = p;
        g = CalculateG(this, p, costFactor);
    }

    // verwendet von A*, wenn neuer parent besser ist
    public void SetParentIfBetter(NavigationNode p, Vector4 costFactor) {
        float newG = CalculateG(this, p, costFactor);
        if (newG < g) {
            g = newG;
            parent = p;
        }
    }

    /// <summary>
    /// Adds the parent's accumulated cost to the center-to-center distance, scaled by this node's
    /// cost value. For example, parent.g 5, a distance of 4 and a cost value of 1.5 give 11.
    /// </summary>
    public static float CalculateG(NavigationNode node, NavigationNode parent, Vector4 costFactor) {
        return parent.g + Vector3.Distance(parent.center, node.center) * node.GetCostValue(costFactor);
    }

    /// <summary>
    /// Uses the distance from the target's center to the nearest of this node's corners, scaled by
    /// this node's cost value.
    /// </summary>
    public static float CalculateH(NavigationNode node, NavigationNode target, Vector4 costFactor) {
        Vector3 v = target.center;

        return Mathf.Min(Mathf.Min(Vector3.Distance(v, node.vertices[0]), Vector3.Distance(v, node.vertices[1])), Vector3.Distance(v, node.vertices[2])) * node.GetCostValue(costFactor);
    }

    /// <summary>
    /// Recurses to the root first, so lines are drawn from the start outward.
    /// </summary>
    public void DrawPath(Color c) {
        if (parent != null) {
            parent.DrawPath(c);
            Debug.DrawLine(center, parent.center, c);
        }
    }

    /// <summary>
    /// The root node creates the path with the target point. Each node then adds itself on the way
    /// back, so nodes are added root first. Recursion depth equals the path length.
    /// </summary>
    public NavigationPath ExtractPath(Vector3 targetPoint) {
        NavigationPath p;
        if (parent == null) {
            p = new NavigationPath(targetPoint);
        } else {
            p = parent.ExtractPath(targetPoint);
        }
        p.AddNode(this);
        return p;
    }

    public void CalculateVerticeHeight() {
        for (int i = 0; i < 3; i++) {
            RaycastHit hit;
            // Casts down from 100 units above each corner, against the ground layer only.
            if (Physics.Raycast(vertices[i] + Vector3.up * 100, Vector3.down, out hit, Mathf.Infinity, 1 << Utilities.groundLayer)) {
                verticeHeight[i] = hit.point.y;
            } else {
                // A miss stores height 0 and increments the shared protrusionError counter.
                verticeHeight[i] = 0;
                protrusionError++;
            }
        }
    }

    /// <summary>
    /// Valid only after CalculateVerticeHeight has filled verticeHeight.
    /// </summary>
    public float GetHeight(Vector3 position) {
        Vector3 weights = PointToBaryCentric(position);
        return GetHeight(weights.x, weights.y, weights.z);
    }

    public float GetHeight(float verticeWeight1, float verticeWeight2, float verticeWeight3) {
        return verticeHeight[0] * verticeWeight1 + verticeHeight[1] * verticeWeight2 + verticeHeight[2] * verticeWeight3;
    }

    /**
     * converts a point to barycentric coordinates
     */

    public Vector3 PointToBaryCentric(Vector3 point) {
        // Flattening the point and combining y with z projects the problem onto two axes. Solving
        // P - V2 = w1(V0 - V2) + w2(V1 - V2) by Cramer's rule gives w1 and w2. The third weight
        // makes the sum 1.
        point.y = 0;
        float l1x = vertices[0].x - vertices[2].x;
        float l2x = vertices[1].x - vertices[2].x;
        float l3x = vertices[2].x - point.x;

        float l1y = vertices[0].y - vertices[2].y;
        float l2y = vertices[1].y - vertices[2].y;
        float l3y = vertices[2].y - point.y;

        float l1z = vertices[0].z - vertices[2].z;
        float l2z = vertices[1].z - vertices[2].z;
        float l3z = vertices[2].z - point.z;

        // The denominator is zero when the projected corners are collinear.
        float w1 = (l2x * (l3y + l3z) - l3x * (l2y + l2z)) / (l1x * (l2y + l2z) - l2x * (l1y + l1z));
        float w2 = (l1x * (l3y + l3z) - l3x * (l1y + l1z)) / (l2x * (l1y + l1z) - l1x * (l2y + l2z));
        float w3 = 1f - w1 - w2;
        Vector3 weights = new Vector3(w1, w2, w3);
        return weights;
    }

    public bool IsPointInside(Vector3 point) {
        Vector3 weights = PointToBaryCentric(point);
        // Points exactly on an edge count as inside, because a weight of zero passes.
        return weights.x >= 0 && weights.y >= 0 && weights.z >= 0;
    }

    /**
     * converts a linear combination to a point
     */

    public Vector3 BaryCentricToPoint(Vector3 weights) {
        return BaryCentricToPoint(weights.x, weights.y, weights.z);
    }

    /// <summary>
    /// The weights should sum to 1 for the result to lie in the triangle's plane.
    /// </summary>
    public Vector3 BaryCentricToPoint(float w1, float w2, float w3) {
        return w1 * vertices[0] + w2 * vertices[1] + w3 * vertices[2];
    }

    public void Draw(Color c) {
        Draw(1, c);
    }

    /// <summary>
    /// Scale 1 draws the full triangle and 0.5 draws one shrunk halfway toward the center. Corner
    /// heights replace y, and the previous gizmo color is restored afterwards.
    /// </summary>
    public void Draw(float scale, Color c) {
        Vector3 a = Vector3.Lerp(center, vertices[0], scale);
        Vector3 b = Vector3.Lerp(center, vertices[1], scale);
        Vector3 d = Vector3.Lerp(center, vertices[2], scale);

        a.y = verticeHeight[0];
        b.y = verticeHeight[1];
        d.y = verticeHeight[2];

        Color colorTmp = Gizmos.color;
        Gizmos.color = c;
        Gizmos.DrawLine(a, b);
        Gizmos.DrawLine(b, d);
        Gizmos.DrawLine(d, a);
        Gizmos.color = colorTmp;
    }

    /// <summary>
    /// Rebuilds both lists each call. Nodes with cost exactly (1,0,0,0) are skipped. Distances are
    /// compared squared, which avoids square roots. For example, a minSpawnRange of 10 gives 100,
    /// so a corner 8 units away (64) makes the node inner.
    /// </summary>
    public void SetupSpawnNodes(NavigationNode[] nodes) {
        innerSpawnNodes = new ArrayList();
        outerSpawnNodes = new ArrayList();
        float sqrMDTP = NPCManager.get.maxDistanceToPlayer * NPCManager.get.maxDistanceToPlayer;
        float sqrIDT = NPCManager.get.minSpawnRange * NPCManager.get.minSpawnRange;
        float sqrODT = NPCManager.get.maxSpawnRange * NPCManager.get.maxSpawnRange;

        for (int i = 0; i < nodes.Length; i++) {
            NavigationNode n = nodes[i];
            if (n.cost != new Vector4(1, 0, 0, 0)) {
                if ((center - n.center).sqrMagnitude < sqrMDTP) {
                    SpawnArea sA = n.GetSpawnArea();
                    if (sA) {
                        // Side effect: the spawn area found is stored on the other node, not on
                        // this one.
                        n.spawnArea = sA;
                        if ((center - n.vertices[0]).sqrMagnitude < sqrIDT || (center - n.vertices[1]).sqrMagnitude < sqrIDT || (center - n.vertices[2]).sqrMagnitude < sqrIDT) {
                            innerSpawnNodes.Add(n);
                        } else if ((center - n.vertices[0]).sqrMagnitude < sqrODT || (center - n.vertices[1]).sqrMagnitude < sqrODT || (center - n.vertices[2]).sqrMagnitude < sqrODT) {
                            outerSpawnNodes.Add(n);
                        }
                    }
                }
            }
        }
    }

    // Returns wether this node is a spawn node
    private bool IsSpawnNode() {
        // Only the first spawn area that contains the node decides the result. A non-spawnable
        // area over it returns false without trying later spawn areas.
        foreach (SpawnArea sA in PathFinder.get.spawnAreas) {
            if (sA.IsNodeInside(this)) {
                foreach (NonSpawnableArea npcCollider in PathFinder.get.nonSpawnAreas) {
                    if (npcCollider.IsNodeInside(this)) {
                        return false;
                    }
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Same search as IsSpawnNode, but it returns the matching area, or null.
    /// </summary>
    private SpawnArea GetSpawnArea() {
        foreach (SpawnArea sA in PathFinder.get.spawnAreas) {
            if (sA.IsNodeInside(this)) {
                foreach (NonSpawnableArea npcCollider in PathFinder.get.nonSpawnAreas) {
                    if (npcCollider.IsNodeInside(this)) {
                        return null;
                    }
                }
                return sA;
            }
        }
        return null;
    }

    public ArrayList GetInnerSpawnNodes() {
        return innerSpawnNodes;
    }

    public ArrayList GetOuterSpawnNodes() {
        return outerSpawnNodes;
    }

    /// <summary>
    /// Inner nodes come first, then outer ones. Both lists must exist, so SetupSpawnNodes has to
    /// run first.
    /// </summary>
    public ArrayList GetInnerAndOuterSpawnNodes() {
        ArrayList arrayList = new ArrayList();
        arrayList.InsertRange(0, innerSpawnNodes);
        arrayList.InsertRange(arrayList.Count, outerSpawnNodes);
        return arrayList;
    }

    public NavigationNode GetRandomInnerNode() {
        if (innerSpawnNodes.Count > 0) {
            // The integer Random.Range excludes its upper bound, so the index stays within the
            // list.
            return innerSpawnNodes[Random.Range(0, innerSpawnNodes.Count)] as NavigationNode;
        }
        return null;
    }

    public NavigationNode GetRandomOuterNode() {
        if (outerSpawnNodes.Count > 0) {
            return outerSpawnNodes[Random.Range(0, outerSpawnNodes.Count)] as NavigationNode;
        }
        return null;
    }

    /// <summary>
    /// These stamps hold the round in which the node joined the open or closed list.
    /// </summary>
    private uint m_InOpen = 0;
    private uint m_InClosed = 0;
    public Vector3[] vertices;
    public float[] verticeHeight;
    public Vector3 center;
    public Vector4 cost;
    public SpawnArea spawnArea;
    public NavigationNode[] neighbors;

    public float g;
    public float h;
    public NavigationNode parent;

    public static ArrayList open;
    private ArrayList innerSpawnNodes;
    private ArrayList outerSpawnNodes;
    /// <summary>
    /// High-water mark of the open list size, updated by GetSmallestOpen.
    /// </summary>
    private static int maxCount;
    public static int protrusionError;
}
