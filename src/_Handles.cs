using System;
using System.Collections;

/// <summary>
/// Simple static system for storing state for the Handles functions.
/// </summary>
/// <remarks>
/// This works by calculated a unique hash for any list of parameters. Then the actual code can
/// store some state based on the hash.
/// </remarks>
public class _Handles
{
    /// <summary>
    /// Entries are keyed only by the combined hash, so two lists with the same hash share one state
    /// object; entries are never removed.
    /// </summary>
    static Hashtable cache = new Hashtable();
    
    /// <summary>
    /// Get the current state associated with the parameter list.
    /// </summary>
    /// <param name="t">Type of object to store, this type must support a default constructor.</param>
    /// <param name="arr">Parameters defining which state we want. Must uniquely identify the state.</param>
    /// <returns>State object of the specified type, created if not previously seen.</returns>
    public static object GetState(Type t, params object[] arr)
    {
        int hash = CalcHashCode(arr);
        object ret = cache[hash];
        if (ret == null)
        {
            object newState = Activator.CreateInstance(t);
            cache[hash] = newState;
            ret = newState;
        }
        return ret;
    }

    /// <summary>
    /// Calculate a unique hash for the parameter list
    /// </summary>
    /// <param name="arr">parameter list</param>
    /// <returns>hash code</returns>	
    static int CalcHashCode(params object[] arr)
    {
        // For example (1,2) gives 1*37+2 = 39; overflow wraps in unchecked arithmetic, and a null
        // parameter throws.
        int ret = 0;
        foreach (var o in arr)
        {
            ret = ret * 37 + o.GetHashCode();
        }

        return ret;
    }
}
