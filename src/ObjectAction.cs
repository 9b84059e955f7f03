/*
 * Applies one change to a chosen GameObject when an NPC reaches this action: spawning a copy,
 * destroying it, moving it, switching it and its scripts on or off, or toggling the objects that
 * carry its renderers. Start runs first and, for ACTIVATE and DEACTIVATE, caches the
 * MonoBehaviours under the object so StartAction can flip them later. The position property turns
 * newPosition into world space, and GetBounds supplies the height used to lift spawned or moved
 * objects onto that point. DrawGizmo previews the same points and boxes.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Action/Manipulate Object")]
public class ObjectAction : Action
{
    public GameObject objectInQuestion;
    public ObjectActionType actionType = ObjectActionType.DESTROY;
	public Vector3 newPosition;
	public CoordinateSystem coordinateSystem = CoordinateSystem.LOCAL;
	public bool center = false;
    
    /// <summary>
    /// Filled only by Start for ACTIVATE and DEACTIVATE. StartAction switches exactly these
    /// behaviours, so scripts added under the object after Start are not touched.
    /// </summary>
    private ArrayList objectsInQuestion = new ArrayList();
    /// <summary>
    /// GLOBAL uses newPosition as given. LOCAL maps it through the Timeline component on this
    /// GameObject. OBJECT maps it through objectInQuestion's transform, so (0,0,2) lands two local
    /// z units from that object. Any other value logs a warning and falls back to the raw vector.
    /// </summary>
    private Vector3 position
    {
    	get
    	{
    		switch(coordinateSystem)
    		{
    			case CoordinateSystem.GLOBAL:
    				return newPosition;
    			case CoordinateSystem.LOCAL:
    				return (GetComponent(typeof(Timeline)) as Timeline).TransformPoint(newPosition);
    			case CoordinateSystem.OBJECT:
    				return objectInQuestion.transform.TransformPoint(newPosition);
    			default:
    				Debug.LogWarning("Unknown coordinate system: " + coordinateSystem);
    				return newPosition;
    		}
    	}
    }
    
    /**
	 * Default constructor
	 */
	public ObjectAction(){}
	
	/**
	 * Constructor only for ObjectActions of type CREATE and DESTROY, and not for MOVE
	 */
	public ObjectAction(ObjectActionType actionType, GameObject objectInQuestion)
	{
		this.actionType = actionType;
		this.objectInQuestion = objectInQuestion;
	}
	
	public void Start()
	{
		if(objectInQuestion != null)
		{
			switch(actionType)
			{
				case ObjectActionType.DESTROY:
					break;
				case ObjectActionType.MOVE:
					break;
				case ObjectActionType.CREATE:
					break;
				case ObjectActionType.ACTIVATE:
				case ObjectActionType.DEACTIVATE:
					
					foreach(MonoBehaviour mb in objectInQuestion.GetComponentsInChildren(typeof(MonoBehaviour)))
					{
						objectsInQuestion.Add(mb);
					}
					
					break;
				case ObjectActionType.SHOW:
					break;
				case ObjectActionType.HIDE:
					break;
				default:
					Debug.LogWarning("Unknown objectActionType: " + actionType);
					break;
			}
		}
	}
    
    public override void StartAction(NPC npc)
	{
	    base.StartAction(npc);
	    
		if(objectInQuestion != null)
		{
			switch (actionType)
			{
				case ObjectActionType.CREATE:
					// The copy is placed with no rotation at position, raised by half the height
					// of the template's largest renderer bounds, so its base rather than its
					// centre sits on the point unless center is set. Bounds 2 units tall put the
					// copy 1 unit above position. Only the first ParticleEmitter found in the copy
					// emits.
					GameObject go = Instantiate(objectInQuestion, position + Vector3.up * (center ? 0 : GetBounds().size.y / 2), Quaternion.identity) as GameObject;
					ParticleEmitter pe = go.GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
					if(pe != null)
					{
						pe.Emit();
					}
					break;
				case ObjectActionType.DESTROY:
					Destroy(objectInQuestion);
					break;
				case ObjectActionType.MOVE:
					// Uses the same lift as CREATE, measured from the object's bounds before it
					// moves.
					objectInQuestion.transform.position = position + Vector3.up * (center ? 0 : GetBounds().size.y / 2);
					break;
				case ObjectActionType.ACTIVATE:
					// Sets the object's own active flag, then switches each behaviour cached by
					// Start as well.
					objectInQuestion.active = true;
					
		   	    	foreach(MonoBehaviour mb in objectsInQuestion)
					{ 
						mb.enabled = true;
		   	    	}
		   	    	break;
				case ObjectActionType.DEACTIVATE:
					objectInQuestion.active = false;
					
		   	    	foreach(MonoBehaviour mb in objectsInQuestion)
					{
						mb.enabled = false;
		   	    	}
					break;
				case ObjectActionType.SHOW:
					// Switches the active flag of each GameObject that carries a returned
					// renderer, not the renderer components themselves.
					foreach(Renderer r in Utilities.GetRenderers(objectInQuestion))
					{
						r.gameObject.active = true;
					}	
					break;
				case ObjectActionType.HIDE:
					foreach(Renderer r in Utilities.GetRenderers(objectInQuestion))
					{
						r.gameObject.active = false;
					}
					break;
				default:
					Debug.LogWarning("Unknows objectActionType: " + actionType, npc);
					break;
			}
		}
		else
		{
			// With no target nothing is changed, and Execute still calls PopQueue.
			Debug.LogWarning("ManipulateObjectAction: No object was supplied, removing from queue", npc);
		}
    }
    
    /// <summary>
    /// Nothing is waited on here: after the base call, the outcome of npc.PopQueue(this) is
    /// returned directly.
    /// </summary>
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		
		return npc.PopQueue(this);
    }
    
	public override string GetLabel(bool adv)
    {
    	// The advanced label names the type and the object, and for MOVE also the target and
    	// system, e.g. "MOVE Crate (1.0, 0.0, 2.0) LOCAL". Without adv or an object it is the
    	// fixed text.
    	return (adv && objectInQuestion != null ? actionType.ToString() + " " + objectInQuestion.name
    	                                 	+ (actionType != ObjectActionType.MOVE ? "" : " " + newPosition + " " + coordinateSystem.ToString())
    	                                 : "Manipulate Object");
    }
    
    public override string ToString()
	{
		return "ManipulateObjectAction. Object: " + objectInQuestion.name + ", ActionType: " + actionType;
	}

    /// <summary>
    /// Draws a line from lastPoint and a wire box of the object's bounds, colour-coded by type;
    /// MOVE draws both the old and the new place. lastPoint and stackNr are read but left
    /// unchanged.
    /// </summary>
    public override void DrawGizmo(ref Vector3 lastPoint, ref int stackNr)
    {
        if(objectInQuestion != null)
        {
			Bounds bounds = GetBounds();

        	switch(actionType)
			{
				case ObjectActionType.CREATE:
					DrawLine(lastPoint, position, Color.magenta, stackNr);
					// The line ends at the unlifted position, while the box is lifted to where
					// StartAction puts the copy.
					DrawWireCube(position + Vector3.up * (center ? 0 : bounds.size.y / 2), Color.magenta, bounds.size, 0);
					break;
				case ObjectActionType.DESTROY:
					DrawLine(lastPoint, objectInQuestion.transform.position, Color.black, stackNr);
					DrawWireCube(bounds.center, Color.black, bounds.size, 0);
					break;
				case ObjectActionType.MOVE:
					DrawLine(lastPoint, objectInQuestion.transform.position, Color.black, stackNr);
					DrawWireCube(bounds.center, Color.black, bounds.size, 0);  
					
					DrawLine(objectInQuestion.transform.position, position, Color.magenta, 0);
					DrawWireCube(position + Vector3.up * (center ? 0 : bounds.size.y / 2), Color.magenta, bounds.size, 0);	
					break;
				case ObjectActionType.ACTIVATE:
					DrawLine(lastPoint, objectInQuestion.transform.position, Color.green, stackNr);
					DrawWireCube(bounds.center, Color.green, bounds.size, 0);				
					break;
				case ObjectActionType.DEACTIVATE:
					DrawLine(lastPoint, objectInQuestion.transform.position, Color.red, stackNr);
					DrawWireCube(bounds.center, Color.red, bounds.size, 0);				
					break;
				case ObjectActionType.SHOW:
					DrawLine(lastPoint, objectInQuestion.transform.position, Color.yellow, stackNr);
					DrawWireCube(bounds.center, Color.white, bounds.size, 0);				
					break;
				case ObjectActionType.HIDE:
					DrawLine(lastPoint, objectInQuestion.transform.position, Color.yellow, stackNr);
					DrawWireCube(bounds.center, Color.grey, bounds.size, 0);
					break;
				default:
					Debug.LogWarning("Unknow object action type: " + actionType);
					break;
			}	
        }
    }
    
    /// <summary>
    /// Picks the child renderer whose bounds have the largest volume and keeps the earlier one on
    /// ties. Sizes (1,1,1) and (2,0.5,2) give volumes 1 and 2, so the second wins. With no
    /// renderer, a half-unit cube centred on the object is returned.
    /// </summary>
    private Bounds GetBounds()
    {
		Renderer r = null;
		foreach(Renderer sr in objectInQuestion.GetComponentsInChildren(typeof(Renderer)))
		{
			if(r == null)
			{
				r = sr;
			}
			else
			{
				if(sr.bounds.size.x * sr.bounds.size.y * sr.bounds.size.z > r.bounds.size.x * r.bounds.size.y * r.bounds.size.z)
				{
					r = sr;
				}
			}
		}
		
		if(r == null)
		{
			return new Bounds(objectInQuestion.transform.position, new Vector3(0.5f, 0.5f, 0.5f));
		}
		
		return r.bounds;
    }
}
