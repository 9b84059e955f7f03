/*
 * Other code sets title and text. Rebuild copies them into the shown fields, turning each closing
 * paragraph tag into a line break and dropping all other tags. DoGUI draws them in a window near
 * the bottom right corner, and draws nothing while both are empty.
 */
using UnityEngine;

/// <summary>
/// Shows the running action's title and text (HTML paragraphs); Rebuild shows what they hold now.
/// </summary>
public class ActionMgr : GUIBehaviour
{
    public static ActionMgr instance;

    public string title = "";
    public string text = "";

    private string shownTitle = "";
    private string shownText = "";

    void Awake()
    {
        instance = this;
    }

    public void Rebuild()
    {
        shownTitle = title;
        // For example, "<p>A</p><p>B</p>" becomes "A\nB\n", which the trim leaves as "A\nB".
        shownText = System.Text.RegularExpressions.Regex.Replace(text.Replace("</p>", "\n"), "<[^>]*>", "").Trim();
    }

    public override bool DoGUI(Event e)
    {
        if (shownTitle == "" && shownText == "")
            return false;
        Rect r = new Rect(Screen.width - 330, Screen.height - 230, 320, 220);
        if (GUI.BeginWindow(r, shownTitle))
            GUI.Label(new Rect(10, 10, 300, 180), shownText);
        GUI.EndWindow();
        return false;
    }
}
