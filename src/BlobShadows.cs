/*
 * Draws a flat shadow quad under each visible NPC, conversation agent and the player by rebuilding
 * one shared mesh in LateUpdate every frame. AddAllNPCs and the player block write four corner
 * vertices per visible caster, advancing a shared index. The triangle list is rebuilt only when
 * the number of visible quads changes. Vertex and UV arrays are sized for the largest caster count
 * seen so far and reused.
 */
using UnityEngine;
using System.Collections;

public class BlobShadows : MonoBehaviour {
    private Mesh mesh;
    private Vector3[] verts;
    private Vector2[] uvs;
    private int[] triangles;
  
    private Vector3 p1, p2, p3, p4;
    
    private ArrayList playerList;
    
    public float blobSize = 1.0f;
    public float blobOffset = 0.0f;
    public float blobWidth = 0.5f;
    
    // Helpers to determine when to grow the vertex/UV arrays
    private int lastTotalCount = 0;
    private int lastShadowCount = 0;
    
    private Vector2 uv0, uv1, uv2, uv3;
    
    void Start() {
        mesh = new Mesh();
        uv0 = new Vector2(0, 0);
        uv1 = new Vector2(0, 1);
        uv2 = new Vector2(1, 1);
        uv3 = new Vector2(1, 0);
    }
    
    public void LateUpdate() {
        // Build a list of all blob shadow casters  
        ArrayList npcs = NPCManager.get.GetNPCs();
        ArrayList cas = NPCManager.get.GetConversationAgents();
        
        // Arrays are sized for every caster, visible or not; the extra one covers the player.
        int casterCount = npcs.Count + cas.Count + 1; // The player is always there as additional shadow
    
        float w = blobSize * blobWidth;
        float h = blobSize;
    
        Vector3 offset = new Vector3(0, 0, blobOffset);
    
        Quaternion rot = Quaternion.identity;
        // With blobSize 1, blobWidth 0.5 and offset 0, p1 is (-0.5, 0, -1), so the first vertex
        // lands at pos + (0.5, 0, 1). The corners are subtracted, which also moves the quad by
        // -blobOffset along z.
        p1 = rot * (new Vector3(-w, 0, -h) + offset);
        p2 = rot * (new Vector3(-w, 0, h) + offset);
        p3 = rot * (new Vector3(w, 0, h) + offset);
        p4 = rot * (new Vector3(w, 0, -h) + offset);
    
        // Lets make space in the arrays first
        if(casterCount > lastTotalCount) {
            verts = new Vector3[casterCount * 4];
            uvs = new Vector2[casterCount * 4];
        }
        lastTotalCount = Mathf.Max(casterCount, lastTotalCount);
        
        mesh.Clear();
        int idx = 0;
        int triangleIdx = 0;
        AddAllNPCs(ref idx, ref triangleIdx, npcs);
        AddAllNPCs(ref idx, ref triangleIdx, cas);
        
        // Handle shadow for player, always available
        PersPlayer player = PersPlayer.get;
        if(player.IsVisible()) {
            Vector3 pos = player.cachedTransform.position;
            verts[idx] = pos - p1;
            uvs[idx] = uv0;
            verts[idx + 1] = pos - p2;
            uvs[idx + 1] = uv1;
            verts[idx + 2] = pos - p3;
            uvs[idx + 2] = uv2;
            verts[idx + 3] = pos - p4;
            uvs[idx + 3] = uv3;
            idx += 4;
        }
        // Each visible caster added exactly four vertices, so this counts the quads written this
        // frame.
        int visibleCount = idx / 4;
        // Now handle the triangle array
        if(visibleCount != lastShadowCount) {
            // Allocate new triangle array
            triangles = new int[visibleCount * 6];
            for(int vi = 0;vi < visibleCount;vi++) {
                int startIndex = vi * 4;
                // Two triangles per quad, (0,1,2) and (0,2,3). triangleIdx is still 0 here because
                // AddAllNPCs never changes it.
                triangles[triangleIdx] = startIndex;
                triangles[triangleIdx + 1] = startIndex + 1;
                triangles[triangleIdx + 2] = startIndex + 2;
                triangles[triangleIdx + 3] = startIndex;
                triangles[triangleIdx + 4] = startIndex + 2;
                triangles[triangleIdx + 5] = startIndex + 3;
                triangleIdx += 6;
            }
        }
        lastShadowCount = visibleCount;
        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = mesh;
    }
  
    private void AddAllNPCs(ref int idx, ref int triangleIdx, ArrayList people) {
        // Each element is cast to NPC, so both lists must hold NPC instances.
        foreach(NPC npc in people) {
            if(npc.IsVisible()) {
                Vector3 pos = npc.actualPosition;
                verts[idx] = pos - p1;
                uvs[idx] = uv0;
                verts[idx + 1] = pos - p2;
                uvs[idx + 1] = uv1;
                verts[idx + 2] = pos - p3;
                uvs[idx + 2] = uv2;
                verts[idx + 3] = pos - p4;
                uvs[idx + 3] = uv3;
                idx += 4;
            }
        }
        return;
    }
}
