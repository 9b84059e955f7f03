using UnityEngine;
using System.Collections;

/// <summary>
/// Waits for a click on a MapRegion or a Faction. The pick gives it back in Retval.value once its
/// coroutine is done, or null when the pick is cancelled with escape or the right button.
/// </summary>
public class MapClicker : MonoBehaviour
{
    public class Retval
    {
        public Coroutine coroutine;
        public object value;
    }

    private static MapClicker instance;

    public static Retval PickRegion()
    {
        return Pick(typeof(MapRegion));
    }

    public static Retval PickFaction()
    {
        return Pick(typeof(Faction));
    }

    private static Retval Pick(System.Type type)
    {
        if (!instance)
            instance = new GameObject("MapClicker").AddComponent(typeof(MapClicker)) as MapClicker;
        Retval r = new Retval();
        r.coroutine = instance.StartCoroutine("WaitForPick", new object[] { type, r });
        return r;
    }

    private IEnumerator WaitForPick(object[] args)
    {
        System.Type type = (System.Type)args[0];
        Retval r = (Retval)args[1];
        while (true)
        {
            // Starts looking from the next frame, so the click that began the pick is not taken.
            yield return 0;
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
                yield break;
            RaycastHit hit;
            if (Input.GetMouseButtonDown(0) && Camera.main
                && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, -1))
            {
                Component picked = hit.collider.GetComponent(type);
                if (picked != null)
                {
                    r.value = picked;
                    yield break;
                }
            }
        }
    }
}
