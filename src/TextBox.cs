/*
 * A GUI message box with a title, scrolling text and one button that runs a callback. Create
 * spawns a GameObject with a TextBox and fills in its fields. It also registers the box in a
 * static list, which others read as a copy through textBoxes. Draw lays out a fixed 710×574 window
 * with a scrolling label and a right-aligned button. Pressing the button closes the box and then
 * runs the callback. In play mode DoGUI returns false without drawing; otherwise it replaces the
 * text with a fixed sample and draws.
 */
using System.Collections;
using UnityEngine;

public class TextBox : GUIBehaviour
{
  public GUIStyle background;
  public GUIStyle textStyle;
  
  private const int margin = 30;
  private const int scrollWidth = 15;
  private const int buttonHeight = 20;
  private Rect boxR;
  private string text;
  private string title;
  private string buttonText;
  private CallBack callBack;
  private Vector2 notebookScrollPos;
  private float textScroll = -1f;
  private static ArrayList boxes = new ArrayList();
  private static GUISkin skin = null;
  
  public static ArrayList textBoxes
  {
    get
    {
      // A shallow copy, so callers can iterate while Close removes entries.
      return boxes.Clone() as ArrayList;
    }
  }
  
  /// <summary>
  /// Opens a box of the given size, centred on the screen; IngameGUI draws the open boxes.
  /// </summary>
  public static TextBox Create(Vector2 size, string title, string text, string buttonText, CallBack callBack)
  {
    TextBox box = new GameObject("TextBox").AddComponent(typeof(TextBox)) as TextBox;
    // A 1024-wide screen and size.x 400 give x = 312.
    box.boxR = new Rect((Screen.width - size.x) / 2, (Screen.height - size.y) / 2, size.x, size.y);
    box.title = title;
    box.text = text;
    box.buttonText = buttonText;
    box.callBack = callBack;
    boxes.Add(box);
    return box;
  }

  public static void SetSkin(GUISkin skin)
  {
    TextBox.skin = skin;
  }

  public override bool DoGUI(Event e)
  {
    if (Application.isPlaying)
      return false;
    
    // Testtext!
    text = 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blahblah dorem ipsum" + 
      "Blah blahblah dorem ipsum" + 
      "Blah blahblah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum a\n" +
      "Blah blah blah blah dorem ipsum\n\n\n\t" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum\n" + 
      "Blah blah blah blah dorem ipsum\n\n\n\t" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum\n" + 
      "Blah blah blah blah dorem ipsum\n\n\n\t" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum\n" + 
      "Blah blah blah blah dorem ipsum\n\n\n\t" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum\n" + 
      "Blah blah blah blah dorem ipsum\n\n\n\t" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum\n" + 
      "Blah blah blah blah dorem ipsum\n\n\n\t" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum\n" + 
      "Blah blah blah blah dorem ipsum\n\n\n\t" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum" + 
      "Blah blah blah blah dorem ipsum\n";
    return Draw(e);
  }
  
  public bool Draw(Event e)
  {
    if (skin != null)
      GUI.skin = skin;
    
    // Integer maths on a 1024×768 screen gives a window at (157, 97).
    Rect r = new Rect((Screen.width-710)/2, (Screen.height-574)/2, 710, 574);
    
   
    GUILayout.BeginFixedWindow(r, title, background);
    

    // The offset is passed by ref so the scroll position persists in this field between frames.
    GUILayout.BeginScrolling(ref notebookScrollPos, GUILayout.Height(400));
    
    GUILayout.Label(text, textStyle);
    

    GUILayout.EndScrolling();
    
    GUILayout.Space(20);
    
    GUILayout.Horizontal();
    // Flexible space pushes the button to the right; 40 units follow it.
    GUILayout.FlexiSpace();
    

    if (GUILayout.ActionButton(new GUI.Content(buttonText)))
    {
      // Closing first means the box is already out of the list when the callback runs.
      Close();
      callBack();
    }
    GUILayout.Space(40);
    
    
    GUILayout.End();
    GUILayout.EndWindow();
    
    return true;
    

  }
  
  public void Close()
  {
    boxes.Remove(this);
    
    // With other behaviours on the object or its children, only this component is removed;
    // otherwise the whole GameObject goes.
    if (
      GetComponentsInChildren(typeof(MonoBehaviour)).Length > 1)
      Destroy(this);
    else
      Destroy(gameObject);
  }
  
  public delegate void CallBack();
}
