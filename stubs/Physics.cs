// A plain stand-in for the game engine's physics.
namespace UnityEngine
{
	public class Collider : Component { }
	public class Rigidbody : Component { }
	public static class Physics { internal static void Simulate(float dt) { } }
}
