/*
 * Turns a graph of values into tagged text and parses it back. Each value is one tag letter
 * followed by its payload, and a container writes its item count before its items so Read knows
 * how many to parse. Freeze and Thaw are the entry points; Write and Read recurse in matching
 * order, so a format change must be made in both. An IStorable object is written as its type name
 * plus the list it gives, and is rebuilt through its no-argument constructor.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// Turns a graph of Hashtables, ArrayLists, strings, bools, ints, floats and IStorable objects into
/// one string, and back.
/// </summary>
public static class Store
{
    public static string Freeze(object o)
    {
        StringBuilder sb = new StringBuilder();
        Write(sb, o);
        return sb.ToString();
    }

    public static object Thaw(string s)
    {
        int pos = 0;
        return Read(s, ref pos);
    }

    private static void Write(StringBuilder sb, object o)
    {
        // Formats: null is "n", "ab" is "s2:ab", true is "b1", 5 is "i5;", and floats use the
        // round-trip "R" format in the invariant culture so they read back to the same value under
        // any locale.
        if (o == null)
            sb.Append('n');
        else if (o is string)
            sb.Append('s').Append(((string)o).Length).Append(':').Append((string)o);
        else if (o is bool)
            sb.Append((bool)o ? "b1" : "b0");
        else if (o is int)
            sb.Append('i').Append(((int)o).ToString(CultureInfo.InvariantCulture)).Append(';');
        else if (o is float)
            sb.Append('f').Append(((float)o).ToString("R", CultureInfo.InvariantCulture)).Append(';');
        else if (o is Hashtable)
        {
            Hashtable h = (Hashtable)o;
            // Each entry is written as its key, then its value, and Read pairs them up in the same
            // order.
            sb.Append('h').Append(h.Count).Append(';');
            foreach (DictionaryEntry e in h)
            {
                Write(sb, e.Key);
                Write(sb, e.Value);
            }
        }
        else if (o is ArrayList)
        {
            ArrayList a = (ArrayList)o;
            sb.Append('a').Append(a.Count).Append(';');
            foreach (object e in a)
                Write(sb, e);
        }
        else if (o is IStorable)
        {
            // The type name goes out as an ordinary string value, followed by the object's list.
            sb.Append('o');
            Write(sb, o.GetType().FullName);
            Write(sb, ((IStorable)o).GetArrayList());
        }
        else
            throw new ArgumentException("Store can't freeze a " + o.GetType());
    }

    private static object Read(string s, ref int pos)
    {
        // The tag is read and pos moves past it; every case below starts at its payload.
        char tag = s[pos++];
        switch (tag)
        {
            case 'n':
                return null;
            case 's':
                {
                    // The string is cut by its length prefix, not by searching for a delimiter, so
                    // it may hold ':' or ';'.
                    int len = int.Parse(Until(s, ref pos, ':'), CultureInfo.InvariantCulture);
                    string v = s.Substring(pos, len);
                    pos += len;
                    return v;
                }
            case 'b':
                // Any character other than '1' reads as false.
                return s[pos++] == '1';
            case 'i':
                return int.Parse(Until(s, ref pos, ';'), CultureInfo.InvariantCulture);
            case 'f':
                return float.Parse(Until(s, ref pos, ';'), CultureInfo.InvariantCulture);
            case 'h':
                {
                    int count = int.Parse(Until(s, ref pos, ';'), CultureInfo.InvariantCulture);
                    Hashtable h = new Hashtable();
                    for (int i = 0; i < count; i++)
                    {
                        object key = Read(s, ref pos);
                        // The indexer is used rather than Add, so a repeated key keeps its last
                        // value instead of throwing.
                        h[key] = Read(s, ref pos);
                    }
                    return h;
                }
            case 'a':
                {
                    int count = int.Parse(Until(s, ref pos, ';'), CultureInfo.InvariantCulture);
                    ArrayList a = new ArrayList();
                    for (int i = 0; i < count; i++)
                        a.Add(Read(s, ref pos));
                    return a;
                }
            case 'o':
                {
                    string typeName = (string)Read(s, ref pos);
                    // The type is looked up only in Store's own assembly.
                    IStorable o = (IStorable)Activator.CreateInstance(typeof(Store).Assembly.GetType(typeName));
                    o.SetArrayList((ArrayList)Read(s, ref pos));
                    return o;
                }
        }
        // Reached only by a tag that no case handles.
        throw new FormatException("Store can't thaw '" + tag + "' at " + (pos - 1));
    }

    private static string Until(string s, ref int pos, char end)
    {
        // Example: for "i42;", pos 1 finds ';' at 3, returns "42" and leaves pos at 4. A missing
        // delimiter gives -1, and Substring then throws.
        int stop = s.IndexOf(end, pos);
        string v = s.Substring(pos, stop - pos);
        pos = stop + 1;
        return v;
    }
}
