/*
 * Represents a road waypoint with up to three outgoing edges, each carrying a soft-turn flag.
 * _Awake reads each neighbour's unavailable flag, drops unavailable neighbours, and packs the rest
 * into the slots in order while counting them. Those flags must therefore be set before it runs.
 * GetRandomEdge then picks uniformly among the counted slots.
 */
using UnityEngine;

public class RoadNode : MonoBehaviour
{
   public RoadNode nodeI;
   public bool softTurnI;
   public RoadNode nodeII;
   public bool softTurnII;
   public RoadNode nodeIII;
   public bool softTurnIII;
   
   /// <summary>
   /// Counts the usable packed edge slots; it is only filled by _Awake.
   /// </summary>
   int nrOfEdges;
   
   /// <summary>
   /// NonSerialized, so the flag is not saved with the scene and starts false.
   /// </summary>
   [System.NonSerialized]
   public bool unavailable = false;
   
   private float pLastSpawn = 0;
   public float lastSpawn
   {
      get { return pLastSpawn; }
      set { pLastSpawn = value; }
   }
   
   private Transform _cachedTransform;
   public Transform cachedTransform { get { return _cachedTransform ? _cachedTransform : _cachedTransform = transform; } }
   
   public bool spawnPoint;
   static bool draw;
   
	public void _Awake()
	{
	   int i = 1;
	   while(i < 4)
	   {
         switch(i)
         {
            case 1:
            if(nodeI != null)
            {
               //find out if it is available
               if(!nodeI.unavailable)
               {
                  nrOfEdges++;
                  i++;
               }
               else
               {
                  nodeI = nodeII;
                  softTurnI = softTurnII;
                  nodeII = nodeIII;
                  softTurnII = softTurnIII;
                  nodeIII = null;
                  softTurnIII = false;
               }
            }
            else
            {
               return;
            }
            break;
            case 2:
            if(nodeII != null)
            {
               //find out if it is available
               if(!nodeII.unavailable)
               {
                  nrOfEdges++;
                  i++;
               }
               else
               {
                  nodeII = nodeIII;
                  softTurnII = softTurnIII;
                  nodeIII = null;
                  softTurnIII = false;
               }
            }
            else
            {
               return;
            }
            break;
            case 3:
            if(nodeIII != null)
            {
               //find out if it is available
               if(!nodeIII.unavailable)
               {
                  nrOfEdges++;
                  i++;
               }
               else
               {
                  nodeIII = null;
                  softTurnIII = false;
               }
            }
            else
            {
               return;
            }
            break;
            default:
            Debug.LogWarning("Program error, this should not happen");
            break;
         }
      }
	}

	public int GetNrOfEdges()
	{
	   // An unavailable node reports no edges, so a car reaching it is removed.
	   if(unavailable)
	   {
	      return 0; 
	   }
	   return nrOfEdges;
	}
	
   public RoadNode GetRandomEdge()
	{	
	   bool st;
		return GetRandomEdge(out st);
	}
	
	public RoadNode GetRandomEdge(out bool softTurn)
	{
	   softTurn = false;
	   
	   if(nrOfEdges > 0)
	   {
   	   // Random.Range with ints excludes the upper bound, so this yields 1..nrOfEdges; with 2
   	   // edges, 1 or 2.
   	   int r = Random.Range(1, nrOfEdges + 1);
   	   
   	   switch(r)
   	   {
   	      case 1: 
   	      softTurn = softTurnI;
   	      return nodeI;
   	      case 2: 
   	      softTurn = softTurnII;
   	      return nodeII;
   	      case 3: 
   	      softTurn = softTurnIII;
   	      return nodeIII;
   	      default: return null;
   	   }
   	}
   	else
   	{
   	   return null;
   	}
	}
		
	public void OnDrawGizmos()
	{
		if(draw)
		{
			if(nodeI)
			{
				Vector3 v = nodeI.cachedTransform.position - cachedTransform.position;
				Gizmos.color = softTurnI ? Color.cyan : Color.blue;
				Gizmos.DrawLine(cachedTransform.position, cachedTransform.position + (v - (v.normalized * 2)));
			}
			if(nodeII)
			{
				Vector3 v = nodeII.cachedTransform.position - cachedTransform.position;
				Gizmos.color = softTurnII ? Color.cyan : Color.blue;
				Gizmos.DrawLine(cachedTransform.position, cachedTransform.position + (v - (v.normalized * 2)));
			}
			if(nodeIII)
			{
				Vector3 v = nodeIII.cachedTransform.position - cachedTransform.position;
				Gizmos.color = softTurnIII ? Color.cyan : Color.blue;
				Gizmos.DrawLine(cachedTransform.position, cachedTransform.position + (v - (v.normalized * 2)));
			}
			// Black marks a dead end and yellow a spawn point; the dead-end check wins.
			if(!nodeI && !nodeII && !nodeIII)
			{
				Gizmos.color = Color.black;
				Gizmos.DrawSphere(cachedTransform.position, 1.0f);
			}
			else if(spawnPoint)
			{
			   Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(cachedTransform.position, 1.0f);
			}
			Gizmos.DrawIcon(cachedTransform.position, "RedDot.png");
			Gizmos.color = Color.white;
		}
	}
	
	/// <summary>
	/// draw is static, so this toggles gizmos for every node at once.
	/// </summary>
	[ContextMenu("Don't draw nodes")]
	public void DontDraw()
	{
		draw = false;
	}
	
	[ContextMenu("Draw nodes")]
	public void Draw()
	{
		draw = true;
	}
}
