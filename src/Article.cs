/*
 * Holds one newspaper article: three quotes, a mission index, the selected photo and headline
 * indices, a news value and two alignment values. GetArrayList and SetArrayList turn these into a
 * nine-entry ArrayList and back, using the same order. Draw renders the article in a 479x704
 * window. Its styles and textures come from a WriteArticle resource that is loaded on first use
 * and kept in a static field shared by every instance. The window's fixed layout rectangles are
 * built in the constructor.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Article.
/// </summary>
public class Article : IStorable
{
	// save variables
	
	public string[] quotes;
	/// <summary>
	/// Draw uses this index to pick the headline list in ArticleHeadline.Get and the photo list in
	/// PhotoList.GetPhotos.
	/// </summary>
	public int missionIdx;
	public int selectedPhoto;
	public int selectedHeadline;
	public int newsValue;
	public int isrAlign;
	public int palAlign;
	
	// misc
	private Rect[,] newsRects;
	public Article()
	{
		quotes = new string[3] { "", "", "" };
		// -1 means nothing is chosen, and Draw skips the photo or headline while its index is -1.
		selectedPhoto = -1;
		selectedHeadline = -1;
		
		// These are window-relative positions read by Draw; the first index only ever takes the
		// value 0.
		newsRects = new Rect[1,8];
		newsRects[0,0] = new Rect(33 ,195,135,345);	// quote1
		newsRects[0,1] = new Rect(176,195,269,156);	// quote2
		newsRects[0,2] = new Rect(176,49 ,269,137);	// quote3
		newsRects[0,3] = new Rect(33 ,545,412,74);	// title
		newsRects[0,4] = new Rect(176,355,269,185);	// photo
		newsRects[0,5] = new Rect(33 ,49 ,128,137);	// news value
		newsRects[0,6] = new Rect(33 ,193,412,2);	// first gold line
		newsRects[0,7] = new Rect(168,200,2,340);	// second gold line
	}
	
	/// <summary>
	/// Load the specified arr.
	/// </summary>
	/// <param name="arr">
	/// A <see cref="System.Collections.ArrayList"/>
	/// </param>
	public void SetArrayList(System.Collections.ArrayList arr)
	{
		// Reads entries in the order GetArrayList writes them, so it needs at least nine entries:
		// strings at 0-2 and boxed ints at 3-8, or an index or cast throws.
		quotes[0] = (string)arr[0];
		quotes[1] = (string)arr[1];
		quotes[2] = (string)arr[2];
		missionIdx = (int)arr[3];
		selectedPhoto = (int)arr[4];
		selectedHeadline = (int)arr[5];
		newsValue = (int)arr[6];
		isrAlign = (int)arr[7];
		palAlign = (int)arr[8];
	}
	
	public System.Collections.ArrayList GetArrayList()
	{
		// This order is the saved layout, and SetArrayList must match any change to it.
		System.Collections.ArrayList arr = new System.Collections.ArrayList();
		arr.Add(quotes[0]);
		arr.Add(quotes[1]);
		arr.Add(quotes[2]);
		arr.Add(missionIdx);
		arr.Add(selectedPhoto);
		arr.Add(selectedHeadline);
		arr.Add(newsValue);
		arr.Add(isrAlign);
		arr.Add(palAlign);
		
		return arr;
	}
	
	
	// Loaded reference
	static private WriteArticle s_WriteArticle;
	
	public void Draw(Vector2 bottomLeft, int paperType)
	{
		if (s_WriteArticle == null)
		{
			// In the editor the loaded asset is used directly; outside the editor an instantiated
			// copy is kept.
			if (Application.isEditor)
			{
				s_WriteArticle = (WriteArticle)Resources.Load("Settings/Writearticle", typeof(WriteArticle));
				if(s_WriteArticle == null)
				{
					// Returns without drawing, and because s_WriteArticle stays null the next Draw
					// call tries the load again.
					Debug.LogError("Unable to load Resources/Settings/WriteArticle prefab");
					return;
				}
			}
			else
			{
				s_WriteArticle = (WriteArticle)Object.Instantiate(Resources.Load("Settings/Writearticle", typeof(WriteArticle)));
				if(s_WriteArticle == null)
				{
					Debug.LogError("Unable to load Resources/Settings/WriteArticle prefab");
					return;
				}
			}
		}
		
		WriteArticle.PaperLayout paper = null;
		// paperType must be 0, 1 or 2; any other value leaves paper null before it is read below.
		switch(paperType){
			case 0: paper = s_WriteArticle.paper1;break;
			case 1: paper = s_WriteArticle.paper2;break;
			case 2: paper = s_WriteArticle.paper3;break;
		}
		
		Rect pos1 = new Rect(bottomLeft.x, bottomLeft.y, 479, 704);
		if (GUI.BeginWindow(pos1, "", s_WriteArticle.paperBox))
		{
			// paper image:
			
			Texture paperTexture = null;
			switch(paperType){
				case 0: paperTexture = s_WriteArticle.paper1.topImage;break;
				case 1: paperTexture = s_WriteArticle.paper2.topImage;break;
				case 2: paperTexture = s_WriteArticle.paper3.topImage;break;
			}
			Rect paperRect = new Rect( 34, 624, paper.topImage.width, paper.topImage.height );
			GUI.DrawTexture(paperRect, paperTexture);
			
			// headline:
			Rect headlineRect = new Rect( 34, 2, paper.bottomImage.width, paper.bottomImage.height );
			GUI.DrawTexture(headlineRect, paper.bottomImage);
			
			if (selectedHeadline != -1)
				GUI.Label(newsRects[0,3], ArticleHeadline.Get(missionIdx, selectedHeadline), paper.headline);
			
			// quotes:
			GUI.Label(newsRects[0,0], quotes[0], paper.text1);
			GUI.Label(newsRects[0,1], quotes[1], paper.text2);
			GUI.Label(newsRects[0,2], quotes[2], paper.text3);
			
			// lines:
			GUI.Box(newsRects[0,6], "", paper.lines);
			GUI.Box(newsRects[0,7], "", paper.lines);

			// photo:
			
			if (selectedPhoto != -1)
				GUI.DrawTexture(newsRects[0,4], PhotoList.GetPhotos(missionIdx)[selectedPhoto]);
			
		}
		
		GUI.EndWindow();
	}
	
}
