/*
 * On Awake, scales this object's local x by the camera's aspect relative to 4:3, so an element
 * placed for a 4:3 screen keeps its relative horizontal place; m_Camera is used when set, and the
 * parent's camera otherwise.
 */
using UnityEngine;

public class HUDScreenWidth : MonoBehaviour {
    
    public Camera m_Camera;
    
    void Awake() {
        Vector3 pos = transform.localPosition;

        Camera cam;
        if (m_Camera != null) {
            cam = m_Camera;
        } else {
            cam = transform.parent.camera;
        }

        // Example: a 1920 by 1080 view gives a ratio of about 1.778, so x = 1.33 becomes about
        // 1.778.
        float ratio = cam.pixelWidth / cam.pixelHeight;
        pos.x = pos.x / 1.33f * (ratio);
        transform.localPosition = pos;
    }
}
