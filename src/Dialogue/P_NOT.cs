using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language

namespace Dialogue {
	
	#region Predicate
	/// <summary>
	/// Command for negating a predicate
	/// </summary>
	public class P_NOT : IScriptCommand
	{
		private IScriptCommand predicate;
		public P_NOT(IScriptCommand p)
		{
			predicate = p;
		}
		
		/// <summary>
		/// Negates only the result; any side effects of the inner command still happen.
		/// </summary>
		public bool Run(Conversation state)
		{
			return !predicate.Run(state);
		}
		
		public override string ToString()
		{
			return string.Format("NOT {0}", predicate.ToString());
		}
	}
	
	/// <summary>
	/// Command for conditional execution.
	/// </summary>
	public class P_SEEN : IScriptCommand
	{
		private string card;
		public P_SEEN(string c)
		{
			card = c;
		}
		
		/// <summary>
		/// Looks up the literal card name in the conversation's seen record.
		/// </summary>
		public bool Run(Conversation state)
		{
			// Check if this template has been seen
			return state.Seen(card);
		}
		
		public override string ToString()
		{
			return string.Format("SEEN #{0}\n", card);
		}
	}
	
	/// <summary>
	/// Command for conditional execution.
	/// </summary>
	public class P_SEEN_var : IScriptCommand
	{
		private string varName;
		public P_SEEN_var(string c)
		{
			// The conversation keeps the current card under CURRENT itself, not as a script variable.
			varName = c == "CURRENT" ? c : Utilities.FormatVarName(c);
		}
		
		public bool Run(Conversation state)
		{
			// Check if this template has been seen
			return state.variables[varName] is string && state.Seen(state.variables[varName] as string);
		}
		
		public override string ToString()
		{
			return string.Format("SEEN {0}\n", varName);
		}
	}
	
	/// <summary>
	/// Command for conditional execution.
	/// </summary>
	public class P_EVENT_INVOKED : IScriptCommand
	{
		private string eventName;
		public P_EVENT_INVOKED(string e)
		{
			eventName = e;
		}
		
		public bool Run(Conversation state)
		{
			// Checks the mission-wide event record, not conversation variables.
			return MissionManager.get.EventFired(eventName);
		}
		
		public override string ToString()
		{
			return string.Format("EVENT_INVOKED #{0}\n", eventName);
		}
	}
	
	/// <summary>
	/// Command for conditional execution.
	/// </summary>
	public class P_EVENT_INVOKED_var : IScriptCommand
	{
		private string varName;
		public P_EVENT_INVOKED_var(string c)
		{
			varName = Utilities.FormatVarName(c);
		}
		
		public bool Run(Conversation state)
		{
			// Check if this event has been fired
			return state.variables[varName] is string && MissionManager.get.EventFired(state.variables[varName] as string);
		}
		
		public override string ToString()
		{
			return string.Format("EVENT_INVOKED {0}\n", varName);
		}
	}
	
	/// <summary>
	/// Command for random execution
	/// </summary>
	public class P_PCT : IScriptCommand
	{
		private float chance;
		/// <summary>
		/// The modifier is only printed by ToString and has no effect on the outcome.
		/// </summary>
		private string modifier;
		public P_PCT(float c, string m)
		{
			chance = c;
			modifier = m;
		}
		
		/// <summary>
		/// chance is a percentage: Random.value is 0 to 1, so 25 passes about a quarter of the
		/// time. 0 can still pass when Random.value is exactly 0, and 100 or more always passes.
		/// </summary>
		public bool Run(Conversation state)
		{
			return UnityEngine.Random.value*100.0f <= chance;
		}
		
		public override string ToString()
		{
			return string.Format("{0}%{1}\n", chance, modifier);
		}
	}
	#endregion
}
