/*
 * Moves the object along its local z axis over time seconds: with speedup it starts where it
 * stands and speeds up towards distance ahead, otherwise it starts distance behind and slows to a
 * stop where it began.
 */
using UnityEngine;

public class CarDriver : MonoBehaviour {

	public float distance = 20;
	public float time = 6;
	public bool speedup = false;
	float timeSpentDriving;
	
	Vector3 startPos;
	Vector3 endPos;
	void Start () {
	if(speedup == true)
	{
		startPos = transform.position;
		endPos = transform.TransformPoint(new Vector3(0,0,distance));
	}
	else
	{
		startPos = transform.position;
		endPos = transform.TransformPoint(new Vector3(0,0,-distance));
	}
	timeSpentDriving = 0;
		
	}
	
	// Update is called once per frame
	void Update () {
	timeSpentDriving += Time.deltaTime;
	float DONE = timeSpentDriving/time;
	
	if(speedup == false)
	{
		DONE = 1-DONE;
	}
	
	
	if(DONE < 0)
	{
	DONE = 0;	
	}
	// Squaring gives the easing, and Vector3.Lerp clamps values above 1. With time 6, after 3
	// seconds both modes give 0.25, a quarter of the way from startPos to endPos.
	DONE = Mathf.Pow(DONE, 2);
		transform.position = Vector3.Lerp(startPos, endPos, DONE);
	}
}
