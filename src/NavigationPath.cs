using System;
using System.Collections;
using UnityEngine;

public partial class NavigationPath
{
	private ArrayList path;
	private int[] nextCostIdx;
	private Vector3 targetPoint;
	private float staticAvoidanceDistance;
	public Component owner;

	public ArrayList gatePoints;
	public float turningAngle;
	
	public float minDeltaTime;
	public Vector4 costFactor;

	private Vector3[] m_PathPoints;
	
	public NavigationPath(Vector3 target, Vector4 factor)
		: this(target)
	{
		costFactor = factor;
	}

	public Vector3 this[int i]
	{
		get
		{
			if (m_PathPoints == null)
			{
				GeneratePathPoints();
			}
			// Any index past the last node yields the target point, so callers can step one past
			// the path's end.
			if (i >= path.Count)
			{
				return targetPoint;
			}
			return m_PathPoints[i];
		}
	}

	private void GeneratePathPoints()
	{
		m_PathPoints = new Vector3[path.Count];
		for (int i = 0; i < path.Count; i++)
		{
			NavigationNode nav = (NavigationNode)path[i];
			// Each path point is a random point in its node, picked on the first access after the
			// last AddNode and then reused.
			m_PathPoints[i] = nav.RandomPoint();
		}
	}

	private void GenerateNextCostIdx()
	{
		// One extra slot for the end of the path, which always points past the last node.
		nextCostIdx = new int[path.Count + 1];
		float followCost = ((NavigationNode)path[path.Count - 1]).GetCostValue(costFactor);
		int idx = path.Count + 1;
		for (int i = path.Count - 1; i >= 0; i--)
		{
			float newFollowCost = ((NavigationNode)path[i]).GetCostValue(costFactor);
			if (newFollowCost < followCost)
			{
				// A cost only counts as lower when the drop exceeds float.Epsilon; each slot holds
				// the index after the cheapest node found so far walking back from the end.
				if (followCost - newFollowCost > float.Epsilon)
				{
					followCost = newFollowCost;
					idx = i + 1;
				}
			}
			nextCostIdx[i] = idx;
		}
		nextCostIdx[path.Count] = path.Count + 1;
	}

	public NavigationPath AddNode(NavigationNode n)
	{
		path.Add(n);
		m_PathPoints = null;
		return this;
	}

	public void PostProcess(Component owner)
	{
		PostProcess(owner, owner.transform.position);
	}

	public void PostProcess(Component owner, Vector3 startPosition)
	{
		gatePoints = new ArrayList(); //custom initialization
	
		this.owner = owner;
		this.startPosition = startPosition;
		
		if (path.Count > 1)
		{
			Vector3 v0 = Vector3.zero, v1 = v0;
			for (int i = 0; i < path.Count - 1; i++)
			{
				NavigationNode n1 = path[i] as NavigationNode;
				NavigationNode n2 = path[i + 1] as NavigationNode;
				if (FindSharedVertices(n1, n2, ref v0, ref v1))
				{
					edgesInPath.Add(new AUXEdge(v0, v1)); // custom method
				}
				else
				{
					Debug.LogError("PostProcess: ERROR - Nodes do not share edge.\n<" + n1 + "> <" + n2 + ">");
				}
			}
			
			// add fictional edge at the end which is target position so that we can use astar on this until the end
			edgesInPath.Add(new AUXEdge(Utilities.GetZeroPosition(targetPoint), Utilities.GetZeroPosition(targetPoint))); // custom
			
			Vector3 start = Utilities.GetZeroPosition(startPosition);
			AUXEdge edge = (AUXEdge)edgesInPath[0];
			Vector3 firsDir = edge.center - start;
			// From a start inside the first edge its ends lie straight ahead and behind; the next edge gives the way.
			if (Vector3.Dot(edge.p1 - start, edge.p2 - start) < 0 && Vector3.Cross(edge.p1 - start, edge.p2 - start) == Vector3.zero)
				firsDir = ((AUXEdge)edgesInPath[1]).center - start;
			float angle1 = AngleBetween(firsDir, edge.p1 - start);
			float angle2 = AngleBetween(firsDir, edge.p2 - start);
			// Left and right are the signed angles of the edge ends seen from the current apex;
			// the funnel narrows while new edges fall between them.
			float leftSmallest = Math.Min(angle1, angle2);
			float rightSmallest = Math.Max(angle1, angle2);
			// An edge through the apex bounds nothing: the funnel stays open until the next one.
			if (edge.p1 == start || edge.p2 == start)
			{
				leftSmallest = -180;
				rightSmallest = 180;
			}

			ArrayList left = new ArrayList();
			ArrayList right = new ArrayList();

			left.Add(angle1 < angle2 ? edge.p1 : edge.p2);
			right.Add(angle1 > angle2 ? edge.p1 : edge.p2);

			for (int i = 1; i < edgesInPath.Count; i++)
			{
				edge = (AUXEdge)edgesInPath[i];
				if (edge.p1 == start || edge.p2 == start)
					continue;
				float newAngle = AngleBetween(firsDir, edge.center - start);

				if (newAngle > leftSmallest && newAngle < rightSmallest)
				{
					angle1 = AngleBetween(firsDir, edge.p1 - start);
					angle2 = AngleBetween(firsDir, edge.p2 - start);
					if (Math.Min(angle1, angle2) >= leftSmallest)
					{
						leftSmallest = Math.Min(angle1, angle2);
						left[left.Count - 1] = angle1 < angle2 ? edge.p1 : edge.p2;
					}

					if (Math.Max(angle1, angle2) <= rightSmallest)
					{
						rightSmallest = Math.Max(angle1, angle2);
						right[right.Count - 1] = angle1 > angle2 ? edge.p1 : edge.p2;
					}
				}
				else
				{
					// When an edge's centre falls outside the funnel, the apex moves to the side
					// it crossed, and that side's corners become gate points.
					if (newAngle < leftSmallest)
					{
						start = (Vector3)left[left.Count - 1];
						foreach (Vector3 point in left)
						{
							gatePoints.Add(point);
						}
					}
					else
					{
						start = (Vector3)right[right.Count - 1];
						foreach (Vector3 point in right)
						{
							gatePoints.Add(point);
						}
					}
					edge = (AUXEdge)edgesInPath[i];
					firsDir = edge.center - start;
					angle1 = AngleBetween(firsDir, edge.p1 - start);
					angle2 = AngleBetween(firsDir, edge.p2 - start);
					leftSmallest = Math.Min(angle1, angle2);
					rightSmallest = Math.Max(angle1, angle2);
					if (edge.p1 == start || edge.p2 == start)
					{
						leftSmallest = -180;
						rightSmallest = 180;
					}

					left.Clear();
					right.Clear();

					left.Add(angle1 < angle2 ? edge.p1 : edge.p2);
					right.Add(angle1 > angle2 ? edge.p1 : edge.p2);
				}
			}
		}

		// The target is always the last gate point, even when the path has only one node.
		gatePoints.Add(Utilities.GetZeroPosition(targetPoint)); // custom

		// remove duplicates from gatePoints array, returned by funnel alog

		for (int i = 1; i < gatePoints.Count; )
		{
			// Only consecutive equal points are removed; the loop steps forward only when nothing
			// was removed, so runs of three or more collapse fully.
			if ((Vector3)gatePoints[i - 1] == (Vector3)gatePoints[i])
			{
				gatePoints.RemoveAt(i);
				if (Application.isEditor)
					Debug.Log("Duplicate found in gatePoints, removed");
			}
			else
				i++;

		} // end custom
		

		// smoothing searching algorithm....
		GameObject[] statics;

		// Static obstacles are searched every call during the first frames and cached after that.
		if (Time.frameCount < 5)
			statics = GameObject.FindGameObjectsWithTag("StaticObstacles");
		else
		{
			if (cachedStaticObstacles == null)
				cachedStaticObstacles = GameObject.FindGameObjectsWithTag("StaticObstacles");
			statics = cachedStaticObstacles;
		}

		//***** additional code start ... Implementing string pulling Algorithm and avoidance factor *******//

		ArrayList finalPoints = new ArrayList();
		Vector3 start1 = Utilities.GetZeroPosition(startPosition);
		Obstacle obs = new Obstacle();

		// do string pulling, remove points obstructed by other points until the end of gatePoints
		int i1 = 0;
		// If the start lies inside an obstacle, the first step goes to where the line leaves it,
		// pushed out by staticAvoidanceDistance.
		bool isStartInsideObst = Utilities.IsPointInside(start1, statics);

		while (i1 < gatePoints.Count)
		{
			Vector2 startPt = new Vector2(start1.x, start1.z);
			Vector2 endPt = new Vector2(((Vector3)gatePoints[i1]).x,
			                            ((Vector3)gatePoints[i1]).z);

			if (Obstructed(startPt, endPt, statics, ref obs))
			{
				// usual case where there is one intersection
				if (obs.lines.Length == 1)
				{
					// special case the point starts inside
					if (isStartInsideObst == true)
					{
						// direct to the current intersection
						Vector3 tmp1 = new Vector3(obs.lines[0].intersection.x, 0, obs.lines[0].intersection.y);
						tmp1 = Utilities.DragPointOut2D(obs.gameObject, tmp1, staticAvoidanceDistance);
						finalPoints.Add(tmp1);
						start1 = tmp1;
						isStartInsideObst = false;
						continue;
					}

					// get the next point also obstructed
					Obstacle obs2 = new Obstacle();
					// Walks forward past gate points whose segments stay clear of this obstacle,
					// to find where the path hits it a second time.
					Vector3 nextPoint = (Vector3)gatePoints[i1++];
					GameObject[] filter = new GameObject[1];
					filter[0] = obs.gameObject;

					while (i1 < gatePoints.Count)
					{
						if (Obstructed(
							new Vector2(nextPoint.x, nextPoint.z),
							new Vector2(((Vector3)gatePoints[i1]).x, ((Vector3)gatePoints[i1]).z),
							filter, ref obs2))
							break;
						nextPoint = (Vector3)gatePoints[i1++];
					}

					// When no later segment hits the obstacle again, only the first crossing,
					// pushed out, is kept and the search ends.
					if (i1 >= gatePoints.Count)
					{
						// this means that last point is occluded too
						Vector3 tmp1 = new Vector3(obs.lines[0].intersection.x, 0, obs.lines[0].intersection.y);
						tmp1 = Utilities.DragPointOut2D(obs.gameObject, tmp1, staticAvoidanceDistance);
						finalPoints.Add(tmp1);
						break;
					}
					else
					{
						obs.AddLine(obs2.lines[0]);
					}

				}

				if (obs.lines.Length == 2)
				{
					// common corner
					if (obs.lines[0].p1 == obs.lines[1].p1 || obs.lines[0].p1 == obs.lines[1].p2)
					{
						Vector3 tmp = new Vector3(obs.lines[0].p1.x, 0, obs.lines[0].p1.y);
						tmp = Utilities.DragPointOut2D(obs.gameObject, tmp, staticAvoidanceDistance);
						finalPoints.Add(tmp);
						start1 = tmp;
					}
					else if (obs.lines[0].p2 == obs.lines[1].p1 || obs.lines[0].p2 == obs.lines[1].p2)
					{
						Vector3 tmp = new Vector3(obs.lines[0].p2.x, 0, obs.lines[0].p2.y);
						tmp = Utilities.DragPointOut2D(obs.gameObject, tmp, staticAvoidanceDistance);
						finalPoints.Add(tmp);
						start1 = tmp;

					}
					else
					{
						// add the two closes points

						Vector2 closer1, closer2;

						// Compares the first line's x and y extents to choose the axis used to
						// pick one end of each line.
						bool orientation = Mathf.Abs(obs.lines[0].p1.x - obs.lines[0].p2.x)
									> Mathf.Abs(obs.lines[0].p1.y - obs.lines[0].p2.y);

						if (orientation) // vertical wall
						{
							closer1 = (obs.lines[0].p1.x > obs.lines[0].p2.x) ? obs.lines[0].p1 : obs.lines[0].p2;
							closer2 = (obs.lines[1].p1.x > obs.lines[1].p2.x) ? obs.lines[1].p1 : obs.lines[1].p2;

						}
						else
						{
							closer1 = (obs.lines[0].p1.y > obs.lines[0].p2.y) ? obs.lines[0].p1 : obs.lines[0].p2;
							closer2 = (obs.lines[1].p1.y > obs.lines[1].p2.y) ? obs.lines[1].p1 : obs.lines[1].p2;

						}

						Vector3 vec1 = new Vector3(closer1.x, 0, closer1.y);
						Vector3 vec2 = new Vector3(closer2.x, 0, closer2.y);

						vec1 = Utilities.DragPointOut2D(obs.gameObject, vec1, staticAvoidanceDistance);
						finalPoints.Add(vec1);
						
						vec2 = Utilities.DragPointOut2D(obs.gameObject, vec2, staticAvoidanceDistance);
						finalPoints.Add(vec2);
						start1 = vec2;
					}
				}
			}
			else
			{
				// With a clear line of sight the gate point is kept and becomes the new start.
				start1 = (Vector3)gatePoints[i1];
				finalPoints.Add(gatePoints[i1++]);
			}
		
		}
		gatePoints = finalPoints;
	}

	
	/**
	 * Checks if the two nodes are neighbours.
	 * If so it sets pos1 and pos2 to the optimal points on the shared edge and returns true.
	 */
	private bool FindSharedVertices(NavigationNode n1, NavigationNode n2, ref Vector3 p1, ref Vector3 p2)
	{
		bool one = false, two = false;
		foreach (Vector3 e in n1.vertices)
		{
			foreach (Vector3 e1 in n2.vertices)
			{
				// Two nodes are neighbours only when they share at least two vertices; the first
				// two matches become the edge ends.
				if (e == e1)
				{
					if (!one)
					{
						one = true;
						p1 = e;
					}
					else if (!two)
					{
						two = true;
						p2 = e;
					}
				}
			}
		}

		if (one)
		{
			if (two)
			{
				return true;
			}
		}
		return false;
	}


	public void Draw()
	{
		Gizmos.color = Color.black;
		Vector3 lastpt = Utilities.GetZeroPosition(startPosition);
		foreach (AUXEdge e in edgesInPath)
		{
			Gizmos.DrawLine(lastpt, e.center);
			Gizmos.DrawSphere(e.center, .15f);
			lastpt = e.center;
		}
		Gizmos.DrawLine(lastpt, Utilities.GetZeroPosition(targetPoint));
		Gizmos.DrawSphere(Utilities.GetZeroPosition(targetPoint), .15f);

		// ************** Additional code start ***************** //

		lastpt = Utilities.GetZeroPosition(startPosition);
		Gizmos.color = Color.white;
		foreach (Vector3 v in gatePoints)
		{
			Gizmos.DrawLine(lastpt, v);
			Gizmos.DrawSphere(v, .15f);
			lastpt = v;
		}

		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(Utilities.GetZeroPosition(targetPoint), .15f);
	}

	private float AngleBetween(Vector3 v1, Vector3 v2)
	{
		float angle = Vector3.Angle(v1, v2);
		// The angle is signed by the y of the cross product, so on the ground plane one side comes
		// out negative.
		if (Vector3.Cross(v1, v2).y < 0)
			angle *= -1;

		return angle;
	}

	private struct AUXEdge
	{
		public AUXEdge(Vector3 p1, Vector3 p2)
		{
			this.p1 = p1;
			this.p2 = p2;
		}
		public Vector3 center
		{
			// Midpoint of the edge.
			get { return p1 + ((p2 - p1) / 2.0f); }
		}
		public Vector3 p1, p2;

	}


	//************* Additional codes for smoothing start here **************//

	private struct Obstacle
	{
		public GameObject gameObject;

		public IntersectedLine[] lines;

		public Obstacle(GameObject go)
		{
			gameObject = go;
			lines = new IntersectedLine[0];
		}

		// add another intersection line when possible
		public void AddLine(IntersectedLine il)
		{
			// Lines grow by one copy per call; the array starts empty when built with a
			// GameObject.
			IntersectedLine[] tmp = new IntersectedLine[lines.Length + 1];
			lines.CopyTo(tmp, 0);
			tmp[tmp.Length - 1] = il;
			lines = tmp;

		}
	} 
	struct IntersectedLine
	{
		public Vector2 p1, p2, intersection;
		
		public IntersectedLine(Vector2 p1, Vector2 p2, Vector2 intersection)
		{
			this.p1 = p1;
			this.p2 = p2;
			this.intersection = intersection;
		}

		public override string ToString()
		{
			return "P1: " + p1 + ", P2: " + p2 + ", Intersection: " + intersection;
		}
	}


	private Vector3 currentTargetPoint;
	private Vector3 lastTargetPoint;
	private int currentGatePoint;

	private int lastPoint;
	private ArrayList edgesInPath;

	private Vector3 startPosition;

	// custom method
	private bool Obstructed(Vector2 startPoint, Vector2 endPoint, GameObject[] obstacles, ref Obstacle obstacle)
	{
		return Obstructed(startPoint, endPoint, obstacles, ref obstacle, false);
	}

	private GameObject[] cachedStaticObstacles;

	public NavigationPath(Vector3 target)
	{
		path = new ArrayList();
		edgesInPath = new ArrayList();
		targetPoint = target;
		// How far a path keeps off the corners of a static obstacle.
		staticAvoidanceDistance = 0.5f;
	}

	/// <summary>
	/// Called every frame: moves t on along the gate points, the last of which is the target, at
	/// speed units a second on the ground plane, keeping its height and facing its way. Returns
	/// true once t stands at the target.
	/// </summary>
	public bool UpdatePosition(Transform t, float speed)
	{
		if (gatePoints == null)
			PostProcess(t, t.position);

		float step = speed * Time.deltaTime;
		Vector3 pos = t.position;
		while (currentGatePoint < gatePoints.Count)
		{
			currentTargetPoint = (Vector3)gatePoints[currentGatePoint];
			Vector3 way = new Vector3(currentTargetPoint.x - pos.x, 0, currentTargetPoint.z - pos.z);
			float distance = way.magnitude;
			if (distance > step)
			{
				pos += way * (step / distance);
				t.position = pos;
				t.rotation = Quaternion.LookRotation(way);
				return false;
			}
			step -= distance;
			pos.x = currentTargetPoint.x;
			pos.z = currentTargetPoint.z;
			if (distance > 0)
				t.rotation = Quaternion.LookRotation(way);
			lastTargetPoint = currentTargetPoint;
			lastPoint = currentGatePoint;
			currentGatePoint++;
		}
		t.position = pos;
		return true;
	}

	/// <summary>
	/// Whether the segment crosses the ground-plane outline (renderer bounds) of one of the
	/// obstacles. The obstacle crossed nearest the start fills obstacle, with the outline edges
	/// the segment crosses, nearest first (only the nearest with nearestLineOnly).
	/// </summary>
	private bool Obstructed(Vector2 startPoint, Vector2 endPoint, GameObject[] obstacles, ref Obstacle obstacle, bool nearestLineOnly)
	{
		bool found = false;
		float nearest = float.PositiveInfinity;
		foreach (GameObject go in obstacles)
		{
			if (go == null)
				continue;
			Bounds b = Utilities.GetRendererBounds(go);
			Vector2[] corners = {
				new Vector2(b.min.x, b.min.z), new Vector2(b.max.x, b.min.z),
				new Vector2(b.max.x, b.max.z), new Vector2(b.min.x, b.max.z) };
			ArrayList hits = new ArrayList();
			for (int i = 0; i < 4; i++)
			{
				Vector2 intersection = Vector2.zero;
				Vector2 c = corners[i], d = corners[(i + 1) % 4];
				if (Utilities.LineIntersection(startPoint, endPoint, c, d, ref intersection))
					hits.Add(new IntersectedLine(c, d, intersection));
			}
			if (hits.Count == 0)
				continue;
			hits.Sort(new NearestFirst(startPoint));
			float distance = (((IntersectedLine)hits[0]).intersection - startPoint).magnitude;
			if (distance >= nearest)
				continue;
			nearest = distance;
			found = true;
			obstacle = new Obstacle(go);
			for (int i = 0; i < (nearestLineOnly ? 1 : hits.Count); i++)
				obstacle.AddLine((IntersectedLine)hits[i]);
		}
		return found;
	}

	private class NearestFirst : IComparer
	{
		private Vector2 from;
		public NearestFirst(Vector2 from) { this.from = from; }
		public int Compare(object a, object b)
		{
			return (((IntersectedLine)a).intersection - from).magnitude.CompareTo((((IntersectedLine)b).intersection - from).magnitude);
		}
	}
}
