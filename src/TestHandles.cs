/*
 * Edits an array of points in the scene with immediate-mode handles. CheckMonoHandle passes the
 * component's points and local-to-world matrix to DoEditPoints. DoEditPoints draws every point,
 * toggles the point nearest the mouse on mouse-up, and while anything is selected puts a
 * translation gizmo at the selection centre. DoTranslationHandle tries a free handle and then
 * three axis sliders, stopping at the first that takes the event. Handle state lives in a static
 * table keyed by a hash of identifying arguments, so it persists across events and is shared by
 * every instance. The static hot field routes drags only to the handle that won mouse-down.
 */
using UnityEngine;
using System.Collections;

public class TestHandles : MonoBehaviour 
{	
    public bool retVal;
    /// <summary>
    /// Local-space positions; DoEditPoints writes moved points back into this array through its ref
    /// parameter.
    /// </summary>
    public Vector3[] points;
	
	/// <summary>
	/// basePosition is the handle's world position at mouse-down and anchors the constrained drag;
	/// isActive is what mouse-down and mouse-up report.
	/// </summary>
	private class SliderHandleState
	{
		public Vector3 basePosition;
		public bool isActive = false;
	}
	
	/// <summary>
	/// cursor is the gizmo position in point space, and oldCursor is the cursor at the last applied
	/// drag, so their difference is the new movement. selected holds one boxed bool per point.
	/// </summary>
	private class EditPointsState
	{
		public Vector3 cursor = Vector3.zero;
		public Vector3 oldCursor = Vector3.zero;
		public System.Collections.ArrayList selected = new System.Collections.ArrayList();
	}

	bool CheckMonoHandle(Event e)
	{
		return DoEditPoints (e, ref points, transform.localToWorldMatrix);
		
	}
	
	
	/// <summary>
	/// Keyed by the int from CalcHashCode, so two argument lists with the same combined hash share
	/// one state object.
	/// </summary>
	private static System.Collections.Hashtable cache = new System.Collections.Hashtable();
	/// <summary>
	/// Only one handle state is hot at a time; drags are routed to the state that won the
	/// mouse-down until its mouse-up.
	/// </summary>
	private static object hot = null;
	
	/// <summary>
	/// The type is not part of the key, so each caller needs distinct arguments. The first request
	/// creates the object with its parameterless constructor.
	/// </summary>
	private static object GetState (System.Type t, params object[] arr)
	{
		int hash = CalcHashCode(arr);
		if (cache[hash] == null)
			cache[hash] = System.Activator.CreateInstance(t);
		return cache[hash];
	}
	/// <summary>
	/// Folds hashes left to right as hash*37 + h: hashes 1 then 2 give (0*37+1)*37+2 = 39. Overflow
	/// wraps, and a null element throws.
	/// </summary>
	private static int CalcHashCode (params object[] arr)
	{
		int hash = 0;
		foreach (object obj in arr)
			hash = (hash * 37) + obj.GetHashCode();
		return hash;
	}
	
	static float CalcHandleSize (Vector3 pos, Camera camera)
	{
		// Depth along the camera's forward axis, divided by pixel height and scaled by 100, keeps
		// handles at a steady screen size. For example, depth 5 and 500 pixels gives 1 unit. The
		// clamp keeps the size positive at or behind the camera plane.
		float dist = Vector3.Dot(pos - camera.transform.position, camera.transform.TransformDirection(new Vector3(0, 0, 1)));
		return Mathf.Max (0.0001f, dist / camera.pixelHeight) * 100;
	}
	static bool DoSliderHandle (Event e, ref Vector3 pos, Vector3 direction, CapStyle style, Matrix4x4 worldTransform)
	{
		// Direction is part of the key, so the three axis sliders keep separate states.
		SliderHandleState state = (SliderHandleState) GetState(typeof(SliderHandleState), "Slider", direction);
		Vector3 basePos = worldTransform.MultiplyPoint(pos);
		float handleSize = CalcHandleSize(basePos, Camera.current);
		Vector3 dirVec = worldTransform.MultiplyVector(direction);
		Vector3 outerPos = basePos + dirVec * handleSize;
		
		switch (e.type)
		{
			case EventType.mouseDown:
				// Either the shaft or the cap at its tip counts as hit when the distance is below
				// 10.
				if (Handles.HitLine(basePos, outerPos, e.mouseRay) < 10 || Handles.HitCap(style, outerPos, dirVec, handleSize * 0.2f, e.mouseRay) < 10)
				{	
					hot = state;
					state.basePosition = basePos;
					state.isActive = true;
				} 
				else 
				{
					state.isActive = false;
				} 
				return state.isActive;
			case EventType.mouseDrag:
			{
				// Returning false lets DoTranslationHandle go on to the next handle.
				if (hot != state)
					return false; // not interested

				// The offset is measured along the world axis from the mouse-down anchor and is
				// then applied along the local direction.
				float offset = Handles.CalcLinearConstrainedTranslation (e.lastMouseRay, e.mouseRay, dirVec, state.basePosition);
				pos += direction * offset;
				return true;
			}
			case EventType.mouseUp:
				if (hot == state)
					hot = null;
				return state.isActive;
			case EventType.repaint:
			{
				Color original = Handles.color;
				// The colour is restored so the next handle draws in its own colour.
				if (hot == state)
					Handles.color = Color.yellow;
				Handles.DrawLine(basePos, outerPos);
				Handles.DrawCap(style, outerPos, dirVec, handleSize * 0.2f);
				Handles.color = original;
				
				return false;
			}

			default: return false;
		}
	}	
	
	
	static bool DoFreeHandle (Event e, ref Vector3 pos, CapStyle style, Matrix4x4 worldTransform)
	{
		// One fixed key, so every free handle shares this state.
		SliderHandleState state = (SliderHandleState) GetState(typeof(SliderHandleState), "Free");
		Vector3 basePos = worldTransform.MultiplyPoint(pos);
		float handleSize = CalcHandleSize(basePos, Camera.current);
		
		switch (e.type)
		{
			case EventType.mouseDown:
				if (Handles.HitCap(style, basePos, Vector3.zero, handleSize * 0.2f, e.mouseRay) < 10)
				{	
					hot = state;
					state.isActive = true;
				} 
				else 
				{
					state.isActive = false;
				} 
				return state.isActive;
			case EventType.mouseDrag:
			{
				if (hot != state)
					return false; // not interested

				Camera current = Camera.current;
				// Projects to screen, adds the pixel mouse delta while keeping depth z,
				// unprojects, then maps back into point space.
				Vector3 cameraPoint = current.WorldToScreenPoint(basePos);
				Vector3 newPosition = current.ScreenToWorldPoint((Vector3)e.delta + cameraPoint);
				pos = worldTransform.inverse.MultiplyPoint(newPosition);
				return true;
			}
			case EventType.mouseUp:
				if (hot == state)
					hot = null;
				return state.isActive;
			case EventType.repaint:
			{
				Color original = Handles.color;
				if (hot == state)
					Handles.color = Color.yellow;
				Handles.DrawCap(style, basePos, Vector3.zero, handleSize * 0.3f);
				Handles.color = original;

				return false;
			}

			default: return false;
		}
	}
	
	static bool DoTranslationHandle (Event e, ref Vector3 pos, Matrix4x4 pointsToWorldTransform)
	{
		Color color = Handles.color;
		
		Handles.color = Color.grey;
		// The colour is set before each call because the handle draws with Handles.color. The
		// first handle returning true ends the chain, so on mouse-down later handles are not
		// hit-tested.
		if (DoFreeHandle (e, ref pos, CapStyle.Square, pointsToWorldTransform))
		{
			Handles.color = color;
			return true;
		}
		Handles.color = Color.red;
		if (DoSliderHandle (e, ref pos, Vector3.right, CapStyle.Arrow, pointsToWorldTransform))
		{
			Handles.color = color;
			return true;
		}
		Handles.color = Color.green;
		if (DoSliderHandle (e, ref pos, Vector3.up, CapStyle.Arrow, pointsToWorldTransform))
		{
			Handles.color = color;
			return true;
		}
		Handles.color = Color.blue;
		if (DoSliderHandle (e, ref pos, Vector3.forward, CapStyle.Arrow, pointsToWorldTransform))
		{
			Handles.color = color;
			return true;
		}			
		
		Handles.color = color;
		return false;
	}
	
	/// <summary>
	/// Returns true when the event is consumed. An empty array returns before any state is touched.
	/// </summary>
	public static bool DoEditPoints(Event e, ref Vector3[] points, Matrix4x4 pointsToWorldTransform)
	{
		if (points.Length == 0)
		{
			return false;
		}
		
		EditPointsState state = (EditPointsState) GetState(typeof(EditPointsState), "EditPoints");
		
		bool selectionPresent = false;
		// Reflects the selection left by earlier events.
		for (int i = 0; i < state.selected.Count; i++)
		{
			if ((bool)state.selected[i])
			{
				selectionPresent = true;
			}
		}
		
		// Grows the list to cover new points but never shrinks it; loops only read up to
		// points.Length.
		for (int i = state.selected.Count; i < points.Length; i++){
			state.selected.Add(false);
		}
		
		// While the gizmo takes events, point picking below is skipped.
		if (selectionPresent && DoTranslationHandle(e, ref state.cursor, pointsToWorldTransform))
		{
			if (e.type == EventType.MouseDrag)
			{
				for (int i = 0; i  < points.Length; i++){
					if ((bool)state.selected[i])
					{
						// Cursor moving from (0,0,0) to (0.5,0,0) shifts each selected point by
						// 0.5 in x; updating oldCursor makes the next drag add only new movement.
						points[i] += state.cursor-state.oldCursor;
					}
				}
				
				state.oldCursor = state.cursor;	
			}
			
			return true;
		}
		
		switch (e.type)
		{
			case EventType.mouseUp:
			{
				int idx = 0;
				int nearestIdx = -1;
				float nearest = float.PositiveInfinity;
				foreach (var point in points)
				{
					Vector3 screenPos = Camera.current.WorldToScreenPoint(pointsToWorldTransform.MultiplyPoint(point));
					// The Vector2 cast drops depth, so distance is measured in screen pixels only.
					float distance = Vector3.SqrMagnitude((Vector2)screenPos - e.mousePosition);	
					if (nearest > distance)
					{
						nearestIdx = idx;
						nearest = distance;
					}
					
					// Exact comparison: Shift combined with another modifier still clears the
					// selection.
					if (e.modifiers != Modifiers.Shift && e.modifiers != Modifiers.Command)
					{	
						state.selected[idx] = false;
					}
					idx++;
				}
					
				// A plain click leaves only the nearest point selected; Shift or Command toggles
				// it within the existing selection.
				state.selected[nearestIdx] = !(bool)state.selected[nearestIdx];
				
				Vector3 centerPoint = FindPointSelectionCenter(points, state.selected);
				// Both are reset to the centre so the next drag starts from a zero delta.
				state.oldCursor = state.cursor = centerPoint;
				return true;
			}
			
			// Consuming mouse-down lets the matching mouse-up pick a point.
			case EventType.mouseDown: return true;
			
			case EventType.repaint:
			{
				int idx = 0;
				foreach (var p in points)
				{
					Handles.color = ((bool)state.selected[idx])?Color.white:Color.black;
					idx++;
					Handles.DrawPoint(pointsToWorldTransform.MultiplyPoint(p));
				}
				return false;
			}

			
			default: return false;
		
		}
	}
	
	
	/// <summary>
	/// Returns the centre of the selected points' bounding box, not their average: x values 0, 1
	/// and 4 give 2. With nothing selected it returns the zero vector.
	/// </summary>
	static Vector3 FindPointSelectionCenter(Vector3[] points, System.Collections.ArrayList selection)
	{
		Bounds b = new Bounds();
		bool foundFirst = false;
		
		for (int i = 0; i < points.Length; i++){
			if ((bool)selection[i])
			{
				if (foundFirst)
				{
					b.Encapsulate(points[i]);
				}
				else
				{
					// Starting from the first point avoids the default bounds pulling in the
					// origin.
					b = new Bounds(points[i], Vector3.zero);
					foundFirst = true;
				}
				
			}
			
		}
		return b.center;
	}
}
