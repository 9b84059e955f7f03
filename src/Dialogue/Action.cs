/*
 * Parses dialogue script text into a list of script commands and runs them in order. The nextToken
 * property is a regex tokenizer: it skips whitespace and // comments, sorts each word into a
 * keyword, identifier, percentage, #card, number or comma, and lets parsers push tokens back for
 * lookahead. Action reads statements such as GOTO, SET and INVOKE_EVENT, each optionally followed
 * by IF/AND and ONCE clauses that wrap it. Condition reuses the same tokenizer and predicate
 * parsers to read a bare list of IF/AND predicates. Parsing happens in the constructors; a failed
 * statement is logged and leaves a null entry that Run skips.
 */
using UnityEngine;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System;
using System.Reflection;
using System.Globalization;

namespace Dialogue
{
	/// <summary>
	/// Reads a bare predicate list such as "IF a AND GT b, 2": each IF or AND token starts one
	/// predicate. The inherited Run returns true only if every non-null predicate does, so an empty
	/// list passes.
	/// </summary>
	public class Condition : Action

	{
		/// <summary>
		/// The implicit call to the protected base constructor resets location and the push-back
		/// stack before parsing starts.
		/// </summary>
		public Condition(string textToParse) {
			scriptText = textToParse;
			ParseConditions();
		}
		protected void ParseConditions() {
			operands = new ArrayList();
			while (true) {
				Action.Token tok = nextToken;
				switch (tok.id) {
				case Action.TokId.If:
					// No guarded command is passed here, so a bare SEEN falls back to the CURRENT
					// variable.
					operands.Add(ParsePExpression(null,tok));
					break;
				// Unlike ParseLines, errors are only logged and the loop keeps reading, so later
				// predicates are still collected.
				case Action.TokId.Error:
					Debug.LogError("Tokenizer error: "+tok.stringval);
					break;
				case Action.TokId.Eof:
					return;
					
				default:
					Debug.LogError("Unexpected token: "+tok);
					break;
				}
			}
		}
		public override string ToString()
		{
			return scriptText;
		}
	}
	/// <summary>
	/// Holds one parsed script: scriptText is the source, operands holds the parsed commands in
	/// order, and actionId names the script in generated ONCE variable names.
	/// </summary>
	public class Action : Dialogue.IScriptCommand
	{
		protected string scriptText;
		protected ArrayList operands;
		protected string actionId;
		/// <summary>
		/// Leaves scriptText and operands unset; a subclass must set scriptText before reading
		/// tokens and fill operands before Run.
		/// </summary>
		protected Action(){
			location = 0;
			this.discardedTokens = new Stack();
		}
		/// <summary>
		/// Offset into scriptText of the next unread character; it only moves forward.
		/// </summary>
		int location;
		/// <summary>
		/// One lexical token: string tokens carry floatval -1 and numeric tokens carry an empty
		/// stringval.
		/// </summary>
		protected struct Token {
			public TokId id;
			public float floatval;
			public string stringval;
			public Token(TokId tok,string s) {
				id = tok;
				floatval = -1;
				stringval = s;
			}
			public Token(TokId tok,float num) {
				id = tok;
				floatval = num;
				stringval = "";
			}
			public override string ToString() {
				// Prints the string only when it is non-empty, and the number only when it is
				// above the -1 that string tokens carry.
				return id+(stringval != ""?" \""+stringval+"\"":"")+(floatval > -1?" "+floatval:"");
			}
		}
		
		/// <summary>
		/// IF and AND both map to If, the six comparison words to Cmp, and the four arithmetic
		/// words to Math.
		/// </summary>
		protected enum TokId
		{
			GoTo,
			End,
			Set,
			Clear,
			Math,
			If,
			Not,
			Seen,
			Cmp,
			Pct,
			Id,
			Card,
			Num,
			Once,
			Animate,
			Emotion,
			ChangeTalker,
			PassConversation,
			InvokeEvent,
			EventInvoked,
			Delayed,
			Comma,
			Error,
			Eof
		}
		
		/// <summary>
		/// Consumes one or more whitespace runs or // comments; a comment only counts when a
		/// newline ends it.
		/// </summary>
		static Regex reSpace = new Regex(@"\G(\s+|//.*\n)+",RegexOptions.IgnoreCase|RegexOptions.ExplicitCapture|RegexOptions.Compiled);
		/// <summary>
		/// Alternatives are tried left to right, so a word wins over the other forms and "50%"
		/// becomes a percentage rather than the number 50. Runs of commas collapse into one, and
		/// any other non-space run becomes an error. Examples: "#intro" gives card "intro", "-.5"
		/// fails number and matches number2.
		/// </summary>
		static Regex reNonSpace = new Regex(@"\G((?<name>[A-Z_]\w*\b)|(?<pct>\d+)\s*%|#\s*(?<card>\w+\b)|(?<number>[\-\+]?\d+(\.\d+)?)|(?<number2>[\-\+]?\.\d+)|(?<comma>,)(?:\s*,)*|(?<error>\S+))",RegexOptions.IgnoreCase|RegexOptions.ExplicitCapture|RegexOptions.Compiled);
		
		/// <summary>
		/// Assigning a token pushes it back; pushed tokens are returned before new text is read,
		/// last pushed first out.
		/// </summary>
		protected Token nextToken {
			get {
				if (discardedTokens.Count > 0) {
					return (Token) discardedTokens.Pop();
				}
				// Skip past any spaces
				Match spaceMatch = reSpace.Match(scriptText,location);
				if (spaceMatch.Success)
					location += spaceMatch.Length;
				
				// Got to the end OK, return Eof
				if (location >= scriptText.Length)
					return new Token(TokId.Eof,"");
				
				// Get next token, match will calculate groups until first match
				Match m = reNonSpace.Match(scriptText,location);
				// The space skip leaves a non-space character at location, and the error
				// alternative matches any such run, so a match here consumes one or more
				// characters.
				if (m.Success) {
					location += m.Length;
					if (m.Groups["name"].Success) {
						string v = m.Groups["name"].Value;
						// Keyword matching is case-sensitive even though the regex ignores case,
						// so only upper-case keywords are recognised, and "goto" comes back as an
						// Id.
						switch (String.Intern(v)) {
						case("GOTO"):
							return new Token(TokId.GoTo,v);
						case("END"):
							return new Token(TokId.End,v);
						case("NOT"):
							return new Token(TokId.Not,v);
						case("IF"):
						case("AND"):
							return new Token(TokId.If,v);
						case("SEEN"):
							return new Token(TokId.Seen,v);
						case("ONCE"):
							return new Token(TokId.Once,v);
						case("ANIMATE"):
							return new Token(TokId.Animate,v);
						case("EMOTION"):
							return new Token(TokId.Emotion,v);
						case("CHANGE_TALKER"):
							return new Token(TokId.ChangeTalker,v);
						case("PASS_CONVERSATION"):
							return new Token(TokId.PassConversation,v);
						case("INVOKE_EVENT"):
							return new Token(TokId.InvokeEvent,v);
						case("EVENT_INVOKED"):
							return new Token(TokId.EventInvoked,v);
						case("DELAYED"):
							return new Token(TokId.Delayed,v);
						case("NE"):
						case("LT"):
						case("GT"):
						case("LE"):
						case("GE"):
						case("EQ"):
							return new Token(TokId.Cmp,v);
						case("SET"):
							return new Token(TokId.Set,v);
						case("CLEAR"):
							return new Token(TokId.Clear,v);
						case("SUB"):
						case("MUL"):
						case("DIV"):
						case("ADD"):
							return new Token(TokId.Math,v);
						}
						// Any other word becomes an identifier token.
						return new Token(TokId.Id,v);
					}
					// The percentage is whole digits only; "30 %" gives 30.
					if (m.Groups["pct"].Success)
						return new Token(TokId.Pct,float.Parse(m.Groups["pct"].Value));
					if (m.Groups["card"].Success)
						return new Token(TokId.Card,m.Groups["card"].Value);
					// Invariant culture makes "1.5" read the same whatever the system locale.
					if (m.Groups["number"].Success)								
						return new Token(TokId.Num,float.Parse(m.Groups["number"].Value,NumberFormatInfo.InvariantInfo));
					if (m.Groups["number2"].Success)
						return new Token(TokId.Num,float.Parse(m.Groups["number2"].Value,NumberFormatInfo.InvariantInfo));
					if (m.Groups["comma"].Success)
						return new Token(TokId.Comma,m.Groups["comma"].Value);
					return new Token(TokId.Error,string.Format("Unrecognised character sequence: \"{0}\"",m.Groups["error"].Value));
				}
				
				// No symbol of any sort found return error
				return new Token(TokId.Error,string.Format("Unrecognised character sequence: \"{0}\"",scriptText.Substring(location)));
			}
			set 
			{
				// One-token lookahead: parsers read a token, and if it is not theirs, assign it
				// back here for the caller.
				discardedTokens.Push(value);
			}
		}
		
		private Stack discardedTokens;
		
		/// <summary>
		/// Parses the whole script during construction; actionId also seeds generated ONCE variable
		/// names.
		/// </summary>
		public Action(String textToParse, String i_ActionId) {
			scriptText = textToParse;
			location = 0;
			this.actionId = i_ActionId;
			discardedTokens = new Stack();
			ParseLines();
			StringBuilder builder = new StringBuilder();
			foreach (IScriptCommand command in operands)
			{
				builder.Append(command);
			}
		}
		/// <summary>
		/// Runs commands in order against the conversation. Null entries left by failed parses are
		/// skipped, and the first command that returns false stops the rest and makes Run return
		/// false.
		/// </summary>
		public bool Run(Conversation state) {	
			// Run script
			foreach (Dialogue.IScriptCommand command in operands) {
				if (command == null)
					continue;
				if (!command.Run(state))
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Construction already parses the text, so any tokenizer and syntax errors are logged
		/// before the explicit ParseLines call.
		/// </summary>
		public static void Test(String textToParse) {
			Action action = new Action(textToParse,"test");
			action.ParseLines();
		}
		
		// Script parsing functions
		protected void ParseLines() {
			// Each statement keyword dispatches to its parser, which consumes its operands and any
			// trailing IF/ONCE clauses. A failed statement adds null, while a tokenizer error or a
			// token that cannot start a statement stops parsing and keeps what was read so far.
			operands = new ArrayList();
			while (true) {
				Token tok = nextToken;
				switch (tok.id) {
				case TokId.GoTo:
					operands.Add(ParseGoTo(tok)); 
					break;
				case TokId.End:
					operands.Add(ParseEnd(tok)); 
					break;
				case TokId.Set:
					operands.Add(ParseSet(tok)); 
					break;
				case TokId.Animate:
					operands.Add(ParseAnimate(tok)); 
					break;
				case TokId.Emotion:
					operands.Add(ParseEmotion(tok)); 
					break;
				case TokId.ChangeTalker:
					operands.Add(ParseChangeTalker(tok)); 
					break;
				case TokId.PassConversation:
					operands.Add(ParsePassConversation(tok)); 
					break;
				case TokId.InvokeEvent:
					operands.Add(ParseInvokeEvent(tok)); 
					break;
				case TokId.Clear:
					operands.Add(ParseClear(tok)); 
					break;
				case TokId.Math:
					operands.Add(ParseMath(tok)); 
					break;
				case TokId.Error:
					Debug.LogError("Tokenizer error: "+tok.stringval); 
					return;
				case TokId.Eof:
					return;
				default:
					Debug.LogError("Unexpected token: "+tok); 
					return;
				}
			}
		}
		
		/// <summary>
		/// Reads the token after IF or AND and picks the predicate parser. command is the statement
		/// being guarded, or null from Condition, and only SEEN looks at it.
		/// </summary>
		protected IScriptCommand ParsePExpression(IScriptCommand command,Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Id:
				return ParsePFlag(command,tok);
			case TokId.Cmp:
				return ParsePCmp(command,tok);
			case TokId.Not:
				return ParsePNot(command,tok);
			case TokId.Pct:
				return ParsePPct(command,tok);
			case TokId.Seen:
				return ParsePSeen(command,tok);				
			case TokId.EventInvoked:
				return ParsePEventInvoked(command,tok);	
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: IF expression");
				return null;
			}
		}
		
		// Predicate parse functions
		protected IScriptCommand ParsePFlag(IScriptCommand command,Token initialToken) {
			// A bare identifier reads the same as "NE name, 0".
			return new P_CMP(initialToken.stringval,0.0f,"NE");
		}
		
		/// <summary>
		/// Syntax "CMP var, value", with CMP one of EQ, NE, LT, GT, LE, GE. A missing comma is only
		/// warned about, so "GT gold 10" still gives P_CMP("gold", 10, "GT"). A #card value uses
		/// the string overload, and an identifier value builds P_CMP_var.
		/// </summary>
		protected IScriptCommand ParsePCmp(IScriptCommand command,Token initialToken) {
			string cmp = initialToken.stringval;
			Token varName = nextToken;
			if (varName.id != TokId.Id) {
				Debug.LogError("Unexpected token: "+varName+" Syntax: "+cmp+" var_name, value");
				return null;
			}
			Token tok = nextToken;
			if (tok.id != TokId.Comma) {
				Debug.LogWarning("Comma missing. Syntax: "+cmp+" var_name, value");
			} else {
				tok = nextToken;
			}
			switch (tok.id) {
			case TokId.Num:
				return new P_CMP(varName.stringval,tok.floatval,cmp);
			case TokId.Card:
				return new P_CMP(varName.stringval,tok.stringval,cmp);
			case TokId.Id:
				return new P_CMP_var(varName.stringval,tok.stringval,cmp);
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: "+cmp+" var_name, value");
				return null;
			}
		}
		
		protected IScriptCommand ParsePNot(IScriptCommand command, Token initialToken) {
			// Recurses through ParsePExpression, so NOT takes any predicate, including another
			// NOT.
			IScriptCommand p1 = ParsePExpression(command, initialToken);
			// An unreadable inner predicate leaves the whole predicate unread, as without the NOT.
			return p1 == null ? null : new P_NOT(p1);
		}
		
		/// <summary>
		/// Syntax "N% [var]": "IF 30% roll" gives P_PCT(30, "roll"). Without an identifier the
		/// lookahead is pushed back and the variable is null.
		/// </summary>
		protected IScriptCommand ParsePPct(IScriptCommand command, Token initialToken) {
			string var = null;
			Token tok = nextToken;
			if (tok.id == TokId.Id)
				var = tok.stringval;
			else 
				nextToken = tok;
			return new P_PCT(initialToken.floatval,var);
		}
		
		// SEEN has to handle everything from a variable, to a parameter, to a card name
		protected IScriptCommand ParsePSeen(IScriptCommand command, Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Num:
				// This is to retain backwards compatibility
				Debug.LogWarning(string.Format("Missing # in SEEN command. Assuming SEEN #{0} instead of SEEN {0}",tok.floatval));
				// A number such as 12 becomes the card name "12", as if written #12.
				return new P_SEEN(tok.floatval.ToString());
				
			case TokId.Card:
				return new P_SEEN(tok.stringval);
				
			case TokId.Id:
				return new P_SEEN_var(tok.stringval);
				
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
				
			default:
				// With no operand, the lookahead goes back and the guarded command picks the
				// target. From ParseOptIf this is the command wrapped so far, so on a second
				// clause it is already a Cmd_IF or Cmd_ONCE wrapper rather than the GOTO.
				nextToken = tok;
				// If we already know the goto destination, check against that
				if ((command != null) && (command is Cmd_GOTO ))
					return new P_SEEN(((Cmd_GOTO)command).target);
				if ((command != null) && (command is Cmd_GOTO_var))
					return new P_SEEN_var(((Cmd_GOTO_var)command).varName);
				// Used when no GOTO is known, as in Condition where command is null.
				return new P_SEEN_var("CURRENT");
			}
		}
		
		/// <summary>
		/// Accepts "EVENT_INVOKED #name" or "EVENT_INVOKED var"; anything else yields null.
		/// </summary>
		protected IScriptCommand ParsePEventInvoked(IScriptCommand command, Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Card:
				return new P_EVENT_INVOKED(tok.stringval);				
			case TokId.Id:
				return new P_EVENT_INVOKED_var(tok.stringval);
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: IF EVENT_INVOKED #name or IF EVENT_INVOKED var_name");
				return null;
			}
		}
		
		// Command parse functions
		
		// handle the optional IF/ONCE clause at the end of the GOTO. If found it will wrap this in a Cmd_IF or Cmd_ONCE
		// command before returning
		protected IScriptCommand ParseOptIf(IScriptCommand command) {
			// Each IF/AND or ONCE wraps the result so far, so "GOTO #b IF x AND y" nests as
			// Cmd_IF(Cmd_IF(goto, x), y), with the last clause outermost.
			Token tok = nextToken;
			if (tok.id == TokId.If)
			{
				IScriptCommand predicate = ParsePExpression(command,tok);
				return ParseOptIf(new Cmd_IF(command,predicate));	// to allow multiple IF clauses (as AND) recursively call ourselves before returning
			} 
			else if (tok.id == TokId.Once)
			{
				tok = nextToken;
				string varName;
				if (tok.id == TokId.Id)
				{
					varName = tok.stringval;
				}
				else 
				{
					nextToken = tok;
					// The generated name joins actionId with the current tokenizer offset; for
					// example, actionId "intro" at offset 24 gives "%ONCE%intro.24".
					varName = "%ONCE%"+actionId+"."+location;			// make a lame unique variable name
				}
				return ParseOptIf(new Cmd_ONCE(command,varName));		// to allow multiple ONCE clauses (as AND) recursively call ourselves before returning
			}
			// Not a clause: push the token back so ParseLines reads it as the next statement.
			nextToken = tok;
			return command;
		}
		
		// GOTO parse function, generates Cmd_GOTO or Cmd_GOTO_var and then calls ParseOptIf to handle any IF/ONCE clause
		protected IScriptCommand ParseGoTo(Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Card:
				return ParseOptIf(new Cmd_GOTO(tok.stringval));				
			case TokId.Id:
				return ParseOptIf(new Cmd_GOTO_var(tok.stringval));
			// "GOTO 12" is read as Cmd_GOTO("12").
			case TokId.Num:
				// This is to retain backwards compatibility
				Debug.LogWarning(string.Format("Missing # in GOTO command. Assuming GOTO #{0} instead of GOTO {0}",tok.floatval));
				return ParseOptIf(new Cmd_GOTO(tok.floatval.ToString()));	
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: GOTO #card or GOTO var_name");
				return null;
			}
		}
		
		protected IScriptCommand ParseAnimate(Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Card:
				return ParseOptIf(new Cmd_ANIMATE(tok.stringval));
			case TokId.Id:
				return ParseOptIf(new Cmd_ANIMATE_var(tok.stringval));
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: ANIMATE #name or ANIMATE var_name");
				return null;
			}
		}
		
		protected IScriptCommand ParseEmotion(Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Card:
				return ParseOptIf(new Cmd_EMOTION(tok.stringval));				
			case TokId.Id:
				return ParseOptIf(new Cmd_EMOTION_var(tok.stringval));
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: EMOTION #name or EMOTION var_name");
				return null;
			}
		}
		
		protected IScriptCommand ParseChangeTalker(Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Card:
				return ParseOptIf(new Cmd_CHANGE_TALKER(tok.stringval));				
			case TokId.Id:
				return ParseOptIf(new Cmd_CHANGE_TALKER_var(tok.stringval));
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: CHANGE_TALKER #name or CHANGE_TALKER var_name");
				return null;
			}
		}
		
		protected IScriptCommand ParsePassConversation(Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Card:
				return ParseOptIf(new Cmd_PASS_CONVERSATION(tok.stringval));
			case TokId.Id:
				return ParseOptIf(new Cmd_PASS_CONVERSATION_var(tok.stringval));
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: PASS_CONVERSATION #name or PASS_CONVERSATION var_name");
				return null;
			}
		}
		
		/// <summary>
		/// Syntax "INVOKE_EVENT #name [DELAYED]". DELAYED is looked for right after the name and
		/// before any IF/ONCE clause; any other token there is pushed back.
		/// </summary>
		protected IScriptCommand ParseInvokeEvent(Token initialToken) {
			Token tok = nextToken;
			Token tok2 = nextToken;
			bool isDelayed = false;
			if (tok2.id == TokId.Delayed) {
				isDelayed = true;
			} else {
				nextToken = tok2;
			}
			switch (tok.id) {
			case TokId.Card:
				return ParseOptIf(new Cmd_INVOKE_EVENT(tok.stringval, isDelayed));				
			case TokId.Id:
				return ParseOptIf(new Cmd_INVOKE_EVENT_var(tok.stringval, isDelayed));
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: ANIMATE #name or ANIMATE var_name");
				return null;
			}
		}
		
		protected IScriptCommand ParseEnd(Token initialToken) {
			// END takes no operand, only optional clauses, e.g. "END IF done".
			return ParseOptIf(new Cmd_END());
		}
		
		protected IScriptCommand ParseMath(Token initialToken) {
			Token varName = nextToken;
			if (varName.id != TokId.Id) {
				Debug.LogError("Unexpected token: "+varName+" Syntax: ADD var_name, value");
				return null;
			}
			
			Token tok = nextToken;
			if (tok.id != TokId.Comma) {
				Debug.LogWarning("Comma missing. Syntax: ADD var_name, value");
			} else {
				tok = nextToken;
			}
			switch (tok.id) {
			case TokId.Num:
				// Every numeric form becomes a Cmd_ADD with two numbers: ADD 5 gives 1 and 5, SUB
				// 5 gives 1 and -5, MUL 3 gives 3 and 0, DIV 4 gives 0.25 and 0. DIV 0 passes
				// positive infinity, since float division does not throw.
				switch (String.Intern(initialToken.stringval)) {
				case "ADD":
					return ParseOptIf(new Cmd_ADD(varName.stringval,1.0f,tok.floatval));
				case "SUB":
					return ParseOptIf(new Cmd_ADD(varName.stringval,1.0f,-tok.floatval));
				case "MUL":
					return ParseOptIf(new Cmd_ADD(varName.stringval,tok.floatval,0.0f));
				case "DIV":
					return ParseOptIf(new Cmd_ADD(varName.stringval,1.0f/tok.floatval,0.0f));
				}	
				//cannot happen;
				Debug.LogError("Internal error");
				return null;
			
			case TokId.Id:
				// A variable operand passes the operator word through to Cmd_ADD_var.
				return ParseOptIf(new Cmd_ADD_var(varName.stringval,tok.stringval,initialToken.stringval));
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: "+initialToken.stringval+" var_name, value");
				return null;
			}
		}
		
		protected IScriptCommand ParseClear(Token initialToken) {
			Token tok = nextToken;
			switch (tok.id) {
			case TokId.Id:
				// CLEAR var is stored as setting the variable to 0.
				return ParseOptIf(new Cmd_SET(tok.stringval,0.0f));				
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+tok.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+tok+" Syntax: CLEAR var_name");
				return null;
			}
		}
		/// <summary>
		/// "SET var" alone sets 1; "SET var, value" takes a number, a #card string or another
		/// variable.
		/// </summary>
		protected IScriptCommand ParseSet(Token initialToken) {
			Token varName = nextToken;
			string v = "";
			switch (varName.id) {
			case TokId.Id:
				v = varName.stringval;
				break;
			case TokId.Error:
				Debug.LogError("Tokenizer error: "+varName.stringval);
				return null;
			default:
				Debug.LogError("Unexpected token: "+varName+" Syntax: CLEAR var_name");
				return null;
			}
			
			varName = nextToken;
			if (varName.id != TokId.Comma) {
				// Without a comma the lookahead is pushed back, so "SET x 5" becomes SET x to 1.
				// The stray 5 then reaches ParseLines as an unexpected token, which ends the
				// parse.
				nextToken = varName;
				return ParseOptIf(new Cmd_SET(v,1.0f));
			}
			varName = nextToken;
			switch (varName.id) {
				case TokId.Id:
					return ParseOptIf(new Cmd_SET_var(v,varName.stringval));					
				case TokId.Num:
					return ParseOptIf(new Cmd_SET(v,varName.floatval));					
				case TokId.Card:
					return ParseOptIf(new Cmd_SET(v,varName.stringval));					
				case TokId.Error:
					Debug.LogError("Tokenizer error: "+varName.stringval);
					return null;
				default:
					Debug.LogError("Unexpected token: "+varName+" Syntax: CLEAR var_name");
					return null;
			}
		}
	}
}
