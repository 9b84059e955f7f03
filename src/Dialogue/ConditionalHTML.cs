/*
 * Text fragment shown only when its optional Condition passes against the conversation state;
 * otherwise it renders as an empty string.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;

namespace Dialogue
{
	public class ConditionalHTML
	{
		private String text;
		private Condition predicate;
		
		static Regex reCondition = new Regex("@(?<condition>[^:]*):",RegexOptions.IgnoreCase|RegexOptions.ExplicitCapture|RegexOptions.Compiled);
		public ConditionalHTML(String t,Condition p) {
			text = t;
			predicate = p;
		}
		
		public ConditionalHTML(String t): this(t,null) {
			string conditionString = "";
			while (true) {			
				Match m = reCondition.Match(text);
				if (m.Success) {
					conditionString += ' '+m.Groups["condition"].Value;
					text = reCondition.Replace(text,"",1);
				} else {
					break;
				}
			}
			if (conditionString != "")
				predicate = new Condition(conditionString);
			else
				predicate = null;
		}
		
		public String RenderHTML(Conversation state) {
			if ((predicate == null) || predicate.Run(state)) {
				return text;
			} else {
				return "";
			}
		}
		
		public override string ToString()
		{
			return string.Format("{0} (condition: {1}) ",text,predicate);
		}
	}
}
