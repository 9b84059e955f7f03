/*
 * Plays the startup sequence, then loads the next level. DoIntro fades the first logo texture in
 * over the intro movie, fades the logo out, then fades the movie out. After that it fades a second
 * logo in and out while the soundtrack fades. A key press or mouse click sets skip, which cuts the
 * waiting loops short but not the fade-out waits. Fades are separate coroutines that change the
 * _Color alpha of one of two materials, and DoGUI draws whichever textures are currently set
 * through those materials.
 */
using UnityEngine;
using System.Collections;

public class PlayIntro : GUIBehaviour {

    public Texture syteVik;
    public Texture globalConflicts;
    public MovieTexture introMovie;

    /// <summary>
    /// Both materials use the same inline shader: alpha-blended, no culling, depth or fog, with the
    /// texture multiplied by _Color, so a fade only needs to change _Color's alpha.
    /// </summary>
    static protected Material pixelMaterial = new Material("Shader \"\" { Properties { _Color (\"\", COLOR) = (1,1,1,1)  _MainTex (\"Texture\", ANY) = \"\" {} }SubShader { Pass { Cull Off ZWrite Off ZTest Always Fog { Mode Off } Blend SrcAlpha OneMinusSrcAlpha SetTexture [_MainTex] {constantColor [_Color] combine constant * texture} } } }");
    static protected Material screenMaterial = new Material("Shader \"\" { Properties { _Color (\"\", COLOR) = (1,1,1,1)  _MainTex (\"Texture\", ANY) = \"\" {} }SubShader { Pass { Cull Off ZWrite Off ZTest Always Fog { Mode Off } Blend SrcAlpha OneMinusSrcAlpha SetTexture [_MainTex] {constantColor [_Color] combine constant * texture} } } }");

    private Texture pixelTexture;
    private Texture screenTexture;
    
    private float scale = 1.0f;
    
    private bool skip = false;
    
    private float logoShowTime = 2;
    private float fadeTime     = 0.75f;
    
	void Start () {

        Camera.main.backgroundColor = new Color(0,0,0,0);
        // The first logo starts fully transparent so it can fade in; the movie layer starts
        // opaque.
        pixelMaterial.SetColor("_Color", new Color(1,1,1,0));
        screenMaterial.SetColor("_Color", new Color(1,1,1,1));
        
        Time.timeScale = 1.0f;
        
        skip = false;
        
        Screen.showCursor = false;
        
		StartCoroutine("DoIntro");
	}

    void Update(){
        if (Input.GetKeyDown("escape") || 
            Input.GetKeyDown("space")  || 
            Input.GetMouseButtonDown(0) || 
            Input.GetMouseButtonDown(1)) skip = true;
    }
    
    IEnumerator DoIntro(){
        pixelTexture = syteVik;
        
        SoundTrackManager.get.ChangeMode(SoundTrack.INTRO);
        
        StartCoroutine("FadeIn", new object[]{pixelMaterial, fadeTime});
        
        float time = fadeTime;
        while (time>0 && !skip){time-=Time.deltaTime; yield return 0;}
        
        // Stops the fade at the same moment whether the wait ran out or was skipped, so a skipped
        // fade-in can leave the alpha partly raised.
        StopCoroutine("FadeIn");
        
        screenTexture = introMovie;
        
        introMovie.Play();
        
        time = logoShowTime;
        while (time>0 && !skip){time-=Time.deltaTime; yield return 0;}
        
        StartCoroutine("FadeOut", new object[]{pixelMaterial, fadeTime});
        
        time = (33f-logoShowTime)-fadeTime;
        while (time>0 && !skip){time-=Time.deltaTime; yield return 0;}
        
        StartCoroutine("FadeOut", new object[]{screenMaterial, fadeTime});
        
        time = fadeTime;
        // These waits ignore skip, so a fade-out always runs its full duration.
        while (time>0){time-=Time.deltaTime; yield return 0;}
        
        introMovie.Stop();
        
        screenTexture = null;
        
        // Resets skip so that a press during the movie does not also cut the second logo short.
        skip = false;
        
        screenTexture = globalConflicts;
        
        StartCoroutine("FadeIn", new object[]{screenMaterial, fadeTime});
        
        time = fadeTime+3;
        while (time>0 && !skip){time-=Time.deltaTime; yield return 0;}

        StopCoroutine("FadeIn");
        
        StartCoroutine("FadeOut", new object[]{screenMaterial, fadeTime});
        SoundTrackManager.get.ChangeMode(SoundTrack.NONE, fadeTime);
        
        time = fadeTime;
        while (time>0){time-=Time.deltaTime; yield return 0;}
        
        Screen.showCursor = true;
        
        Application.LoadLevel(" loader");
    }
    
    /// <summary>
    /// Draws the screen texture first and the logo texture on top, each clipped to a rectangle
    /// centred on the current camera.
    /// </summary>
    public override bool DoGUI(Event e){
        if (screenTexture){
            float width;
            float height;
            CalculateWidthHeight(screenTexture, out width, out height);
            
            Rect clippingRect = new Rect((Camera.current.pixelWidth-width)*0.5f, (Camera.current.pixelHeight-height)*0.5f, width, height);
            GUI.PushClip(clippingRect);

            Rect sRect = new Rect(0,0,width, height);
            Handles.DrawGUITexture(sRect, screenTexture, screenMaterial);

            GUI.PopClip();
        }
        
        if (pixelTexture){            
            float width  = pixelTexture.width;
            float height = pixelTexture.height;
            Rect clippingRect = new Rect((Camera.current.pixelWidth-width)*0.5f, (Camera.current.pixelHeight-height)*0.5f, width, height);
            GUI.PushClip(clippingRect);
        
            Rect sRect = new Rect(0,0,width, height);
            Handles.DrawGUITexture(sRect, pixelTexture, pixelMaterial);
        
            GUI.PopClip();
        }
        return true;
    }
    
    /// <summary>
    /// Picks the larger of the two scale factors, so the texture covers the screen and the overflow
    /// is clipped. For example, a 640×480 texture on a 1280×720 screen gives sx = 2 and sy = 1.5,
    /// so it is sized to width: 1280×960, centred with 120 px cut off at the top and at the bottom.
    /// </summary>
    private void CalculateWidthHeight(Texture texture, out float width, out float height){
        float sx = (float)Screen.width  / (float)texture.width;
        float sy = (float)Screen.height / (float)texture.height;
        bool sizeToWidth = false;
        if (sx>=0||sy<0){
            if (sx<sy){
                sizeToWidth = false;
            } else {
                sizeToWidth = true;
            }
        } else {
            if (sx<sy){
                sizeToWidth = true;
            } else {
                sizeToWidth = false;
            }
        }
        if (sizeToWidth){
            width = Screen.width;
            height = width * ((float)texture.height / (float)texture.width);
        } else {
            height = Screen.height;
            width = height * ((float)texture.width / (float)texture.height);
        }
    }
        
    /// <summary>
    /// Raises alpha by duration⁻¹ per second, capped at 1. With 0.75 s, each second adds about
    /// 1.33, so an alpha of 0 reaches 1 by the end.
    /// </summary>
    IEnumerator FadeIn(params object[] parameters){
        Material material = (Material)parameters[0];
        float duration    = (float)parameters[1];
        float rate    = 1.0f/duration;
        
        while (duration>0){
            Color col = material.GetColor("_Color");
            col.a = Mathf.Min(col.a+Time.deltaTime*rate, 1.0f);
            material.SetColor("_Color", col);
            duration-=Time.deltaTime;
            yield return 0;
        }
    }
    
    /// <summary>
    /// Mirror of FadeIn: it lowers alpha at the same rate, floored at 0.
    /// </summary>
    IEnumerator FadeOut(params object[] parameters){
        Material material = (Material)parameters[0];
        float duration    = (float)parameters[1];
        float rate    = 1.0f/duration;
        
        while (duration>0){
            Color col = material.GetColor("_Color");
            col.a = Mathf.Max(col.a-Time.deltaTime*rate, 0f);
            material.SetColor("_Color", col);
            duration-=Time.deltaTime;
            yield return 0;
        }
    }
    
    IEnumerator FadeBackgroundToBlack(float time){
        float rate = 1.0f/time;
        while (time>0){
            Color col = (Camera.main.backgroundColor-(new Color(Time.deltaTime*rate, Time.deltaTime*rate, Time.deltaTime*rate, 0f)));
            Camera.main.backgroundColor = col;
            col.r = Mathf.Max(col.r, 0);
            col.g = Mathf.Max(col.g, 0);
            col.b = Mathf.Max(col.b, 0);
            col.a = 0;
            Camera.main.backgroundColor = col;
            time-=Time.deltaTime;
            yield return 0;
        }
    }
}
