// A plain stand-in for the game engine's rendering: it keeps the data and draws nothing.
namespace UnityEngine
{
	public class Camera : Behaviour { internal static void RenderAll() { } }
	public class Renderer : Component { }
	public class Light : Behaviour { }
	public class GUIElement : Behaviour { }
	public class GUIText : GUIElement { }
	public class GUITexture : GUIElement { }
	public class ParticleEmitter : Component { }
	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }
	public static class QualitySettings { public static QualityLevel currentLevel; }
}
