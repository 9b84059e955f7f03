/*
 * Draws a wire with the LineRenderer from this object's origin to the local position of its last
 * child, sagging downward in the middle. It rebuilds at Start and on each editor gizmo pass, but
 * only when the child has moved.
 */
using UnityEngine;

public class LightWires : MonoBehaviour
{
	const int kSegments = 9;
	const float kHanging = 0.1f;
	
	Transform m_OtherEnd;

	
	Vector3 m_LastPos = Vector3.zero;
	
	/// <summary>
	/// Static, so the context menu items switch the midpoint icon for every wire at once.
	/// </summary>
	public static bool drawDots = true;

	// Use this for initialization
	void Start ()
	{
		SetupLines();
	}

	void OnDrawGizmos()
	{
		SetupLines();
		
		if(drawDots)
		Gizmos.DrawIcon(transform.TransformPoint(m_LastPos * 0.5f), "GreenDot.png");
	}
	
	void SetupLines()
	{
		Vector3 pos = Vector3.zero;
		foreach(Transform child in transform)
		{
			pos = child.localPosition;
		}
		
		if(m_LastPos == pos)
			return;
		
		LineRenderer lr = GetComponent(typeof(LineRenderer)) as LineRenderer;
		lr.SetVertexCount(kSegments+1);
		
		float amount = kHanging * Vector3.Magnitude(pos) * Random.Range(0.5f, 1.0f);
		
		for(int i = 0; i <= kSegments; ++i)
		{
			float v = i / (float)kSegments;
			// Sag is 4v(1-v) times amount, 0 at both ends; at v = 4/9 it reaches 80/81 of amount.
			// amount is 0.1 of the wire length times a random 0.5 to 1, so each rebuild droops
			// differently.
			float sag = Mathf.Abs(1.0f - v * 2);
			sag = (1.0f - sag*sag) * amount;
			
			lr.SetPosition(i, pos * v - new Vector3(0, sag, 0));
		}
		m_LastPos = pos;
	}
	
	[ContextMenu("Draw dots")]
	public void DrawDots()
	{
		drawDots = true;
	}
	
	[ContextMenu("Don't Draw dots")]
	public void DontDrawDots()
	{
		drawDots = false;
	}
}
