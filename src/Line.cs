using UnityEngine;
/// <summary>
/// An undirected segment: equality and the XOR hash are unchanged when the endpoints are swapped.
/// </summary>
public struct Line
{
    public Vector3 one;
    public Vector3 other;

    public Line(Vector3 a, Vector3 b)
    {
        one = a;
        other = b;
    }

    public override int GetHashCode()
    {
        // XOR makes the hash independent of endpoint order, matching Equals.
        return one.x.GetHashCode() ^ one.y.GetHashCode() ^ one.z.GetHashCode() ^ other.x.GetHashCode() ^ other.y.GetHashCode() ^ other.z.GetHashCode();
    }

    public override bool Equals(object o)
    {
        if (o is Line)
        {
            Line l = (Line)o;
            return (one == l.one && other == l.other) || (one == l.other && other == l.one);
        }
        return false;
    }

    public float SqrDistance(Vector3 point)
    {
        //Project the Vector onto a vector, then we'll see if that projection is onto the line or outside it.
        Vector3 vec = point - one; //From one to point
        Vector3 lineVec = other - one; //From one to other
        Vector3 alongLine = Vector3.Project(vec, lineVec);
        Vector3 proj = lineVec + alongLine;
        // Either condition means the projection falls outside the segment; the nearer endpoint
        // distance is then used.
        if (proj.sqrMagnitude < lineVec.sqrMagnitude || alongLine.sqrMagnitude > lineVec.sqrMagnitude)
        {
            Vector3 vec2 = other - point;
            return System.Math.Min(vec2.sqrMagnitude, (one - point).sqrMagnitude);
        }
        // The perpendicular part of vec, squared, is the distance to the segment's interior.
        return (vec - alongLine).sqrMagnitude; //lots easier there.
    }

    public void Draw(Color c)
    {
        Debug.DrawLine(one, other, c);
    }
}
