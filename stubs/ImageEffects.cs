// Stands in for the outside image-effect helpers the scripts call (TelnovioGlowEffect,
// CubeLightRenderer): nothing is drawn. ShadowRenderer sets the shadow camera on the view it casts into.
namespace UnityEngine
{
	public static class ImageEffects
	{
		public static void DrawGrid(int xSize, int ySize) { }
	}

	public static class ShadowBlurEffect
	{
		public static void DownSample4x(RenderTexture source, Rect sourceRect, RenderTexture dest, Rect destRect) { }
		public static void FourTapCone(RenderTexture source, Rect sourceRect, RenderTexture dest, Rect destRect) { }
	}

	public static class ShadowRenderer
	{
		/// The shadow camera takes the view camera's pose and a projection sheared along the light's
		/// slope per unit of height, so that what it renders lands where its shadow falls.
		public static void SetupMatrix(Rect area, Camera shadowCamera, Camera viewCamera, float slopeU, float slopeV)
		{
			if (!shadowCamera || !viewCamera) return;
			shadowCamera.transform.position = viewCamera.transform.position;
			shadowCamera.transform.rotation = viewCamera.transform.rotation;
			Matrix4x4 shear = Matrix4x4.identity;
			shear[0, 2] = slopeU;
			shear[1, 2] = slopeV;
			shadowCamera.projectionMatrix = viewCamera.projectionMatrix * shear;
		}
	}

	/// Stands in for an outside layered depth-of-field camera component: it keeps its distances.
	public class LayeredCamera : MonoBehaviour
	{
		public float focusDistance;
		public float midDistance;
		public float farDistance;
	}

	/// Stands in for an outside editor helper: the object selected in the editor, none in a game.
	public static class SelectionHack
	{
		public static Object activeObject;
	}
}
