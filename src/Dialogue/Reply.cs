/*
 * Conditional reply text paired with the Action run when chosen.
 */
using System;

namespace Dialogue
{
	public class Reply : ConditionalHTML
	{
		public Action action;
		
		public Reply(String inText,Action inAction) : base(inText) {
			action = inAction;
		}
	}
}
