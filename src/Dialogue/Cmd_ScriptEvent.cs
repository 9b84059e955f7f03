using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language

namespace Dialogue {
	
	#region NonStandardCommand

	/// <summary>
	/// Command for letting the GameObject communicate with the other objects in the scene.
	/// </summary>
	public class Cmd_INVOKE_EVENT : IScriptCommand
	{
		private string eventName;
		private bool delayed;
		public Cmd_INVOKE_EVENT(string e, bool d)
		{
			eventName = e;
			delayed = d;
		}
		
		/// <summary>
		/// The delayed flag picks FireMissionEventDelayed over FireMissionEvent; in both cases the
		/// card continues.
		/// </summary>
		public bool Run(Conversation state)
		{
			if (delayed)
				MissionManager.get.FireMissionEventDelayed(eventName);
			else
				MissionManager.get.FireMissionEvent(eventName);
			return true;
		}
		
		public override string ToString()
		{
			return string.Format("INVOKE_EVENT #{0}{1} // INVOKE_EVENT constant\n", eventName, delayed? " DELAYED": "");
		}
	}
	
	/// <summary>
	/// Command for letting the GameObject communicate with the other objects in the scene.
	/// </summary>
	public class Cmd_INVOKE_EVENT_var : IScriptCommand
	{
		private string varName;
		private bool delayed;
		public Cmd_INVOKE_EVENT_var(string v, bool d)
		{
			varName = Utilities.FormatVarName(v);
			delayed = d;
		}
		
		public bool Run(Conversation state)
		{
			// Only a string value fires an event; other values log a warning with the equivalent
			// constant syntax.
			if (state.variables[varName] is string)
			{
				string eventName = state.variables[varName] as string;
				if (delayed)
					MissionManager.get.FireMissionEventDelayed(eventName);
				else
					MissionManager.get.FireMissionEvent(eventName);
			}
			else
				Debug.LogWarning(string.Format("No event name stored in variable '{0}'. Did you mean INVOKE_EVENT #{0}{1} instead?", varName, delayed? " DELAYED": ""));
			return true;
			
		}
		
		public override string ToString()
		{
			return string.Format("INVOKE_EVENT {0}{1} // INVOKE_EVENT variable\n", varName, delayed? " DELAYED": "");
		}
	}
	#endregion
}
