/*
 * Holds ten inspector string fields and, once started, runs a coroutine that does nothing except
 * yield every frame, forever.
 */
using UnityEngine;
using System.Collections;

public class AnimationTester : MonoBehaviourExt {
    public string name1;
    public string name2;
    public string name3;
    public string name4;
    public string name5;
    public string name6;
    public string name7;
    public string name8;
    public string name9;
    public string name10;

    // Use this for initialization
    void Start () 
    {
        StartCoroutine ("Go");
    }

    IEnumerator Go()
    {
        while (true)
        {
            yield return null;
        }
    }

}
