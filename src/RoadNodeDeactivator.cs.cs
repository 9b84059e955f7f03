/*
 * Marks each RoadNode strictly inside this object's BoxCollider as unavailable and not a spawn
 * point. In the editor it draws the box as a translucent cube and pins the object to y = 0.
 */
using UnityEngine;

public class RoadNodeDeactivator : MonoBehaviour
{
   public void _Awake(Component[] roadNodes)
   {
      BoxCollider col = GetComponent(typeof(BoxCollider)) as BoxCollider;
      
      Vector3 pos1, pos2, rn;
      foreach(RoadNode rn1 in roadNodes)
      {
         // Uses the world-space centre plus or minus half the unscaled size, so rotation and scale
         // are ignored. For example, centre (10,0,0) with size (4,2,4) accepts x in the open range
         // (8, 12).
         pos1 = col.transform.TransformPoint(col.center) + (col.size / 2);
         pos2 = col.transform.TransformPoint(col.center) - (col.size / 2);
         
         rn = rn1.transform.position;
         
         if(rn.x < pos1.x && rn.x > pos2.x && rn.y < pos1.y && rn.y > pos2.y && rn.z < pos1.z && rn.z > pos2.z)
         {
            rn1.unavailable = true;
            rn1.spawnPoint = false;
         }
      }
   }
   
   void OnDrawGizmos()
   {
      Color orgC = Gizmos.color;
      
	   BoxCollider col = GetComponent(typeof(BoxCollider)) as BoxCollider;
	   if(col)
	   {
         Gizmos.color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
         Gizmos.DrawCube(transform.TransformPoint(col.center), col.size);
	      Gizmos.color = orgC;
	   }
	   // Runs on every gizmo draw, flattening the object onto the ground plane.
	   transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
   }
}
