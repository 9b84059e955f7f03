/*
 * Turns time and the tree's position along windDirection into a wind value, slowWind, that changes
 * smoothly.
 */
using UnityEngine;

public class WindyTree : MonoBehaviour {

	public Vector3 windDirection;
	public Vector4 windAmount;
	public Vector4 windFrequency;
	
	Vector4 TreeBendAmount;
	float windPosition;
	Vector3 localWindDir;
	
	public float wind;
	public float slowWind;
	
	public void Start () {
		// Trees at different distances along windDirection get different phases, so they sway out
		// of step.
		windPosition = Vector3.Dot(transform.position, windDirection);
		localWindDir = transform.InverseTransformDirection(windDirection);
	}
	
	/// <summary>
	/// The value comes first and the edges after. For example, cos 0 maps to (0 + 0.95) / 1.95,
	/// about 0.49, which smooths to about 0.48.
	/// </summary>
	float smoothstep(float x, float edge0, float edge1)
	{
		if (x < edge0)
			return 0;
 
		if (x >= edge1)
			return 1;
 
		// Scale/bias into [0..1] range
		x = (x - edge0) / (edge1 - edge0);
 
		return x * x * (3 - 2 * x);
	}
	
	/// <summary>
	/// win sums three smoothed cosine waves weighted by windAmount. Each frame slowWind loses a
	/// deltaTime share of itself and gains win times deltaTime, so a steady win of 2 settles
	/// slowWind at 2.
	/// </summary>
	void LateUpdate () {
		float x = windPosition + Time.time;
		
		float sx = smoothstep(Mathf.Cos(x * windFrequency.x), -0.95f, 1);
		float sy = smoothstep(Mathf.Cos(x * windFrequency.y), -0.95f, 1);
		float sz = smoothstep(Mathf.Cos(x * windFrequency.z), -0.95f, 1);
		
		//use smoothstep to lower wind peak quality; prevents brusque changes
		float win = sx * windAmount.x + sy * windAmount.y + sz * windAmount.z;
		
		
		//smooth version of the wind
		slowWind = Mathf.Lerp(slowWind, 0, Time.deltaTime) + win * Time.deltaTime;
	}
}
