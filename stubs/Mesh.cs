// A plain stand-in for the game engine's meshes: vertex and triangle data with bounds, and the
// MeshFilter that holds a mesh.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		internal Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
		int[] m_All;
		Bounds m_Bounds;

		/// Setting the vertices recomputes the bounds, as the engine does.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone();
				m_Bounds = new Bounds();
				if (m_Vertices.Length > 0) { m_Bounds = new Bounds(m_Vertices[0], Vector3.zero); foreach (Vector3 v in m_Vertices) m_Bounds.Encapsulate(v); }
			}
		}
		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }
		/// All submeshes' triangles in order; setting them makes a single submesh.
		public int[] triangles
		{
			get { return (int[])AllTriangles().Clone(); }
			set { m_SubMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() }; m_All = null; }
		}
		public int subMeshCount { get { return m_SubMeshes.Count; } }
		public Bounds bounds { get { return m_Bounds; } }

		public int[] GetTriangles(int submesh) { return (int[])m_SubMeshes[submesh].Clone(); }
		/// Setting a submesh past the last one adds submeshes up to it.
		public void SetTriangles(int[] triangles, int submesh)
		{
			while (m_SubMeshes.Count <= submesh) m_SubMeshes.Add(new int[0]);
			m_SubMeshes[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
			m_All = null;
		}
		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Uv = new Vector2[0]; m_SubMeshes = new List<int[]> { new int[0] }; m_All = null; m_Bounds = new Bounds();
		}

		internal int[] AllTriangles()
		{
			if (m_All != null) return m_All;
			List<int> all = new List<int>();
			foreach (int[] s in m_SubMeshes) all.AddRange(s);
			return m_All = all.ToArray();
		}

		internal override Object CloneAsset()
		{
			Mesh m = (Mesh)base.CloneAsset();
			m.m_SubMeshes = new List<int[]>(m_SubMeshes);
			return m;
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}
}
