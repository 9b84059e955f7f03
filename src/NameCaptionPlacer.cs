/*
 * Each frame, moves this object to its parent's viewport position 1.9 units higher, nudged up
 * 0.05.
 */
using UnityEngine;

public class NameCaptionPlacer : MonoBehaviour
	{
		static Camera s_MainCam;

		void Awake()
		{
			s_MainCam = null;
		}

		void LateUpdate()
		{
			if (s_MainCam == null)
				s_MainCam = Camera.main;

            transform.position = s_MainCam.WorldToViewportPoint(transform.parent.position + new Vector3(0, 1.9f, 0)) + new Vector3(0, 0.05f, 0);
		}
	}
