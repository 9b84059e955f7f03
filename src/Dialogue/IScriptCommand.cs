namespace Dialogue
{
	/// <summary>
	/// IScriptCommand interface.
	/// </summary>
public interface IScriptCommand
{
	/// <summary>
	/// Acts on the given conversation state. The meaning of the returned bool is left to each
	/// implementation.
	/// </summary>
	bool Run (Conversation state);
}
}
