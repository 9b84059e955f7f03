/*
 * Makes a separate face rig follow a body skeleton. Each LateUpdate, after animation has posed the
 * body, the face rig's neck and head take the world pose of the body's Neck and Head bones. Awake
 * finds every bone by fixed child paths. It also records the rest pose of four face groups and
 * where the two head objects sit relative to the face head. LateUpdate restores those face groups
 * to their recorded local pose and moves the head objects so they keep the recorded offset from
 * the face head. Awake must run first, since LateUpdate relies on every value it stores.
 */
using UnityEngine;

[AddComponentMenu("Character/Head To Body")]
public class HeadToBody : MonoBehaviour {

	/// <summary>
	/// Face rig bones that get driven; the neckII and headII fields hold the body bones they copy.
	/// </summary>
	private Transform	headI;
	private Transform	headII;
	private Transform	neckI;
	private Transform	neckII;

	private Transform	mouthGroup;
	private Transform	faceGroup;
	private Transform	leftEyeGroup;
	private Transform	rightEyeGroup;

	/// <summary>
	/// Local positions and rotations of the mouth, face, left eye and right eye groups, in that
	/// order, captured once in Awake.
	/// </summary>
	private Vector3		pos1;
	private Vector3		pos2;
	private Vector3		pos3;
	private Vector3		pos4;

	private Quaternion	rot1;
	private Quaternion	rot2;
	private Quaternion	rot3;
	private Quaternion	rot4;

	private GameObject	highpolyHead;
	private GameObject	lowpolyHead;

	/// <summary>
	/// Pose of each head object expressed in headI's local space, so it can be rebuilt after headI
	/// moves.
	/// </summary>
	private Vector3	 	highTransformOffset;
	private Vector3		lowTransformOffset;
	private Quaternion	highRotationOffset;
	private Quaternion	lowRotationOffset;

	private void Awake() {
		neckI = transform.Find("Face_Neck");
		headI = transform.Find("Face_Neck/Face_Head");
		
		neckII = transform.Find("Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3/Neck");
		headII = transform.Find("Root/Root_ncl1_1/Spine_1/Spine_2/Spine_3/Neck/Head");

		if (!neckI) Debug.LogError(transform.parent.gameObject.name + ": Could not find the head's neck");
		if (!headI) Debug.LogError(transform.parent.gameObject.name + ": Could not find the body's neck");
		if (!neckII) Debug.LogError(transform.parent.gameObject.name + ": Could not find the head's head");
		if (!headII) Debug.LogError(transform.parent.gameObject.name + ": Could not find the body's head");
		
		mouthGroup = transform.Find("Face_Neck/Face_Head/Face_MouthGroup");
		faceGroup = transform.Find("Face_Neck/Face_Head/Face_FaceGroup");
		leftEyeGroup = transform.Find("Face_Neck/Face_Head/Face_L_EyeGroup");
		rightEyeGroup = transform.Find("Face_Neck/Face_Head/Face_R_EyeGroup");

		if (!mouthGroup)	Debug.LogError(transform.parent.gameObject.name + ": Could not find the head's mouthGroup");
		if (!faceGroup)		Debug.LogError(transform.parent.gameObject.name + ": Could not find the head's faceGroup");
		if (!leftEyeGroup)	Debug.LogError(transform.parent.gameObject.name + ": Could not find the head's left eyeGroup");
		if (!rightEyeGroup)	Debug.LogError(transform.parent.gameObject.name + ": Could not find the head's right eyeGroup");

		pos1 = mouthGroup.localPosition;	
		pos2 = faceGroup.localPosition;		
		pos3 = leftEyeGroup.localPosition;	
		pos4 = rightEyeGroup.localPosition;	
		rot1 = mouthGroup.localRotation;		
		rot2 = faceGroup.localRotation;		
		rot3 = leftEyeGroup.localRotation;	
		rot4 = rightEyeGroup.localRotation;	
		
		highpolyHead = Utilities.GetObjectByTag(transform.parent.gameObject, "HIGH_HEAD");
		lowpolyHead = Utilities.GetObjectByTag(transform.parent.gameObject, "LOW_HEAD");
		if (highpolyHead != null && highpolyHead != headI) {
			// For example, if the high head sits 0.1 units along headI's local up axis, the offset
			// is (0, 0.1, 0). After headI turns 90 degrees, TransformPoint in LateUpdate puts it
			// 0.1 along the new up axis.
			highTransformOffset = headI.InverseTransformPoint(highpolyHead.transform.position);
			highRotationOffset = Quaternion.Inverse(headI.transform.rotation) * highpolyHead.transform.rotation;
		}
		if (lowpolyHead != null && lowpolyHead != headI) {
			lowTransformOffset = headI.InverseTransformPoint(lowpolyHead.transform.position);
			lowRotationOffset = Quaternion.Inverse(headI.transform.rotation) * lowpolyHead.transform.rotation;
		}
	}

	private void LateUpdate() {
		// The neck is set before the head because Face_Head is a child of Face_Neck, so moving the
		// neck afterwards would drag the head off the body's head pose.
		neckI.position = neckII.position;
		neckI.rotation = neckII.rotation;
		headI.position = headII.position;
		headI.rotation = headII.rotation;
		
		// Reapplies the Awake-time local pose each frame, so the face groups stay fixed relative
		// to the face head whatever was written to them earlier in the frame.
		mouthGroup.localPosition = pos1;
		faceGroup.localPosition = pos2;
		leftEyeGroup.localPosition = pos3;
		rightEyeGroup.localPosition = pos4;
		mouthGroup.localRotation = rot1;
		faceGroup.localRotation = rot2;
		leftEyeGroup.localRotation = rot3;
		rightEyeGroup.localRotation = rot4;
		
		if (highpolyHead != null && highpolyHead != headI) {
			// Runs after headI is placed, so the head objects follow this frame's pose rather than
			// the previous one.
			highpolyHead.transform.position = headI.TransformPoint(highTransformOffset);
			highpolyHead.transform.rotation = headI.rotation * highRotationOffset;
		}
		if (lowpolyHead != null && lowpolyHead != headI) {
			lowpolyHead.transform.position = headI.TransformPoint(lowTransformOffset);
			lowpolyHead.transform.rotation = headI.rotation * lowRotationOffset;
		}
	}
}
