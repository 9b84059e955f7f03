/*
 * Holds shared game constants and static helpers: vector rounding and 2D line geometry, bounds and
 * hierarchy searches over GameObjects, text formatting for names and HTML, one-line keyboard
 * entry, path trimming and resource loading. Many geometry helpers rest on GetRendererBounds,
 * which merges the bounds gathered by the recursive GetRenderers walk. The head-switching methods
 * combine GetObjectByTag with GetRenderers to toggle renderers. Several methods read game
 * singletons such as MissionLoader.get, ConversationManager.get, NPCManager.get and
 * PersPlayer.get, so those objects must exist when the methods are called.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
/// <summary>
/// Utitlites class that stores all the general definitions, that can be seen from the outside of the game.
/// </summary>
public static class Utilities
{
	/// <summary>
	/// Unity layer indices, which run from 0 to 31; to build a LayerMask from one, shift 1 left by
	/// the value, so groundLayer becomes 1 &lt;&lt; 8 = 256.
	/// </summary>
	public const int defaultLayer           = 0;
	public const int transparentFXLayer     = 1;
	public const int waterLayer             = 4;
	public const int groundLayer	        = 8;
	public const int buildingLayer          = 9;
	public const int hideInDialogueLayer    = 10;
	public const int pathFindingLayer       = 11;
	public const int propLayer    			= 12;
	public const int npcLayer      	        = 13;
	public const int detailLayer            = 14;
	public const int carLayer    			= 15;

	public const float maxLevel = 6.0f;
	public const float maxTrust = 5.0f;
	/// <summary>
	/// Trust spans -5 to 5, while alignment below spans 0 to 10.
	/// </summary>
	public const float minTrust = - 5.0f;

	public const float maxAlignment = 10.0f;
	public const float minAlignment = 0.0f;
	public const float trustToAlignmentRatio = 0.1f;	// How much the trust is clipped into alignment

	public const float walkPresision = 0.2f;
	public const float pulseSpeed = 0.5f;

	public const float soundInterval = 0.2f;
	public const float soundLerp = 0.7f;
    public const float maxMovementSoundRange = 10;

    public const float minSoundRange = 25;
	public const float maxSoundRange = 30;

	public const int maxQuotes = 5;
	public const int maxSelectedQuotes = 3;
	public const int maxNameLength = 36;

    
	public static System.DateTime expirationDate;	// date of expiration for the demo demonstration
	public static string profileDirectory; 	// Profile Directory
    
	/// <summary>
	/// In the editor dataPath ends in the project's Assets folder, so the code cuts the last
	/// separator and everything after it; "/proj/Assets" has its last '/' at index 5 and becomes
	/// "/proj". In a build, dataPath is returned unchanged.
	/// </summary>
	public static string topDirectory 
	{
		get {
	        if (Application.isEditor) {
				return Application.dataPath.Remove(Application.dataPath.LastIndexOfAny("\\/".ToCharArray()),
								   					 Application.dataPath.Length - Application.dataPath.LastIndexOfAny("\\/".ToCharArray()));
			} else {
				return Application.dataPath;
			} 
		}
	}
    
	/// <summary>
	/// Rounds each component separately through the float overload below.
	/// </summary>
	public static Vector3 Round(Vector3 v, int nrOfDecimals) 
	{
		
		Vector3 roundedVector = new Vector3(Utilities.Round(v.x, nrOfDecimals),
				Utilities.Round(v.y, nrOfDecimals),
				Utilities.Round(v.z, nrOfDecimals));
		
		return roundedVector;
	}
    
	public static float Round(float f, int nrOfDecimals)
	{
		// Math.Round rounds midpoints to the even neighbour by default, so Round(0.125f, 2) gives
		// 0.12 rather than 0.13.
		return (float) System.Math.Round((double) f, nrOfDecimals);
	}
    
	public static float Magnitude(Vector2 vector)
	{
		return Mathf.Sqrt(vector.x * vector.x + vector.y * vector.y);
	}
    
	public static bool LineIntersection(Vector2 A, Vector2 B, Vector2 C, Vector2 D)
	{	
		Vector2 intersection = new Vector2();
		return LineIntersection(A, B, C, D, ref intersection);
	}
    
	public static bool LineIntersection(Vector2 A, Vector2 B, Vector2 C, Vector2 D, ref Vector2 intersection)
	{
		// Where's the intersections?
		// ---------------------------------------------
		// Some really sick maths...
		float ua = ((A.y - C.y) * (D.x - C.x) - (A.x - C.x) * (D.y -C.y));		 
		// ub is the cross product of the two segment directions and acts as the shared
		// denominator; ua and u are the numerators for the positions along AB and CD.
		float ub = ((B.x - A.x) * (D.y - C.y) - (B.y - A.y) * (D.x - C.x));		 
		float u = ((A.y - C.y) * (B.x - A.x) - (A.x - C.x) * (B.y - A.y));		 
		
		// A zero denominator means the segments are parallel or one of them has zero length, and
		// that case is reported as no intersection.
		if(ub != 0)
		{
			float Ua = ua / ub;
			float Ub = u / ub;
			// The strict bounds mean that touching at an endpoint does not count. For A(0,0),
			// B(2,2), C(0,2), D(2,0) the values are ua=-4, ub=-8 and u=-4, so Ua=Ub=0.5 and the
			// intersection is (1,1).
			if(Ua > 0 && Ua < 1 && Ub > 0 && Ub < 1)
			{
				// We've got an intersection
				intersection = A + Ua * (B - A);
				
				return true;
			}
		}
		return false;
	}
    
	public static bool IsPointInside(Vector3 point, GameObject[] gameObjects)
	{
		foreach (GameObject go in gameObjects)
		{
			// Returns on the first object that contains the point; an empty array gives false.
			if (IsPointInside(point, go))
				return true;
		}
		return false;
	}
    
	public static bool IsPointInside(Vector3 point, GameObject go)
	{
		Bounds b = Utilities.GetRendererBounds(go);
		// The test is inclusive on every face. An object with no renderers yields zero-size bounds
		// at the origin, so only the origin itself can match.
		return (point.x >= b.min.x && point.x <= b.max.x && 
		point.y >= b.min.y && point.y <= b.max.y && 
		point.z >= b.min.z && point.z <= b.max.z);		
	}	
	
	public static float GetDistanceFromPointToLine(Vector3 point, Vector3 lineA, Vector3 lineB)
	{
		Vector3 s = Vector3.Cross(point - lineA, lineB - lineA);
		// The cross product's magnitude equals the parallelogram area; dividing by the base length
		// gives the perpendicular distance to the infinite line through lineA and lineB, not to
		// the segment.
		return s.magnitude / (lineB - lineA).magnitude;
	}
	
	public static Vector3 Get2DCornerClosestToLine(Vector3 lineA, Vector3 lineB, Bounds bounds)
	{
		// The four corners are the bounds' horizontal corners projected onto y = 0. The line
		// points keep their own heights, so the distances below are measured in 3D.
		Vector3 c1 = new Vector3(bounds.center.x, 0, bounds.center.z) + new Vector3(bounds.extents.x, 0, bounds.extents.z);
		Vector3 c2 = new Vector3(bounds.center.x, 0, bounds.center.z) + new Vector3(-bounds.extents.x, 0, bounds.extents.z);
		Vector3 c3 = new Vector3(bounds.center.x, 0, bounds.center.z) + new Vector3(bounds.extents.x, 0, -bounds.extents.z);
		Vector3 c4 = new Vector3(bounds.center.x, 0, bounds.center.z) + new Vector3(-bounds.extents.x, 0, -bounds.extents.z);
		
		float d1 = GetDistanceFromPointToLine(c1, lineA, lineB);
		float d2 = GetDistanceFromPointToLine(c2, lineA, lineB);
		float d3 = GetDistanceFromPointToLine(c3, lineA, lineB);
		float d4 = GetDistanceFromPointToLine(c4, lineA, lineB);
		
		float smallest = Mathf.Min(Mathf.Min(d1, d2), Mathf.Min(d3, d4));
		
		// On ties the earlier corner wins, in the order c1, c2, c3, c4.
		if(d1 == smallest)
			return c1;
		else if(d2 == smallest)
			return c2;
		else if(d3 == smallest)
			return c3;
		else
			return c4;
	}
	
	public static Vector3 Get2DCornerClosestToPoint(Vector3 point, Bounds bounds)
	{
		Vector3 c1 = new Vector3(bounds.center.x, 0, bounds.center.z) + new Vector3(bounds.extents.x, 0, bounds.extents.z);
		Vector3 c2 = new Vector3(bounds.center.x, 0, bounds.center.z) + new Vector3(-bounds.extents.x, 0, bounds.extents.z);
		Vector3 c3 = new Vector3(bounds.center.x, 0, bounds.center.z) + new Vector3(bounds.extents.x, 0, -bounds.extents.z);
		Vector3 c4 = new Vector3(bounds.center.x, 0, bounds.center.z) + new Vector3(-bounds.extents.x, 0, -bounds.extents.z);
		
		// The point keeps its y value, so its height is included in these distances to corners at
		// y = 0.
		float d1 = (point - c1).magnitude;
		float d2 = (point - c2).magnitude;
		float d3 = (point - c3).magnitude;
		float d4 = (point - c4).magnitude;
		
		float smallest = Mathf.Min(Mathf.Min(d1, d2), Mathf.Min(d3, d4));
		
		if(d1 == smallest)
			return c1;
		else if(d2 == smallest)
			return c2;
		else if(d3 == smallest)
			return c3;
		else
			return c4;
	}
	
	public static Vector3 DragPointOut2D(GameObject go, Vector3 point, float distance)
	{
		Bounds b = GetRendererBounds(go);
		Vector3 direction = point - b.center;
		// Each horizontal axis moves by the full distance away from the bounds centre, and y is
		// left alone. With the centre at the origin, point (1,5,-2) and distance 0.5, the result
		// is (1.5,5,-2.5); a component exactly at the centre moves in the negative direction.
		Vector3 addition = new Vector3(distance*((direction.x>0) ? 1 : -1), 0, distance*((direction.z>0) ? 1 : -1));

		point += addition;				

		return point;
	}
    

	/**
	 * Check to see whether the given name if aleready prepended by the "g_" identifier.
	 * In case it is, just lowercase the name to avoid typo sensitivity.
	 */
	public static string FormatVarName( string var )
	{
		// The "g_" check is case-sensitive and runs before lowercasing, so "G_x" still gets
		// prefixed. With an NPC named Guard, "Mood" becomes "g_guard_mood".
		if( var.StartsWith("g_") == false && ConversationManager.get != null)
		{
			var = "g_" + ConversationManager.get.npc.name + "_" + var;
		}
		var = var.ToLower();
		
		return var;
	}

	public static Bounds GetRendererBounds(GameObject go)
	{
		ArrayList renderers = Utilities.GetRenderers(go);
		Bounds bounds = new Bounds();
		if (renderers.Count > 0)
		{
			// Starting from the first renderer's bounds rather than the default Bounds keeps the
			// origin out of the merged box.
			bounds = ((Renderer)renderers[0]).bounds;
			for (int i = 1; i < renderers.Count; i++)
			{
				bounds.Encapsulate(((Renderer)renderers[i]).bounds);
			}
			
		}
		else
		{
			// With no renderers the returned bounds are zero-sized at the world origin.
			Debug.Log("Object " + go.name + " dosn't have any renderers attached", go);
		}
		
		return bounds;
	}
	
	public static Bounds GetMeshBounds(GameObject go)
	{
		Component[] meshes = go.GetComponentsInChildren(typeof(MeshFilter));

		// Unlike GetRendererBounds, this starts from a zero box at the origin, so the result
		// always contains the origin. The mesh bounds are in each mesh's local space.
		Bounds bounds = new Bounds();
		foreach (MeshFilter mf in meshes)
		{
			bounds.Encapsulate(mf.mesh.bounds);
			
		}
		return bounds;
	}
	
	public static ArrayList GetRenderers(GameObject go)
	{
		ArrayList renderers = new ArrayList();
		AUXGetRenderers(go.transform, ref renderers);
		return renderers;
	}
	
	private static void AUXGetRenderers(Transform t, ref ArrayList renderers)
	{
		// Depth-first and pre-order, so each parent's renderer is listed before those of its
		// children.
		if (t.renderer != null)
			renderers.Add(t.renderer);
		foreach (Transform child in t)
			AUXGetRenderers(child, ref renderers);
	}
	
	public static GameObject GetMasterMover(GameObject root)
	{
		GameObject result = null;
		AUXGetMasterMover(root.transform, ref result);
		return result;
	}

	private static void AUXGetMasterMover(Transform root, ref GameObject result)
	{
		// The search stops going deeper at a match but still visits sibling branches, and a later
		// match overwrites result. The result is null when no object has the name.
		if (root.gameObject.name == "MasterMover1")
		{
			result = root.gameObject;
		}
		else
		{
			foreach (Transform child in root)
				AUXGetMasterMover(child, ref result);
		}
	}
	
	public static Transform FindTransformByName(Transform t, string n)
	{
		// Returns the first match in depth-first pre-order, or null; `if (c)` uses Unity's null
		// check on the returned object.
		if (t.gameObject.name == n)
		{
			return t;
		}
		else
		{
			foreach (Transform child in t)
			{
				Transform c = FindTransformByName(child, n);
				if (c)
					return c;
			}
			return null;
		}
	}
	
	public static GameObject FindGameObjectByName(GameObject go, string n)
	{
		if (go.name == n)
		{
			return go;
		}
		else
		{
			foreach (Transform child in go.transform)
			{
				GameObject c = FindGameObjectByName(child.gameObject, n);
				if (c)
					return c;
			}
			return null;
		}
	}
	
	public static GameObject GetObjectByTag(GameObject root, string tag)
	{
		GameObject result = null;
		AUXGetObjectByTag(root.transform, tag, ref result);
		return result;
	}

	private static void AUXGetObjectByTag(Transform root, string tag, ref GameObject go)
	{
		// Keeps the first tagged object found and only warns on later ones. Nothing below a tagged
		// object is searched.
		if (root.gameObject.tag == tag)
		{
			if (go == null)
			{
				go = root.gameObject;
			}
			else
			{
				Debug.LogWarning("Multible objects with tag: " + tag + " found in hierachy");
			}
		}
		else
		{
			foreach (Transform child in root)
				AUXGetObjectByTag(child, tag, ref go);
		}
	}
	
	public static Component GetComponentByObjectName(GameObject gameObject, string name, System.Type type)
	{
		// Returns the first component of the given type on the object or its children whose own
		// GameObject has the given name, or null.
		Component[] components = gameObject.GetComponentsInChildren(type);
		foreach (Component c in components)
		{
			if (c.gameObject.name == name)
				return c;
		}
		return null;
	}
	
	public static bool IsCharacterProp(Transform t, ref CharacterProp cp)
	{
		// Walks from t up through its parents until a CharacterProp is found. On false, cp is left
		// null, or unchanged if t was null from the start.
		while (t != null)
		{
			cp = (t.gameObject.GetComponent(typeof(CharacterProp)) as CharacterProp);
			if (cp != null)
				return true;
			t = t.parent;
		}
		return false;
	}
	
	public static void DrawWireCube(Bounds bounds, Vector3 position, Vector3 direction)
	{
		// Draw bounding box
		Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, direction);
		// Places the gizmo at position and rotates it so that local forward points along
		// direction; the box is raised by half its height so it rests on position.
		Matrix4x4 m = Matrix4x4.TRS(position, rotation, Vector3.one);
		Gizmos.matrix = m;
		Gizmos.DrawWireCube(Vector3.zero + Vector3.up*bounds.extents.y, bounds.size);
		// Resets to identity so later gizmo calls are not drawn in this transformed space.
		Gizmos.matrix = Matrix4x4.identity;				
	}

	public static void SaveGame()
	{
		// currentSave must be set first because the save path below is built from it.
		MissionLoader.get.currentSave = MissionLoader.get.currentMissionInfo.title + " "+Local.STR["Completed"];
		
		string saveFile = profileDirectory+"/"+MissionLoader.get.currentProfile.profileName+"/"+MissionLoader.get.currentSave;
		// GetDirectoryName returns only the last path segment, so the profile receives the save
		// name, not a folder path.
		MissionLoader.get.currentProfile.SaveProfile(GetDirectoryName(saveFile));
		ConversationManager.get.SaveState(saveFile);
	}
	
	public static Alignment GetCAAlignment(string npcName)
	{
		foreach (ConversationAgent ca in NPCManager.get.GetConversationAgents())
		{
			// The comparison ignores case. NEUTRAL is returned when no agent matches.
			if (ca.npcName.ToLower() == npcName.ToLower())
				return ca.alignment;
		}
		return Alignment.NEUTRAL;
	}
	
	//////////////////////// NEW METODES
	#region newMethods
	public static Vector3 GetZeroPosition(this Vector3 point)
	{
		// An extension method that flattens a point onto y = 0; it works on a copy of the Vector3.
		point.y = 0;
		return point;
	}
    
    //get player distance from a given point
    public static float DistanceToPlayer2D(Transform t)
    {
        // A horizontal distance: both positions are flattened to y = 0, so height differences are
        // ignored.
        return (Utilities.GetZeroPosition(PersPlayer.get.transform.position) - 
                Utilities.GetZeroPosition(t.position)).magnitude;
    }
	
    /*
 * Formatting HTML
 */
 
	public static string FormatHTMLText( string text )
	{
		int hashCode; 
		string formattedText = "";

		// Insert playername
		text = InsertPlayerName(text);
	
		// Player names are inserted first so that their characters are escaped too. Each character
		// is matched by the hash code of its one-character string; a match is replaced by its HTML
		// entity, and any other character is copied unchanged.
		for( int i = 0 ; i < text.Length; i++ )
		{
            hashCode = text.Substring(i,1).GetHashCode();
			switch( hashCode )
			{
			case 230: // æ
				formattedText += "&aelig;";
				continue;
			case 229: // å
				formattedText += "&aring;";
				continue;
			case 198: // Æ
				formattedText += "&AElig;";
				continue;
			case 197: // Å
				formattedText += "&Aring;";
				continue;
			case 248: // ø
				formattedText += "&oslash;";
				continue;
			case 216: // Ø
				formattedText += "&Oslash;";
				continue;
			}
			// Normal ANSI chars
			formattedText += text.Substring(i,1);
		}	
		return formattedText;
	}
	
	public static string InsertPlayerName(string text)
	{
		// "*name*" is replaced first; this cannot clash with "*fullname*", because "*fullname*"
		// does not contain "*name*" as a substring.
		text = text.Replace("*name*", PersPlayer.get.firstname);
		text = text.Replace("*fullname*", PersPlayer.get.firstname +" "+PersPlayer.get.lastname);
		return text;
	}
	#endregion
	
	public static void SwitchToLowPolyHeads()
	{
		// Only NPCs that have a LOW_HEAD change: their high head and facial renderers are hidden
		// and the low head is shown.
		foreach (NPC npc in NPCManager.get.GetConversationAgents())
		{
			GameObject highHead = GetObjectByTag(npc.gameObject, "HIGH_HEAD");
			GameObject lowHead = GetObjectByTag(npc.gameObject, "LOW_HEAD");
			GameObject facial = GetObjectByTag(npc.gameObject, "FACIAL");
			
			if (lowHead)
			{
				if (highHead != null)
				{
					foreach (Renderer r in GetRenderers(highHead))
					{
						r.enabled = false;
					}
				}
				
				if (facial != null)
				{
					foreach (Renderer r in GetRenderers(facial))
					{
						r.enabled = false;
					}
				}
				
				if (lowHead != null)
				{
					foreach (Renderer r in GetRenderers(lowHead))
					{
						r.enabled = true;
					}
				}
			}
		}
	}
	
	
	public static void SwitchToHighPolyHeads()
	{
		// The reverse of SwitchToLowPolyHeads: only NPCs that have a HIGH_HEAD change, hiding the
		// low head and showing the high head and facial renderers.
		foreach (NPC npc in NPCManager.get.GetConversationAgents())
		{
			GameObject highHead = GetObjectByTag(npc.gameObject, "HIGH_HEAD");
			GameObject lowHead = GetObjectByTag(npc.gameObject, "LOW_HEAD");
			GameObject facial = GetObjectByTag(npc.gameObject, "FACIAL");
			
			if (highHead != null)
			{
				if (lowHead != null)
				{
					foreach (Renderer r in GetRenderers(lowHead))
					{
						r.enabled = false;
					}
				}
				
				if (highHead != null)
				{
					foreach (Renderer r in GetRenderers(highHead))
					{
						r.enabled = true;
					}
				}
				
				if (facial != null)
				{
					foreach (Renderer r in GetRenderers(facial))
					{
						r.enabled = true;
					}
				}
			}
		}
	}
	
	// Takes out filename from a path. If you pass it something that has no path, 
	// it just returns the whatever you passed in
	public static string GetFilename(string path)
	{
		// GetDirectoryName actually returns the last path segment; the extension is then cut at
		// the last dot, so "a/b/save.xml" becomes "save.xml" and then "save".
		path = GetDirectoryName(path);
		
		if(path.LastIndexOf(".") != -1)
			path = path.Substring(0, path.LastIndexOf("."));
		
		return path;
	}
	
	public static string GetDirectoryName(string path)
	{
		path = path.Replace("\\", "/");
		// Backslashes are normalized first. With no '/', LastIndexOf gives -1 and the whole string
		// is kept.
		path = path.Substring(path.LastIndexOf("/")+1, path.Length - path.LastIndexOf("/") - 1);
		return path;
	}
	
	public static bool GetKeyboardInput(ref string s, int maxLength)
	{
		return GetKeyboardInput(ref s, maxLength, false);
	}
	
	public static bool GetKeyboardInput(ref string s, int maxLength, bool deleteFromFront)
	{
		// Returns true whenever anything was typed this frame, even if every character was
		// filtered out.
		if(Input.inputString != "")
		{
			foreach (char c in Input.inputString.ToCharArray())
			{
				// backspace
				if (c == "\b"[0]) 
				{
					if (s.Length > 0)
						s = s.Substring(0, s.Length - 1);
				} 
				else 
				{
					switch( c )
					{
						// Typical special characters that should be skipped
					case '*':
					case ':':
					case '?':
					case '/':
					case '"':
					case '>':
					case '<':
					case ';':
					case '\\':
					case '|':
					case '.':
					case ',':
						continue;
						// End of line and Esc are ignored, because we only want dialogs with one line
					case '\n':
					case '\u001B':
						continue;
					default:
						if (s.Length < maxLength)
						{
							s += c;
						}
						else if (deleteFromFront)
						{
							// When s is full and deleteFromFront is set, the text scrolls: with
							// maxLength 3, "abc" plus 'd' becomes "bcd". Without the flag, extra
							// characters are dropped.
							s = s.Substring(1, s.Length-1) + c;
						}
						continue;
					}
					
				}
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Finds a file with the given name - relative to the the given search-folder
	/// </summary>
	/// <returns> A script matching the given criteria </returns>
	/// <param name="name"> Name to look up  </param> 	
	/// <param name="dir"> Search path  </param> 	
	public static Script FindFile(string name, string dir)
	{
		return FindFile(name, "html", dir);
	}
	
	/// <summary>
	/// Finds a file with the given name - relative to the the given search-folder
	/// </summary>
	/// <returns> A script matching the given criteria </returns>
	/// <param name="name"> Name to look up  </param> 
	/// <param name="extension"> File extension </param> 		
	/// <param name="dir"> Search path  </param> 	
	public static Script FindFile(string name, string extension, string dir)
	{
		// The Resources folder prefix is stripped so the path is relative to Resources, as
		// Resources.Load needs: dir dataPath+"/Resources/Dialogs" with name "intro" loads
		// "Dialogs/intro". The result is null when nothing loads as a Script.
		return Resources.Load(string.Format("{0}/{1}", dir.Replace(Application.dataPath + "/Resources/", ""), name)) as Script;
	}
	
	public static string Prune(string s)
	{
		Prune(ref s);
		return s;
	}
	
	public static void Prune(ref string s)
	{
		// Only spaces and tabs are trimmed, at both ends; "\t hi \t" becomes "hi". The empty
		// checks stop the loops once an all-blank string has been reduced to "".
		while (s != "" && (s[0] == '\t' || s[0] == ' '))
			s = s.Remove(0, 1);
		while (s != "" && (s[s.Length - 1] == '\t' || s[s.Length - 1] == ' '))
			s = s.Remove(s.Length - 1, 1);
	}
}
