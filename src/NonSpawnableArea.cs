/*
 * Marks a box region, centered on this object, where spawning is refused. A point is tested by its
 * x and z only, and a node is inside when any of its three vertices is.
 */
using UnityEngine;
public class NonSpawnableArea : MonoBehaviour
{
    public Vector3 size;

    /// <summary>
    /// The bounds are strict. For example, at x 10 with size.x 4, a point must lie between 8 and 12
    /// but not on either.
    /// </summary>
    public bool IsPointInside(Vector3 point)
    {
        if (point.x > transform.position.x - size.x / 2)
        {
            if (point.x < transform.position.x + size.x / 2)
            {
                if (point.z > transform.position.z - size.z / 2)
                {
                    if (point.z < transform.position.z + size.z / 2)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    //If one node vertice if inside then that node is concidered to be inside
    public bool IsNodeInside(NavigationNode node)
    {
        if (IsPointInside(node.vertices[0]) || IsPointInside(node.vertices[1]) || IsPointInside(node.vertices[2]))
        {
            return true;
        }
        return false;
    }

    public void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, size);
    }
}
