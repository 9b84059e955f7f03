/*
 * Starts play when this object is clicked: time resumes, the description and fade objects and the
 * button itself are removed, and hovering turns the text red.
 */
using UnityEngine;

public class ClickToStart : MonoBehaviour
{
    void OnMouseDown()
    {
        Time.timeScale = 1;
        Destroy(GameObject.Find("/MissionDescription"));
        Destroy(GameObject.Find("/FadeoutPlane"));
        Destroy(gameObject);
    }

    void OnMouseEnter()
    {
        guiText.material.color = Color.red;
    }

    void OnMouseExit()
    {
        guiText.material.color = Color.white;
    }

}
