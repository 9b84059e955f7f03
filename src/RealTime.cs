/*
 * Gives the unscaled real time between LateUpdate calls, ignoring Time.timeScale; the first value
 * is measured from startup.
 */
using UnityEngine;

public class RealTime : MonoBehaviour
{
	private static float _deltaTime;
	public static float deltaTime { get { return _deltaTime; } }

	private static float lastFrameEnd = 0f;
	private void LateUpdate()
	{
		_deltaTime = Time.realtimeSinceStartup - lastFrameEnd;
		lastFrameEnd = Time.realtimeSinceStartup;
	}
}
