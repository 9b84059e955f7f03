// A plain stand-in for the game engine's legacy animation.
namespace UnityEngine
{
	public class Animation : Behaviour { internal static void StepAll(float dt) { } }
}
