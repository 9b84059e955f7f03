/*
 * Each frame before rendering, sets this camera's viewport to a fixed 158×155-pixel area measured
 * from the screen's right and top edges.
 */
using UnityEngine;

public class PlaceRadarCamera : MonoBehaviour {

    void PlaceCamera(){
        float w = Screen.width;
        float h = Screen.height;
        
        camera.rect = new Rect((w-187)/w, (h-238)/h, 158f/w, 155f/h);
    }
    
    void OnPreRender(){
        PlaceCamera();
    }
}
