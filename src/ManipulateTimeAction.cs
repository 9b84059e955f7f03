using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An action for manipulating the time scale.
/// </summary>
[AddComponentMenu("Action/Manipulate Time")]
public class ManipulateTimeAction : Action
{
	/// <summary>
	/// The new time scale.
	/// </summary>
	public float timeScale = 1f;
	
	/// <summary>
	/// The time frame the timescale is changed in, in real seconds.
	/// </summary>
	/// <remarks> 0 equals no change and will cause immediate change - not takking into account the action time.</remarks>
	public float timeFrame;
	
	/// <summary>
	/// If true, the NPC waits for this action to finish before executing the next one.
	/// </summary>
	public bool waitForAction;
	
	//timeScale before executing this action
	private float timeScaleAtStart;

	//real time when this action started; the scaled time slows with the scale, so the fade and the wait count real time
	private float realTimeAtStart;
	
	/// <summary>
	/// Remembers the last waitForAction so SetAllDirty is called only when the setting changes.
	/// </summary>
	private bool lastWaitFor;

	/// <summary>
	/// Starts the action on the NPC.
	/// </summary>
	/// <param name="npc">The NPC executing this action.</param>
	public override void StartAction(NPC npc)
	{
		base.StartAction(npc);
		timeScaleAtStart = Time.timeScale;
		realTimeAtStart = Time.realtimeSinceStartup;
		if (timeFrame > 0)
		{
			StartCoroutine("FadeTime");
		}
		else
		{
			Time.timeScale = timeScale;
			//correct time step
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
		}
	}

	/// <summary>
	/// Executes the action.
	/// </summary>
	/// <remarks>Is executed several times a second until the action's time is over.</remarks>
	/// <param name="npc">The NPC executing this action.</param>
	public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		// With waitForAction the queue pops only once timeFrame real seconds have passed since start.
		return (!waitForAction || Time.realtimeSinceStartup-realTimeAtStart > timeFrame) &&  npc.PopQueue(this);
	}

	/// <summary>
	/// Gets the execution time.
	/// </summary>
	/// <returns>The execution time.</returns>
	/// <param name="position">The position of the NPC.</param>
	public override float GetExecutionTime(ref Vector3 position)
	{
		if (lastWaitFor != waitForAction)
		{
			lastWaitFor = waitForAction;
			MonoBehaviourExt.SetAllDirty();
		}
		// Reports timeFrame only when the NPC waits; otherwise the action counts as instant.
		return waitForAction ? timeFrame : 0f;
	}

	/// <summary>
	/// Gets the label for the action to be displayed in the ActionsList.
	/// </summary>
	/// <param name="adv">If true, outputs an advanced label.</param>
	public override string GetLabel(bool adv)
	{
		return !adv ? "Manipulate Time" : ("Timescale: " + timeScale + (timeFrame == 0 ? "" : " in " + timeFrame));
	}

	public override string ToString ()
	{
		return "ManipulateTimeAction: timeScale: " + timeScale + " timeFrame: " + timeFrame;
	}
	
	private IEnumerator FadeTime()
	{
		// Lerp clamps its factor at 1, so timeScale reaches the target exactly after timeFrame
		// real seconds and the loop ends, also when the target is zero and the scaled time stops.
		while(Time.timeScale != timeScale)
		{
			yield return 0;
			Time.timeScale = Mathf.Lerp(timeScaleAtStart, timeScale, (Time.realtimeSinceStartup-realTimeAtStart)/timeFrame);
			//correct time step
			Time.fixedDeltaTime = 0.02f * Time.timeScale;
		}
	}

	private void OnValidate()
	{
		if (timeScale < 0) { timeScale = 0; }
		if (timeFrame < 0) { timeFrame = 0; }
	}
}
