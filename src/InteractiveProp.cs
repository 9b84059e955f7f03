/*
 * Makes a scene object usable from the in-game GUI by adding itself to IngameGUI.interactiveProps.
 * The Simulated mouse methods are meant to be called in enter, over, exit order; they pulse the
 * renderers' colour while hovered and restore it afterwards. Activate sets an optional global
 * conversation variable and then fires an optional mission event.
 */
using System;
using UnityEngine;
using System.Collections;

public class InteractiveProp : MonoBehaviour {
	
	bool[]	colorDirection;

	private ArrayList originalColors;

	private float height = 0;

	public string signal = "signal";
	public string helpText = "";

	public string setVariable = "";
	
	/// <summary>
	/// Screen point of the spot height units above the object's pivot, projected through
	/// Camera.main.
	/// </summary>
	public Vector3 labelPosition {
		get {
			Camera c = Camera.main;
			Vector3 pos = transform.position;
			Vector3 offset = new Vector3(0f, height, 0f);
			
			return c.WorldToScreenPoint(pos + offset);
		}
	}

	private void Awake() {
		height = Utilities.GetRendererBounds(gameObject).size.y;
		
	}
	
	private void Start() {
		IngameGUI.interactiveProps.Add(this);
	}

	public void Activate() {
		// Set any variables first, in case they're relied on by the event system
		
		if (setVariable != "") {
			// Names get a g_ prefix, so doorOpen becomes g_doorOpen. The field itself is
			// rewritten, so later calls find it already prefixed.
			if (!setVariable.StartsWith("g_")) {
				setVariable = "g_" + setVariable;
			}
			ConversationManager.get.globalVariables[setVariable] = 1.0f;
		}
		
		if (signal != "") MissionManager.get.FireMissionEvent(signal);
	}

	public void SimulatedOnMouseEnter() {
		// Snapshots each renderer's colour in GetComponentsInChildren order. The other mouse
		// methods find a renderer's slot with Array.IndexOf on a fresh array, so the renderer set
		// must not change while hovered.
		originalColors = new ArrayList();
		
		Component[] allRenderers = GetComponentsInChildren(typeof(Renderer));
		Renderer renderer;
		
		foreach (Component r in allRenderers) {
			renderer = (Renderer)r;
			originalColors.Add(renderer.material.GetColor("_Color"));
		}
		
		// All entries start false, so the first pulse step dims.
		colorDirection = new bool[allRenderers.Length];
	}

	public void SimulatedOnMouseOver() {
		
		Component[] allRenderers = GetComponentsInChildren(typeof(Renderer));
		
		if (MissionManager.gameMode == GameMode.PLAYING) {
			Renderer renderer;
			
			foreach (Component r in allRenderers) {
				renderer = (Renderer)r;
				Color color = renderer.material.GetColor("_Color");
				float value = color.g;
				
				// Green and blue move together at pulseSpeed per second and bounce between 0.5 and
				// 1, while red is held at 1. For example, at 0.98 rising with a step of 0.05 the
				// value reaches 1.03, is clamped to 1, and the direction flips to falling.
				value += Time.deltaTime * Utilities.pulseSpeed * (colorDirection[Array.IndexOf(allRenderers, renderer)] ? 1 : -1);
				if (value > 1.0f) {
					value = 1.0f;
					colorDirection[Array.IndexOf(allRenderers, renderer)] = false;
				} else if (value < 0.5f) {
					value = 0.5f;
					colorDirection[Array.IndexOf(allRenderers, renderer)] = true;
				}
				
				color = new Color(1f, value, value, color.a);
				
				renderer.material.SetColor("_Color", color);
			}	
		} else {
			Renderer renderer;
			
			foreach (Component r in allRenderers) {
				renderer = (Renderer)r;
				// Outside PLAYING mode the pulse colour is dropped and the snapshot restored.
				renderer.material.SetColor("_Color", (Color)originalColors[Array.IndexOf(allRenderers, renderer)]);
			}	
		}
	}

	public void SimulatedOnMouseExit() {
		Component[] allRenderers = GetComponentsInChildren(typeof(Renderer));
		Renderer renderer;
		
		foreach (Component r in allRenderers) {
			renderer = (Renderer)r;
			renderer.material.SetColor("_Color", (Color)originalColors[Array.IndexOf(allRenderers, renderer)]);
		}
	}

}
