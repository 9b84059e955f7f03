/*
 * Lets up to twenty string-to-object pairs be set as separate fields in the Inspector, then
 * gathers them at Awake into one Hashtable that other code can look up by key.
 */
using System.Collections;
using UnityEngine;
public class ObjectDictionary : MonoBehaviour
{
    public string mapId;

    public string key1;
    public Object value1;

    public string key2;
    public Object value2;

    public string key3;
    public Object value3;

    public string key4;
    public Object value4;

    public string key5;
    public Object value5;

    public string key6;
    public Object value6;

    public string key7;
    public Object value7;

    public string key8;
    public Object value8;

    public string key9;
    public Object value9;

    public string key10;
    public Object value10;

    public string key11;
    public Object value11;

    public string key12;
    public Object value12;

    public string key13;
    public Object value13;

    public string key14;
    public Object value14;

    public string key15;
    public Object value15;

    public string key16;
    public Object value16;

    public string key17;
    public Object value17;

    public string key18;
    public Object value18;

    public string key19;
    public Object value19;

    public string key20;
    public Object value20;

    /// <summary>
    /// Replaced by a new table in Awake, so lookups are valid only after this component has woken.
    /// </summary>
    public Hashtable map;

    private void Awake()
    {
        map = new Hashtable();

        // Pairs are added in order from 1 to 20, so a key repeated in a later pair replaces the
        // earlier value. Pairs with an empty key are skipped, and a set key with an unassigned
        // value is still stored.
        if (key1 != "") map[key1] = value1;
        if (key2 != "") map[key2] = value2;
        if (key3 != "") map[key3] = value3;
        if (key4 != "") map[key4] = value4;
        if (key5 != "") map[key5] = value5;
        if (key6 != "") map[key6] = value6;
        if (key7 != "") map[key7] = value7;
        if (key8 != "") map[key8] = value8;
        if (key9 != "") map[key9] = value9;
        if (key10 != "") map[key10] = value10;
        if (key11 != "") map[key11] = value11;
        if (key12 != "") map[key12] = value12;
        if (key13 != "") map[key13] = value13;
        if (key14 != "") map[key14] = value14;
        if (key15 != "") map[key15] = value15;
        if (key16 != "") map[key16] = value16;
        if (key17 != "") map[key17] = value17;
        if (key18 != "") map[key18] = value18;
        if (key19 != "") map[key19] = value19;
        if (key20 != "") map[key20] = value20;
    }
}
