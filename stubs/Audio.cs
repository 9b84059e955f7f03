// A plain stand-in for the game engine's audio.
namespace UnityEngine
{
	public class AudioSource : Behaviour { internal static void StepAll(float dt) { } }
	public static class AudioListener { public static float volume = 1; }
}
