/*
 * Plays or blends an animation on the player's controller (PersPlayer.get), not on the NPC running
 * the queue, optionally hiding quote props first. With waitForAnimation, minActionTime takes the
 * controller's current length. The action leaves the queue through PopQueue, and a missing
 * animation only logs a warning.
 */
using UnityEngine;

[AddComponentMenu("Action/Player Animation")]
public class PlayerAnimationAction : Action
{
    public string animationName = "Idle1";
    public bool loopAnimation = false;
    public bool waitForAnimation = true;
    public bool blendAnimation = false;
    public float blendTime = 0f;
    public bool hideQuoteProps = true;
    
    /**
	 * Default constructor
	 */
	public PlayerAnimationAction(){}
	
	/**
	 * Convenience constructor
	 */
	public PlayerAnimationAction(string animationName) : this(animationName, true, false, false, 0){}
	
	/**
	 * Convenience constructor
	 */
	public PlayerAnimationAction(string animationName, bool loopAnimation) : this(animationName, loopAnimation, false, false, 0){}
	
	/**
	 * Convenience constructor
	 */
	public PlayerAnimationAction(string animationName, bool loopAnimation, bool waitForAnimation, 
	                             bool blendAnimation, float blendTime)
	{
		// The shorter constructors chain here. One argument gives loop on, wait off and no blend;
		// two arguments give wait off and no blend. hideQuoteProps is never set by a constructor
		// and stays true.
		this.animationName = animationName;
		this.loopAnimation = loopAnimation;
		this.waitForAnimation = waitForAnimation;
		this.blendAnimation = blendAnimation;
		this.blendTime = blendTime;
	}
	
    public override void StartAction(NPC npc)
    {
        base.StartAction(npc);
        
        if(PersPlayer.get.AnimationController.HasAnimation(animationName))
		{
			if(hideQuoteProps)
				PersPlayer.get.HideQuoteProps();
		
			if(blendAnimation)
			{
				PersPlayer.get.AnimationController.Blend(animationName, blendTime, loopAnimation);
	    	}
	    	else
	    	{
				PersPlayer.get.AnimationController.Play(animationName, loopAnimation);
	    	}
	    	
	    	if(waitForAnimation)
	    	{
	    		// currentLength is read only after Play or Blend has been issued for
	    		// animationName.
	    		minActionTime = PersPlayer.get.AnimationController.currentLength;
	    	}
		}
		else
		{
			Debug.LogWarning(animationName + " player animation not found, removing from queue", npc);
		}
    }
    
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		
		return npc.PopQueue(this);
    }
    
    public override float GetExecutionTime(ref Vector3 position)
	{
        if(waitForAnimation)
        {
        	// Previews use SpriteManager.auxGet rather than the player's controller. 0 is returned
        	// when not waiting or when the clip is unknown there.
        	if(SpriteManager.auxGet.HasAnimation(animationName))
				return SpriteManager.auxGet.GetAnimationClip(animationName).length;
        }
        
        return 0;
    }
    
	public override string GetLabel(bool adv)
    {
    	// For example, loop on with a 0.333 blend gives "Player Loop Walk (Blend 0.33)", since
    	// "0.##" keeps at most two decimals.
    	return adv ? (loopAnimation ? "Player Loop " : "Player Play ") + animationName + (!blendAnimation ? "" : " (Blend " + blendTime.ToString("0.##") + ")") : "Player Animation";
    }
    
    public override string ToString()
	{
		return "PlayerAnimationAction: Animation: " + animationName + ", loop: " + loopAnimation + ", min action time: " + minActionTime;
	}
}
