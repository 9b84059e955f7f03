/*
 * Starts a camera fade out or in, optionally after cutting the camera to the player and with a
 * change of light setting. The action leaves the queue at once unless waitForFade makes the fade
 * time its minActionTime.
 */
using UnityEngine;

[AddComponentMenu("Action/Camera Fade")]
public class CameraFadeAction : Action
{
    public FadeType fadeType = FadeType.FADE_OUT;

    public float fadeTime = 0;

    public bool applyColor = false;
    public Color fadeColor = Color.black;

	public bool changeLight = false;
	public CubeLightManager.Lighting lightSetting = CubeLightManager.Lighting.NORMAL;
 
    public bool waitForFade = false;
    public bool cutToPlayer = false;

    public override void StartAction( NPC npc )
    {
        base.StartAction(npc);

        // A fade time of 0 or less is replaced by 1 in the field itself, so later runs and the
        // label also show 1.
        if (fadeTime <= 0)
        {
            fadeTime = 1;
            Debug.LogWarning("fadeTime <= 0, reset to 1");
        }

        if (cutToPlayer)
            PersCamera.get.CutTo(PersPlayer.get.transform.position);

        switch (fadeType)
        {
            case FadeType.FADE_OUT:
                // Without applyColor the fade-out uses black with zero alpha instead of fadeColor.
                if (applyColor)
                    PersCamera.get.FadeOut(fadeTime, fadeColor);
                else
                    PersCamera.get.FadeOut(fadeTime, new Color(0, 0, 0, 0));
                break;
            case FadeType.FADE_IN:
                PersCamera.get.FadeIn(fadeTime);
                break;
            default:
                Debug.LogWarning("Unknown FadeType " + fadeType + " in CameraFadeAction");
                break;
        }

        if (changeLight)
        {
            CubeLightManager.get.lighting = lightSetting;
        }


        if (waitForFade)
            minActionTime = fadeTime;
    }

    public override bool Execute( NPC npc )
    {
        base.Execute(npc);
        return npc.PopQueue(this); 
    }

    public override float GetExecutionTime(ref Vector3 position)
    {
        // Mirrors the 1-second fallback from StartAction, so the estimate matches even before a
        // run has corrected fadeTime.
        return waitForFade ? (fadeTime > 0 ? fadeTime : 1) : 0;
    }

    public override string GetLabel( bool adv )
    {
        // Every type other than FADE_IN is labelled "out"; advanced mode adds the time, e.g. "Fade
        // in (2)".
        return "Fade " + (fadeType == FadeType.FADE_IN ? "in" : "out") + (!adv ? "" : " (" + fadeTime + ")");
    }

    public override string ToString()
    {
       return "CameraFadeAction: Fadetime: " + fadeTime + (applyColor ? ", color: " + fadeColor : "");
    }

    public override void DrawGizmo(ref Vector3 lastPoint, ref int stackNr) { }
}
