using System; // For checking return type of variables
using UnityEngine; // We're using GameObjects a lot to power the Dialogue script language

namespace Dialogue {
	
	#region Arithmetic
	/// <summary>
	/// Command for doing math with constants
	/// 
	/// evaluates new_s = ((s * x) + y)
	/// </summary>
	public class Cmd_ADD : IScriptCommand
	{
		private string varName;
		private float addValue;
		private float mulValue;
		public Cmd_ADD(string n, float mul, float add)
		{
			varName = Utilities.FormatVarName(n);
			addValue = add;
			mulValue = mul;
		}
		
		/// <summary>
		/// Computes s*mul + add; a missing or non-float value counts as 0 first. E.g. s=2, mul=3,
		/// add=1 gives 7. Plain addition is mul 1, reset is mul 0.
		/// </summary>
		public bool Run(Conversation state)
		{
			
			//Init if not already
			//if no existing variable, or array instead of float - overwrite with 0
			if (!(state.variables[varName] is float))
				state.AssignVariable(varName, 0);
			
			// Re-read after AssignVariable so the 0 from initialisation is used.
			state.AssignVariable(varName, (float)state.variables[varName]*mulValue + addValue);
			return true;
		}
		
		public override string ToString()
		{
			return string.Format("MULADD {0}, {1}, {2} // constant\n", varName, mulValue.ToString(), addValue.ToString());
		}
	}
	#endregion
	
	#region ArithmeticVariables
	/// <summary>
	/// Command for doing math with variables
	/// </summary>
	public class Cmd_ADD_var : IScriptCommand
	{
		private string varName;
		private string varName2;
		private string operation;
		public Cmd_ADD_var(string n, string v, string op)
		{
			varName = Utilities.FormatVarName(n);
			varName2 = Utilities.FormatVarName(v);
			operation = op;
		}
		
		/// <summary>
		/// Any operation name other than MUL, DIV or SUB adds. A non-float second operand resets
		/// the target to 0 instead of leaving it unchanged.
		/// </summary>
		public bool Run(Conversation state)
		{
			
			//Init if no existing variable, or array instead of float -- overwrite with 0
			if (!(state.variables[varName] is float))
				state.AssignVariable(varName, 0);
			
			// if the second variable was a float, we can add. otherwise, set the variable to 0 and continue
			if ( state.variables[varName2] is float )
				switch (operation)
				{
					case "MUL":
						state.AssignVariable(varName, (float)state.variables[varName]*(float)state.variables[varName2]);
						break;
					case "DIV":
						// Float division by zero gives infinity or NaN rather than an exception.
						state.AssignVariable(varName, (float)state.variables[varName]/(float)state.variables[varName2]);
						break;
					case "SUB":
						state.AssignVariable(varName, (float)state.variables[varName]-(float)state.variables[varName2]);
						break;
					default:
						state.AssignVariable(varName, (float)state.variables[varName]+(float)state.variables[varName2]);
						break;
				}
			else
				state.AssignVariable(varName, 0);
			return true;
		}
		
		public override string ToString()
		{
			return string.Format("{0} {1}, {2} // {0} variable\n", operation, varName, varName2);
		}
	}
	#endregion
	
	
	
}
