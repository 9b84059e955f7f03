/*
 * Holds wind settings for four waves: direction vectors, wave sizes, speeds scaled by four, and a
 * public windSpeed.
 */
using UnityEngine;

public class WindController : MonoBehaviour {
	
	private  Vector3[] windDirection = new Vector3[4] {
		new Vector3(0.012f, 0.00f, 0.006f), 
		new Vector3(0.02f, 0.00f, 0.02f), 
		new Vector3(-0.06f, 0.00f, -0.02f),
		new Vector3(0.048f, 0.00f, 0.10f)
		};
	/// <summary>
	/// Each component is the x of the matching windDirection entry times two, for example 0.012 * 2
	/// = 0.024.
	/// </summary>
	private  Vector4 waveXSize = new Vector4 (0.012f, 0.02f, -0.06f, 0.048f) * 2;
	private  Vector4 waveZSize = new Vector4 (0.006f, 0.02f, -0.02f, 0.1f)* 2;			
	private  Vector4 windSpeeds = new Vector4 (0.3f, 0.30f, 0.08f, 0.07f) * 4.0f;
	public float windSpeed = 4.0f;
	private void  Start (){
	}
	
	private void  OnPreCull (){
	}
}
