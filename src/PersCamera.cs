using UnityEngine;
using System.Collections;

[AddComponentMenu ("Camera/Camera")]
public class PersCamera : MonoBehaviour
{
	///// PROPERTIES /////
	public enum TrackingState
	{
		Free,
		Tracking,
		MovingTo,
	}
	private const float trackingSpeed = 1.0f;
	
	// To enable spring effect, this controls how fast it accelerates towards its destination
	private const float kSpringAmt = 1.8f;
	private const float kDampAmt = 0.6f;
	// Speed of scroll
	private const float kScrollSpeed = 1.5f;
	// How close to edge of screen the mouse has to be to scroll
	private const float kMouseBorderSize = 5.0f;
	// How many radians per second the camera is rotated
	public const float kOrbitSpeed = 1.0f;
	// How fast the zoom changes (+/-%) when the player uses the keyboard
	private const float kZoomSpeed = 1.8f;
	// Max distance from target point before tracking state is set to free
	private const float kStopTrackingDistance = 1.0f;
	// Tracking state
	public TrackingState trackingState;
	private Vector3 targetPosition;
	public Transform targetObject;
	// The target (center) that the camera should be looking at
	private Vector3 m_CenterView;
	private Vector3 speed;
	private Vector3 targetSpeed;

	///// Zoom /////
	// If false, ignore all input related to zoom
	public bool canZoom;
	// Current and target zoom
	// Zoom amount: higher == farther away,
	public float zoom;
	public float targetZoom;
	// Used in calculation of zoom acceleration
	private float zoomSpeed;
	// Amount of zoom from terrain when tracking the player
	private float terrainZoom;
	// Max and min zoom, within which zooming will be allowed
	public float maxZoom;
	public float minZoom;
	// If true, ignore all input, use targetZoom, should be set true when
	// ZoomTo is called, and set false when targetZoom has been reached.
	private bool canZoomOverride;
	// Tilt at the two limits of how far the camera can zoom
	// These can be up to 90 degrees in either direction
	public float tiltAtMaxZoom;
	public float tiltAtMinZoom;
	
	// Direction the camera is pointing
	// 0 is 'north', and increases in the clockwise direction around
	// the center of the screen.
	// Changes in this are not smoothed at all
	public float angle;
	
	// If false, ignore all input related to rotation
	public bool canRotate;
	// If false, ignore all input related to scrolling and tracking
	public bool canTrack;
	public bool followGroundHeight;
	// Bounds, inside of which the camera should stay
	public Vector3 minBounds;
	public Vector3 maxBounds;

	///// Controller-input specific (where updates occur each frame)
	private bool m_MoveUp = false;
	private bool m_MoveDown = false;
	private bool m_MoveLeft = false;
	private bool m_MoveRight = false;

	private bool m_ZoomIn = false;
	private bool m_ZoomOut = false;
	
	private bool m_OrbitCW = false;
	private bool m_OrbitCCW = false;

	// Original camera field of view (use to reset to)
	float originalFov;
	

	///// ACCESSORS /////
	public Vector3 centerView {
		get { return m_CenterView; }
	}

	public void MoveUp()
	{
		m_MoveUp = true;
	}

	public void MoveDown()
	{
		m_MoveDown = true;
	}

	public void MoveLeft()
	{
		m_MoveLeft = true;
	}

	public void MoveRight()
	{
		m_MoveRight = true;
	}

	public void ZoomIn()
	{
		m_ZoomIn = true;
	}
	
	public void ZoomOut()
	{
		m_ZoomOut = true;
	}
	
	public void OrbitCW()
	{
		m_OrbitCW = true;
	}
	
	public void OrbitCCW()
	{
		m_OrbitCCW = true;
	}


	///// METHODS /////
	public void Awake()
	{
		// Sets the static instance; if more than one is loaded, the last to wake is kept.
		get = this;
	}
	
	//***********************
	//Input Handling Methods*
	//***********************
	///// Camera will immediately move to a location then 'stop'.
	/// Still can be controlled by the user freely
	public void CutTo(Vector3 position)
	{
		CutTo(position, zoom);
	}
	
	///// Camera will center at that world position
	public void CutTo(Vector3 position, float _zoom)
	{
		m_CenterView = position;
		zoom = _zoom;
		
		// Remove momentum
		speed = targetSpeed = Vector3.zero;
		
		Place(); // Used to define position
	}

	///// Begins moving and focussing the center of the view in to
	/// the center of the object
	/// for GameObjects with no renderer, this defaults back to the more basic MoveTo(Transform) version
	public void MoveTo(GameObject obj){
		if(obj.renderer){
			MoveTo(obj.renderer.bounds.center);
		}else{		
			MoveTo(obj.transform.position);
		}
	}

	///// Begins moving the camera to the position
	public void MoveTo(Vector3 position)
	{
		targetPosition = position;
		targetObject = null;
		trackingState = TrackingState.MovingTo;
	}

	///// Follows an object, until the user attempts to move with the keyboard or mouse.
	/// Then, becomes free
	public void FollowObject(GameObject obj)
	{
		targetObject = obj.transform;
		trackingState = TrackingState.Tracking;
	}

	///// Forcibly zooms the camera to the specified zoom level
	public void ZoomTo(float zoomLevel)
	{
		targetZoom = zoomLevel;
		canZoomOverride = true;
	}

	public void OnConversationEvent(object sender, ConversationEventArgs arg)
	{
		Behaviour letterboxer = (Behaviour)GetComponent(typeof(Letterboxer));
		switch(arg.type)
		{
			case ConversationEventArgs.Type.playing:
			// Returning to play re-enables this component and restores the field of view saved in
			// Start.
			enabled = true;
			camera.fov = originalFov;
			if(letterboxer) letterboxer.enabled = false;
			break;
			
			case ConversationEventArgs.Type.talking:
			// Disabling the component stops Update and FixedUpdate, so during dialogue the camera
			// is no longer placed or clamped by this script.
			enabled = false;
			if(letterboxer) letterboxer.enabled = true;
			break;
			
			case ConversationEventArgs.Type.cutscene:
			enabled = false;
			if(letterboxer) letterboxer.enabled = true;
			break;
		}
	}

	// called after loading
	private void AddToManager()
	{
		if(targetObject != null && trackingState == TrackingState.Tracking)
		{
			CutTo(targetObject.position);
		}
	}

	private void Start()
	{
		// Center view is the world-space point at the center of the viewport
		Ray viewCenterRay = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		Plane plane = new Plane(new Vector3(0, -1, 0), new Vector3(0, 0, 0)); // XZ plane, with normal pointed -Y (Because Gaming)
		float distance;
		if (plane.Raycast(viewCenterRay, out distance))
		{
			// Intersect ray with plane
			m_CenterView = viewCenterRay.origin + (viewCenterRay.direction * distance);
		}
		else
		{
			// Assume the center of the screen outside of the 'world'
			m_CenterView = transform.position;
			m_CenterView.y = 0; // Intersect with Y=0
		}
		
		// Keep constant zoom for the transformation, as auto 
		// dynamic zoom takes place through targetZoom.
		Vector3 transUp = transform.TransformDirection(Vector3.up);
		// Angle is in radians, taken from the heading of the camera's up vector in the XZ plane,
		// and it feeds the same AxisAngle rotations used for scrolling.
		angle = Mathf.Atan2(transUp.x, transUp.z);
		targetZoom = zoom;
		
		// Subscribes to conversation events; there is no matching unsubscribe here.
		ConversationManager.get.ConversationEvent += new ConversationEventHandler(OnConversationEvent);
		originalFov = camera.fov;

	}
	
	private void ClearMoveFlags()
	{
		// Controller input
		m_OrbitCCW = false;
		m_OrbitCW = false;
		m_ZoomOut = false;
		m_ZoomIn = false;
		m_MoveRight = false;
		m_MoveLeft = false;
		m_MoveDown = false;
		m_MoveUp = false;
	}

	private Vector3 GetForwardVector()
	{
		// Get zoom percent from min to max value
		float zp = (zoom - minZoom) / (maxZoom - minZoom);

		// Find angle difference given the current percent
		zp = Mathf.Lerp(tiltAtMinZoom, tiltAtMaxZoom, zp);

		// Rotate tilt about the X axis
		Vector3 forwardVector = Quaternion.AxisAngle(Vector3.right, zp * Mathf.Deg2Rad) * Vector3.forward;

		// Rotate forward vector about the Y axis
		Quaternion rotationAngle = Quaternion.AxisAngle(Vector3.up, angle);
		return rotationAngle * forwardVector;
	}


	/// <summary>
	/// Places the camera to point at the target (defined by m_CenterView)
	/// Sets the position using the current zoom and angle
	/// </summary>
	private void Place()
	{
		// Determine target based on angle

		Vector3 forwardVector = GetForwardVector();

		// Distance from view to camera
		float fov = Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad);
		// Distance rises with zoom and falls with a wider field of view, and terrainZoom is added
		// on top.
		Vector3 camPos = m_CenterView - (forwardVector * (zoom / fov + terrainZoom));
		
		// Now give the camera the correct height based on terrain heights
		// Slightly moved up to ensure it is above the terrain
		Vector3 origin = camPos + new Vector3(0, 100, 0);
		RaycastHit hit;
		 // layer mask 3 is the SceneObjects layer
		if (Physics.Raycast(origin, Vector3.down, out hit, 100, 1 << 3))
		{
			camPos = hit.point + Vector3.up;
			transform.position = camPos;
			transform.rotation = Quaternion.LookRotation(m_CenterView - camPos, Vector3.up);
		}
		else
		{
			transform.position = camPos;
			transform.rotation = Quaternion.LookRotation(forwardVector, Vector3.up); // Up
		}
	}

	private void SnapToView(Ray r, ref Vector3 movePos, ref Vector3 moveNeg)
	{
		Plane plane = new Plane(new Vector3(0, -1, 0), new Vector3(0, 0, 0));
		// Get position (distance)
		float distance;
		if (plane.Raycast(r, out distance))
		{
			//Ignore if too far away
			if(distance > camera.farClipPlane) {
				// Corners whose ray meets the plane beyond the far clip plane add nothing, so a
				// steep tilt looking towards the horizon does not drag the centre.
				return;
			}
			
			// Calc world point
			Vector3 pos = r.origin + (r.direction * distance);

			// Check bounds
			if (pos.x > maxBounds.x)
			{
				// Each corner only raises the stored overflow, so after all four rays movePos and
				// moveNeg hold the largest spill past each side.
				moveNeg.x = Mathf.Max(pos.x - maxBounds.x, moveNeg.x);
			}
			if (pos.x < minBounds.x)
			{
				movePos.x = Mathf.Max(minBounds.x - pos.x, movePos.x);
			}
			if (pos.z > maxBounds.z)
			{
				moveNeg.z = Mathf.Max(pos.z - maxBounds.z, moveNeg.z);
			}
			if (pos.z < minBounds.z)
			{
				movePos.z = Mathf.Max(minBounds.z - pos.z, movePos.z);
			}
		}
	}
	
	private void SnapCenter()
	{
		// Loop through each corner, adjuting positive and negative
		Vector3 movePos = Vector3.zero;
		Vector3 moveNeg = Vector3.zero;
		// The camera is placed first so the corner rays below use the current zoom and angle
		// rather than last frame's transform.
		Place(); // Used to define camera position
		// Top right
		SnapToView(camera.ViewportPointToRay(new Vector3(1, 1, 0)), ref movePos, ref moveNeg);

		// Top left
		SnapToView(camera.ViewportPointToRay(new Vector3(0, 1, 0)), ref movePos, ref moveNeg);

		// Bottom right
		SnapToView(camera.ViewportPointToRay(new Vector3(1, 0, 0)), ref movePos, ref moveNeg);

		// Bottom Left
		SnapToView(camera.ViewportPointToRay(new Vector3(0, 0, 0)), ref movePos, ref moveNeg);

		// Calculate required position
		Vector3 correction = Vector3.zero;
		if (movePos.x > 0)
		{
			if (moveNeg.x > 0)
			{
				// Both sides of the view spill past opposite bounds, so the centre moves by half
				// the difference and the overflow is split evenly. Example: 4 over the min edge
				// and 2 over the max edge gives a shift of +1.
				correction.x = (movePos.x - moveNeg.x) / 2;
			}
			else
			{
				correction.x = movePos.x;
			}
		}
		else if (moveNeg.x > 0)
		{
			correction.x = -moveNeg.x;
		}

		if (movePos.z > 0)
		{
			if (moveNeg.z > 0)
			{
				correction.z = (movePos.z - moveNeg.z) / 2;
			}
			else
			{
				correction.z = movePos.z;
			}
		}
		else if (moveNeg.z > 0)
		{
			correction.z = -moveNeg.z;
		}

		// Apply corrections (ensure that it doesn't have the corner of the screen outside and inside an edge)
		Vector3 center = (minBounds + maxBounds) * 0.5f;
		// The four checks keep a correction from carrying the view centre across the bounds
		// midpoint; if it would overshoot, the centre stops at the midpoint instead, which keeps a
		// view wider than the bounds centred.
		if (m_CenterView.x > center.x && m_CenterView.x + correction.x < center.x)
		{
			correction.x = center.x - m_CenterView.x;
		}
		if (m_CenterView.x < center.x && m_CenterView.x + correction.x > center.x)
		{
			correction.x = center.x - m_CenterView.x;
		}

		if (m_CenterView.z > center.z && m_CenterView.z + correction.z < center.z)
		{
			correction.z = center.z - m_CenterView.z;
		}
		if (m_CenterView.z < center.z && m_CenterView.z + correction.z > center.z)
		{
			correction.z = center.z - m_CenterView.z;
		}

		// Shift
		m_CenterView.x += correction.x;
		m_CenterView.z += correction.z;
	}

	private void FixedUpdate()
	{
		if (targetObject != null)
		{
			targetPosition = targetObject.position;
		}

		switch (trackingState)
		{
			case TrackingState.Tracking:
				// Set target position and speed should be normal to viewing plane (ie. view from top-down), and length proportional to zoom
				targetSpeed = (targetPosition - m_CenterView) / zoom;
				break;

			case TrackingState.MovingTo:
				targetSpeed = (targetPosition - m_CenterView) / zoom;
				// This compares the squared zoom-scaled offset, so the stopping distance grows
				// with zoom. Example: at zoom 10 the move ends once the centre is within 10 units
				// of the target.
				if (Vector3.SqrMagnitude(targetSpeed) < kStopTrackingDistance)
				{
					trackingState = TrackingState.Free;
					targetObject = null;
				}
				break;

			case TrackingState.Free:
				// Get user input for speed
				if (canTrack)
				{
					// Keyboard & controller
					Vector3 input = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));


					// Mouse edges
					Vector3 mousePos = Input.mousePosition;
					// Input at the screen edge or from a flag overrides the axis value with full
					// speed; right and up are checked last, so they win when both sides are
					// active.
					if(!(mousePos.x > kMouseBorderSize) || m_MoveLeft){
						input.x  = -1;
					}
					if(!(mousePos.x < camera.pixelWidth - kMouseBorderSize) || m_MoveRight){
						input.x = 1;
					}
					if(!(mousePos.y > kMouseBorderSize) || m_MoveDown){
						input.z = -1;
					}
					if(!(mousePos.y < camera.pixelHeight - kMouseBorderSize) || m_MoveUp){
						input.z = 1;
					}
					
					// Direction should be aligned with X being left for the player (regardless what camera angle is), and Z being up.
					// Adusted to be normal to the viewing angle
					targetSpeed = Quaternion.AxisAngle(Vector3.up, angle) * (input * kScrollSpeed);
				}
				break;
		}

		if (canRotate)
		{
			float orbit = Input.GetAxis("Orbit");

			if (m_OrbitCCW)
			{
				orbit = -1.0f;
			}

			if (m_OrbitCW)
			{
				orbit = 1.0f;
			}

			angle += orbit * kOrbitSpeed * Time.deltaTime;
		}

		// Adjust target zoom
		if (canZoom && !canZoomOverride)
		{
			float zoomDelta = Input.GetAxis("Zoom");

			if (m_ZoomIn)
			{
				zoomDelta = -1;
			}

			if (m_ZoomOut)
			{
				zoomDelta = 1;
			}

			// Target zoom is scaled from the current zoom, so steps are proportional. Example:
			// zoom 10 with zoomDelta 1 gives 28 before clamping, and with -1 gives -8, which the
			// clamp raises to minZoom.
			targetZoom = zoom * (1 + (zoomDelta * kZoomSpeed));

			targetZoom = Mathf.Clamp(targetZoom, minZoom, maxZoom);
		}
		
		if(followGroundHeight){
			// distance from the bottom of the screen at the player height,
			float screenHeight = Vector3.Magnitude(PersPlayer.get.transform.position - m_CenterView) / Mathf.Tan(camera.fieldOfView * Mathf.Deg2Rad);
			// Eases terrainZoom towards the player's distance from the view centre divided by
			// tan(fov), at a rate of 3.6 per second.
			terrainZoom = Mathf.Lerp( terrainZoom, screenHeight, kZoomSpeed * Time.deltaTime * 2);
		}
		
		
		///// Integrate: Apply positions:
		zoomSpeed = (zoomSpeed * kDampAmt) + ((targetZoom - zoom) * kZoomSpeed);
		zoom += zoomSpeed * Time.deltaTime;

		// The forced zoom from ZoomTo ends once zoom is within 1 unit of the target; until then
		// player zoom input is ignored.
		if (canZoomOverride && Mathf.Abs(targetZoom - zoom) < 1.0f)
		{
			canZoomOverride = false;
		}

		// Integrate: Move position the centerview
		speed = targetSpeed;
		// Movement is multiplied by zoom, so at wide zoom the same input covers more ground;
		// tracking speeds are divided by zoom, which cancels this out.
		m_CenterView += zoom * speed * Time.deltaTime;
	}

	private void Update()
	{
		// Event though movement/rotation occur in FixedUpdate, camera calculations (eg. for mouse movement edges)
		// can be put here, as it should render smoothly.

		SnapCenter(); // Determines position and angle
		Place(); // Position and look at

		ClearMoveFlags();
	}

	private void OnDrawGizmosSelected()
	{
		// Draw boundaries if applicable
		Vector3 center = new Vector3(((maxBounds.x - minBounds.x) / 2) + minBounds.x, ((maxBounds.y - minBounds.y) / 2) + minBounds.y, ((maxBounds.z - minBounds.z) / 2) + minBounds.z);
		Vector3 size = new Vector3(maxBounds.x - minBounds.x, maxBounds.y - minBounds.y, maxBounds.z - minBounds.z);
		Color oldColor = Gizmos.color;
		Gizmos.color = Color.white;

		Gizmos.DrawWireCube(center, size);
		Gizmos.color = oldColor;
	}
	
	/// <summary>
	/// Causes the screen to fade out to black over 2 seconds.
	/// </summary>
	public void FadeOut()
	{
		FadeOut(2f, new Color(0f, 0f, 0f, 0f));
	}

	/// <summary>
	/// Causes the screen to fade out to black over x seconds.
	/// </summary>
	/// <param name="fadeTime">Number of seconds for screen to fade.</param>
	public void FadeOut(float fadeTime)
	{
		FadeOut(fadeTime, new Color(0f, 0f, 0f, 0f));
	}

	/// <summary>
	/// Causes the screen to fade out to a given color over 2 seconds.
	/// </summary>
	/// <param name="fadeColor">Color to fade to.</param>
	public void FadeOut(Color fadeColor)
	{
		FadeOut(2f, fadeColor);
	}

	/// <summary>
	/// Causes the screen to fade out to a given color over x seconds
	/// </summary>
	/// <param name="fadeTime">Number of seconds for screen to fade.</param>
	/// <param name="fadeColor">Color to fade to.</param>
	public void FadeOut(float fadeTime, Color fadeColor)
	{
		// A zero fade time becomes 1 second so the coroutine never divides by zero.
		this.fadeTime = fadeTime == 0 ? 1 : fadeTime;//avoiding divide by zero
		this.fadeColor = fadeColor;
		// Both fade coroutines are stopped before starting one, so fades never overlap; alpha
		// continues from its current value.
		StopCoroutine("AUXFadeOut");
		StopCoroutine("AUXFadeIn");
		StartCoroutine("AUXFadeOut");
	}

	/// <summary>
	/// Causes the screen to fade in from black over 2 seconds.
	/// </summary>
	public void FadeIn()
	{
		FadeIn(2f);
	}

	/// <summary>
    /// Causes the screen to fade in from from whatever color it currently is over x seconds.
    /// </summary>
    /// <param name="fadeTime">Number of seconds for screen to fade.</param>
	public void FadeIn(float fadeTime)
	{
		// FadeIn keeps the given time as is, so a zero here still divides by zero in AUXFadeIn.
		this.fadeTime = fadeTime;
		StopCoroutine("AUXFadeOut");
		StopCoroutine("AUXFadeIn");
		StartCoroutine("AUXFadeIn");
	}

	private void OnPostRender()
	{
		if (drawFade)
		{
			GL.PushMatrix();
			GL.LoadIdentity();
			GL.LoadPixelMatrix();
			sidebar.SetPass(0);
			float w, h;
			
			// The fade colour's alpha is replaced by the animated alpha, so only its RGB values
			// matter.
			Color col = new Color(fadeColor.r, fadeColor.g, fadeColor.b, alpha);
			GL.Color(col);
			
			w = Screen.width;
			h = Screen.height;
			GL.Begin(GL.QUADS);
			GL.Vertex3(0, h, 1);
			GL.Vertex3(w, h, 1);
			GL.Vertex3(w, 0, 1);
			GL.Vertex3(0, 0, 1);
			GL.Vertex3(w, 0, 1);
			GL.Vertex3(w, h, 1);
			GL.Vertex3(0, h, 1);
			GL.Vertex3(0, 0, 1);
			GL.End();
			GL.PopMatrix();
		}
	}

	IEnumerator AUXFadeIn()
	{
		while (alpha > 0)
		{
			alpha = Mathf.Max(alpha - (Time.deltaTime / fadeTime), 0f);
			yield return 0;
		}
		// Drawing stops only once alpha reaches 0.
		drawFade = false;
	}

	IEnumerator AUXFadeOut()
	{
		drawFade = true;
		while (alpha < 1)
		{
			alpha = Mathf.Min(alpha + (Time.deltaTime / fadeTime), 1f);
			yield return 0;
		}
	}

	public static PersCamera get;
	private float fadeTime = 2f;
	private Color fadeColor = new Color(0f, 0f, 0f, 0f);
	// Draws the fade quad in its vertex colour, alpha blended over everything.
	private Material sidebar = new Material("Shader \"\" { SubShader { Pass { ZWrite Off ZTest Always Cull Off Fog { Mode Off } Blend SrcAlpha OneMinusSrcAlpha BindChannels { Bind \"vertex\", vertex Bind \"color\", color } } } }");
	private float alpha;
	private bool drawFade;
}
