/*
 * Breaks a mesh into standalone triangles from the component's context menu. Each triangle's
 * vertex positions and submesh index are recorded as a MetaTriangle before the mesh is emptied.
 */
using UnityEngine;
using System.Collections;

public class MeshShredder : MonoBehaviour {
	public Mesh mesh;
	public GameObject obstacle;
	
	private ArrayList metaTriangles = new ArrayList();
	
	[ContextMenu ("Shred Mesh")]
	public void ShredMesh() {
		Vector3[] vertices = mesh.vertices;
		
		for (int m = 0; m < mesh.subMeshCount; m++) {
			int[] indices = mesh.GetTriangles(m);
			
			// Each run of three indices is one triangle, so 6 indices yield 2 MetaTriangles. The
			// list is never cleared, so repeated runs add to it.
			for (int i = 0; i < indices.Length; i += 3) {
				metaTriangles.Add(new MetaTriangle(vertices[indices[i]],
					 								vertices[indices[i+1]],
					 								vertices[indices[i+2]],
													m));
			}
		}
		mesh.Clear();
	}
}

/// <summary>
/// Holds one triangle's corner positions and the submesh it came from.
/// </summary>
public class MetaTriangle {
	public Vector3 v1;
	public Vector3 v2;
	public Vector3 v3;
	public int materialNumber;
	
	public MetaTriangle(Vector3 v1, Vector3 v2, Vector3 v3, int materialNumber) {
		this.v1 = v1;
		this.v2 = v2;
		this.v3 = v3;
		this.materialNumber = materialNumber;
	}
}
