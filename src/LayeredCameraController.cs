/*
 * Switches the LayeredCamera on this object according to conversation events. It is turned off
 * during normal play and turned on with dialogue or cutscene distances while talking or in a
 * cutscene.
 */
using UnityEngine;

internal class LayeredCameraController : MonoBehaviour {

	public float	dialogueFocusDist;
	public float	dialogueMidDist;
	public float	dialogueFarDist;
	public float	cutsceneFocusDist;
	public float	cutsceneMidDist;
	public float	cutsceneFarDist;

	/// <summary>
	/// Indexed by quality level 0 to 5; for example, at level 0 a dialogue focus distance of 10
	/// becomes 7.
	/// </summary>
	private float[] qualityDistanceModifier = new float[] {0.7f,.8f,.9f,1f,1.2f,1.5f};
	
	void Start() {
		ConversationManager.get.ConversationEvent += OnConversationEvent;
	}
	
	public void OnConversationEvent(object sender, ConversationEventArgs arg) {
		LayeredCamera layerScr = (LayeredCamera)GetComponent(typeof(LayeredCamera));
		float adjust = qualityDistanceModifier[(int)QualitySettings.currentLevel];
		
		switch (arg.type) {
		case ConversationEventArgs.Type.playing:
			layerScr.enabled = false;
			break;
		case ConversationEventArgs.Type.talking:
			layerScr.focusDistance = dialogueFocusDist * adjust;
			layerScr.midDistance = dialogueMidDist * adjust;
			layerScr.farDistance = dialogueFarDist * adjust;
			layerScr.enabled = true;
			break;
		case ConversationEventArgs.Type.cutscene:
			layerScr.focusDistance = cutsceneFocusDist * adjust;
			layerScr.midDistance = cutsceneMidDist * adjust;
			layerScr.farDistance = cutsceneFarDist * adjust;
			layerScr.enabled = true;
			break;
		}
	}
}
