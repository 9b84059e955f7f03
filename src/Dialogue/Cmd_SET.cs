using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language

namespace Dialogue {
	
	#region Variables
	/// <summary>
	/// Command for setting variables to constant values
	/// 
	/// float, array of floats, GameObject and string
	/// </summary>
	public class Cmd_SET : IScriptCommand
	{
		private string varName;
		private object value;
		/// <summary>
		/// The value is stored as given, so every run assigns the same object instance.
		/// </summary>
		public Cmd_SET(string n, object v)
		{
			varName = Utilities.FormatVarName(n);
			value = v;
		}
		
		public bool Run(Conversation state)
		{
			state.AssignVariable(varName, value);
			
			return true;
		}
		
		public override string ToString()
		{
			return string.Format("SET {0}, {1} // SET constant\n", varName, (value is string)? "#"+value.ToString(): value);
		}
	}
	
	/// <summary>
	/// Command for copying the contents of one variable to another target
	/// 
	/// not in the syntax description, but included for completenes.
	/// </summary>
	public class Cmd_SET_var : IScriptCommand
	{
		private string varName;
		private string varName2;
		public Cmd_SET_var(string n, string v)
		{
			varName = Utilities.FormatVarName(n);
			varName2 = Utilities.FormatVarName(v);
		}
		
		public bool Run(Conversation state)
		{
			// Copies whatever is stored, including null when the source is missing, and does not
			// check its type.
			state.AssignVariable(varName, state.variables[varName2]);
			
			return true;
		}
		
		public override string ToString()
		{
			return string.Format("SET {0}, {1} // SET variable\n", varName, varName2);
		}
	}
	#endregion
	
	
}
