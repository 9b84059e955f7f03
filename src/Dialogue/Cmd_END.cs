using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language

namespace Dialogue {
	
	#region Main commands
	/// <summary>
	/// Command for stopping execution
	/// </summary>
	public class Cmd_END : IScriptCommand
	{
		public Cmd_END() {}
		
		public bool Run(Conversation state)
		{
			// An empty next label tells the conversation there is no following card.
			state.next = "";
			// Returning false stops the remaining commands of this card.
			return false;
		}
		
		public override string ToString()
		{
			return string.Format("END\n");
		}
	}
	#endregion
}
