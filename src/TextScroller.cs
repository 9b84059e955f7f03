/*
 * Plays a scrolling text over a slideshow. PlayText runs as a coroutine: it keeps at most six
 * random pictures from PhotoList and splits the title from the body at the first newline. It then
 * advances currentScroll each unpaused frame until the computed time runs out or skip is set.
 * SwitchPicture runs alongside and steps pictureIndex so the pictures span that time. While
 * drawText is true, DoGUI draws the boxes, clipped text, current picture and pause and skip
 * buttons. One instance is kept in a static field and survives scene loads; later ones destroy
 * their GameObject.
 */
using System.Collections;
using UnityEngine;


public class TextScroller : GUIBehaviour
{
  const float fadeTime = 1.0f;
  
  static TextScroller instance;
  public static TextScroller get
  {
    get
    {
      // Logs an error and returns null when no instance is registered.
      if (instance)
        return instance;
      else
      {
        Debug.LogError("Could not find TextScroller");
        return null;
      }
    }
  }
  
  public Texture background;
  public GUIStyle backgroundBox, innerBox, scrollText, seperatorLine, button;
  
  GUI.Content text, title;
  bool drawText = false, skip = false, paused = false;
  public Texture[] pictures;
  int pictureIndex = 0;
  
  
  float fadePos = 0;
  float scrollSpeed = 10;
  float currentScroll = 0;
  
  float textHeight = 20;
  float timePerPicture = 1.0f;
  
  void Awake()
  {
    if (instance == null)
      instance = this;
  }
  void Start()
  {
    Application.DontDestroyOnLoad(this);
    
    if (instance != null && instance != this)
    {
      Destroy(gameObject);
    }
  }
  
  
  public IEnumerator PlayText(string textToPlay)
  {
    ArrayList pics = new ArrayList(PhotoList.get.slideshow);
    
    // Random.Range's integer upper bound is exclusive, so every index is valid.
    while (pics.Count > 6)
      pics.Remove(pics[Random.Range(0,pics.Count)]);
    
    pictures = pics.ToArray(typeof(Texture)) as Texture[];
    
    int indexEol = textToPlay.IndexOf('\n');
    
    if (indexEol != -1)
    {
      title = new GUI.Content(textToPlay.Substring(0, indexEol));
      text = new GUI.Content(textToPlay.Substring(indexEol+1));
    }
    else
    {
      Debug.LogWarning("No title found for extro: "+textToPlay);
      title = new GUI.Content("");
      text = new GUI.Content(textToPlay);
    }
    
    
    drawText = true;
    
    // Measured at width 478, the same width the label is drawn at.
    textHeight = scrollText.CalcHeight(text, 478);
    currentScroll = -textHeight;
    
    float scrollTime = textHeight / scrollSpeed;
    // With textHeight 820 and speed 10 this gives (820 + 180) / 10 = 100 seconds; 180 equals the
    // clip view's height.
    scrollTime += 180 / scrollSpeed;
    
    // 100 seconds, six pictures and one-second fades give (100 - 5) / 6 ≈ 15.8 seconds each.
    timePerPicture = (scrollTime - fadeTime * (pictures.Length-1)) / pictures.Length;
    
    // Stopping first makes a repeated PlayText restart the slideshow from the first picture.
    StopCoroutine("SwitchPicture");
    StartCoroutine("SwitchPicture");
    
    // Scroll!
    while (scrollTime > 0 && !skip)
    {
      if (!paused)
      {
        currentScroll += Time.deltaTime * scrollSpeed;
        scrollTime -= Time.deltaTime;
      }
      yield return 0;
    }
    
    // Clearing skip lets the next PlayText run in full.
    drawText = false;
    skip = false;
    StopCoroutine("SwitchPicture");
  }
  
  IEnumerator SwitchPicture()
  {
    pictureIndex = 0;
    // Stops on the last picture and holds it.
    while (pictureIndex < pictures.Length-1)
    {
      yield return new WaitForSeconds(timePerPicture);
      pictureIndex++;
    }
  }
  
  public override bool DoGUI(Event e)
  {
    if (drawText)
    {
      if (background)
        GUI.DrawAspectTexture(background, 4.0f/3.0f, true);
      
      SeriousGUI.BeginCenterView();
      
      Rect backgroundBoxRect = new Rect(147, 102, 732, 620);
      GUI.Box(backgroundBoxRect, title, backgroundBox);
      
      Rect separatorLineRect = new Rect(179, 690, 674, 2);
      GUI.Box(separatorLineRect, "", seperatorLine);
      
      Rect innerBoxRect = new Rect(180, 196, 674, 487);
      GUI.Box(innerBoxRect, "", innerBox);
      
      Rect innerViewRect = new Rect(280, 219, 498, 180);
      
      // Text outside the view is clipped and the label is offset by currentScroll.
      GUI.PushClip(innerViewRect, 0, currentScroll);
      
      Rect textRect = new Rect(0, 0, 478, textHeight);
      GUI.Label(textRect, text, scrollText);
      
      GUI.PopClip();
      
      
      // A null picture entry is simply not drawn.
      if (pictures[pictureIndex])
      {
        Rect pictureRect = new Rect(282, 412, 474, 239);
        GUI.DrawTexture(pictureRect, pictures[pictureIndex]);
      }
      
      Rect pauseSpoolRect = new Rect(179, 140, 254, 36);
      GUI.ToggleButton(pauseSpoolRect, ref paused, Local.GUI["PauseSlideShow"], button);
      
      Rect skipRect = new Rect(598, 140, 254, 36);
      if (GUI.ActionButton(skipRect, Local.GUI["SkipSlideShow"], button))
        skip = true;
      
      SeriousGUI.EndCenterView();
    }
    return true;
  }
  
  public void Skip()
  {
    skip = true;
  }
  public void TogglePause()
  {
    paused = !paused;
  }
}
