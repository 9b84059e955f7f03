/*
 * Plays a named animation on the NPC when the action starts, optionally blended and with its
 * sound, and lets the action leave the queue right after. When waitForAnimation is on, the clip
 * length becomes minActionTime, which makes isWaitingForTimer true. GetExecutionTime gives an
 * editor estimate from the SpriteManager clip instead of the NPC's controller.
 */
using UnityEngine;

[AddComponentMenu("Action/Animation")]
public class AnimationAction : Action
{
    //Variables
    public string animationName = "Idle1";
    public bool loopAnimation = false;
    public bool waitForAnimation = true;
    public bool blendAnimation = false;
    public float blendTime = 0;
    bool playSound = true;

    public AnimationAction()
        : base() { }

    /// <summary>
    /// The one-argument form loops the clip and does not wait, unlike the field defaults, which
    /// wait and do not loop.
    /// </summary>
    public AnimationAction(string animationName)
        : this(animationName, true, false, false, 0) { }

    public AnimationAction(string animationName, bool loopAnimation)
        : this(animationName, loopAnimation, false, false, 0) { }

    public AnimationAction(string animationName, bool loopAnimation, bool waitForAnimation, bool blendAnimation, float blendTime)
        : this(animationName, loopAnimation, waitForAnimation, blendAnimation, blendTime, true) { }

    public AnimationAction(string animationName, bool loopAnimation, bool waitForAnimation, bool blendAnimation, float blendTime, bool playSound)
    {
        this.animationName = animationName;
        this.loopAnimation = loopAnimation;
        this.waitForAnimation = waitForAnimation;
        this.blendAnimation = blendAnimation;
        this.blendTime = blendTime;
        this.playSound = playSound;
    }

    public override void StartAction(NPC npc)
    {
        base.StartAction(npc);

        if (npc.AnimationController.HasAnimation(animationName))
        {
            if (blendAnimation)
                npc.AnimationController.Blend(animationName, blendTime, loopAnimation);
            else
                npc.AnimationController.Play(animationName, loopAnimation);

            if (playSound)
                npc.PlayAnimationSound(animationName, loopAnimation);

            // currentLength is read after Play or Blend, so it is the length of the clip just
            // started; a missing animation leaves minActionTime at 0.
            if (waitForAnimation)
                minActionTime = npc.AnimationController.currentLength;
        }
        else
        {
            Debug.LogWarning(animationName + " animation not found for " + npc.Name + ", removing from queue", npc);            
        }
    }

    public override bool Execute(NPC npc)
    {
        base.Execute(npc);
        // base.Execute starts the action on its first call, because startTime is still -1;
        // PopQueue is then called on every Execute.
        return npc.PopQueue(this);
    }

    public override float GetExecutionTime(ref Vector3 position)
    {
        if (waitForAnimation)
        {
            if (SpriteManager.auxGet.HasAnimation(animationName))
                return SpriteManager.auxGet.GetAnimationClip(animationName).length;
            else
                return 0;
        }
        else
            return 0.0f;
    }

    public override string GetLabel(bool adv)
    {
        // Advanced example: looping "Walk" blended over 0.25 gives "Loop Walk (Blend 0.25)"; the
        // "0.##" format drops trailing zeros, so 1.50 prints as "1.5".
        return !adv ? "Animation" : ((loopAnimation ? "Loop " : "Play ")) + animationName + (blendAnimation ? " (Blend " + blendTime.ToString("0.##") + ")" : "");
    }

    public override string ToString()
    {
        return "AnimationAction: Animation: " + animationName + ", loop: " + loopAnimation + ", min action time: " + minActionTime;
    }    
}
