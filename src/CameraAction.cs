/*
 * Drives the main camera from one of the CameraController's camera transforms for the length of a
 * WaitAction, optionally sliding toward a second camera and adding a small random position shake.
 * StartAction picks the cameras and enables the component, LateUpdate then moves the main camera
 * every frame, and Done disables it again. Done also leaves cutscene mode unless the next action
 * is another cutscene camera.
 */
using UnityEngine;

[AddComponentMenu("Action/Camera")]
public class CameraAction : WaitAction
{
    public bool goToCutscene = true;

    const float positionShake = 0.2f;
    const float rotationShake = 0.3f;
    const float kShakeSpeed = 0.15f;

    public int cameraNo = 0;
    public int camera2 = -1;

    /// <summary>
    /// Static, so every CameraAction shares one target and source pair, and the most recently
    /// started action drives the camera.
    /// </summary>
    static Transform target;
    static Transform source;
    static Transform source2;

	public CameraAction() : base() {}

    public void Awake()
    {
        // Disabled until StartAction, so LateUpdate does not touch the camera before the source
        // transforms are set.
        enabled = false;
    }

	public override void StartAction (NPC npc) 
    {
        base.StartAction(npc);
        Transform[] cameras = ((CameraController)GetComponent(typeof(CameraController))).cameras;

        //safety checks
        if (cameraNo < cameras.Length)
        {
            enabled = true;
            source = cameras[cameraNo];
            // -1, or an index past the list, means there is no second camera, as in GetLabel.
            source2 = camera2 > -1 && camera2 < cameras.Length ? cameras[camera2] : null;

            target = Camera.main.transform;
            ApplyShake(0);
        }
        else
            Debug.LogError("CameraNo is too high");

        // Cutscene mode is set even when cameraNo is out of range and the camera setup was
        // skipped.
        if (goToCutscene)
            MissionManager.gameMode = GameMode.CUTSCENE;
    }

    public override void Done( NPC npc )
    {
        enabled = false;
        if (goToCutscene)
        {
            CameraAction nextCameraAction = npc.GetNextAction() as CameraAction;
            // A following CameraAction with goToCutscene keeps cutscene mode, so back-to-back
            // shots do not switch to PLAYING in between.
            if (nextCameraAction == null || !nextCameraAction.goToCutscene)
                if (MissionManager.gameMode == GameMode.CUTSCENE)
                    MissionManager.gameMode = GameMode.PLAYING;
        }
    }

    public void LateUpdate()
    {
        // Fraction of the wait elapsed: with time 4 and 2 seconds since start, t is 0.5 and the
        // view sits halfway between the two cameras; Lerp clamps t to the 0 to 1 range.
        float t = (Time.time - StartTime) / time;
        ApplyShake(t);
    }

    public override string GetLabel (bool adv)
    {
        Transform[] cameras = ((CameraController)GetComponent(typeof(CameraController))).cameras;

        if (cameraNo < cameras.Length && camera2 < cameras.Length && camera2 > -1)
            return cameras[cameraNo].name + " - " + cameras[camera2].name;
        else if (cameraNo < cameras.Length)
            return cameras[cameraNo].name;
        else
            return "UNDEF:" + cameraNo;
    }

    public override string ToString()
    {
        return "ShowCamera: " + cameraNo;
    }

    void ApplyShake (float t)
    {
        Vector3 sourcePosition = Vector3.zero;
        Quaternion sourceRotation = Quaternion.identity;
        
        if (source2)
        {
            sourcePosition = Vector3.Lerp(source.position, source2.position, t);
            sourceRotation = Quaternion.Lerp(source.rotation, source2.rotation, t);
        }
        else
        {
            sourcePosition = source.position;
            sourceRotation = source.rotation;
        }
        // The SmoothRandom value is shifted by 0.35 on each axis and scaled by positionShake; the
        // rotation is copied from the source with no shake.
        Vector3 posOffset = SmoothRandom.GetVector3(kShakeSpeed, 0) - new Vector3(0.35f,0.35f,0.35f);
        Vector3 rotOffset = SmoothRandom.GetVector3(kShakeSpeed, positionShake) - new Vector3(0.35f,0.35f,0.35f);
        rotOffset.z = 1f / rotationShake;
        
        target.position = sourcePosition + posOffset * positionShake;
        target.rotation = sourceRotation;
        
        Camera cam     = (Camera)target.GetComponent(typeof(Camera));
        Camera sourcec = (Camera)source.GetComponent(typeof(Camera));
        
        cam.fieldOfView = sourcec.fieldOfView;
    }

    public bool OnSceneEvent(Event e)
    {
        // Handles scene events only while this action is the selected object, passing them on to
        // the CameraPosition of the chosen camera.
        if (SelectionHack.activeObject != this)
            return false;

        Transform[] cameras = ((CameraController)GetComponent(typeof(CameraController))).cameras;
        if (cameraNo < cameras.Length)
        {
            CameraPosition a = (CameraPosition)cameras[cameraNo].GetComponent(typeof(CameraPosition));
            return a.OnSceneEvent(e);
        }

        return false;
    }

    [ContextMenu("Print time")]
    void DebugTime()
    {
        if (StartTime != -1)
            Debug.Log("Camera " + cameraNo + ": " + (Time.time - StartTime));
    }
}
