// A plain stand-in for the game engine's old immediate-mode GUI.
namespace UnityEngine
{
	public class GUIBehaviour : MonoBehaviour
	{
		internal static void Pass() { }
		internal static void QueueKey(KeyCode k) { }
		internal static void QueueChar(char c) { }
	}
}
