/*
 * Holds each mission's photo and icon textures in a prefab, loaded from Resources the first time
 * get is used. GetPhotos maps mission index 0 to 5 onto the six photo arrays. It returns a shared
 * empty array when the index is out of range or the resource fails to load.
 */
using UnityEngine;

public class PhotoList : MonoBehaviour {
	public Texture[] mis1Photos;
	public Texture mis1Icon;
	
	public Texture[] mis2Photos;
	public Texture mis2Icon;
	
	public Texture[] mis3Photos;
	public Texture mis3Icon;
	
	public Texture[] mis4Photos;
	public Texture mis4Icon;
	
	public Texture[] mis5Photos;
	public Texture mis5Icon;
	
	public Texture[] mis6Photos;
	public Texture mis6Icon;
	
	public Texture[] slideshow;
	
	
	/// <summary>
	/// Shared zero-length array, so callers get an empty array instead of null.
	/// </summary>
	private static Texture[] dummy = new Texture[0];

	#region SINGLETON
	private static PhotoList s_PhotoList = null;
	public static PhotoList get{
		get{
			if( s_PhotoList == null ){
				// ok now we must try to load it from the resource
				s_PhotoList = (PhotoList) Resources.Load("Settings/PhotoList", typeof(PhotoList));
				// NOW at the least LOG IT!
				if( s_PhotoList == null ){
					Debug.LogError("Unable to load Resources/Settings/Photolist prefab");
				}
			}
			return s_PhotoList;
		}
	}
	#endregion
	
	/// <summary>
	/// Unity's bool conversion of the object is false when the resource failed to load.
	/// </summary>
	public static Texture[] GetPhotos( int missionIdx )
	{
		// This will force a load
		if(!PhotoList.get)
			return dummy;
		
		// Indexes are zero-based: 0 gives mis1Photos and 5 gives mis6Photos, while 6 or -1 logs
		// and returns dummy.
		if(missionIdx == 0)
			return get.mis1Photos;
		if(missionIdx == 1)
			return get.mis2Photos;
		if(missionIdx == 2)
			return get.mis3Photos;
		if(missionIdx == 3)
			return get.mis4Photos;
		if(missionIdx == 4)
			return get.mis5Photos;
		if(missionIdx == 5)
			return get.mis6Photos;
		
		Debug.LogError("Unable to find pictures for mission '" + missionIdx + "'" );
		return dummy;
	}
	
	void Start () {
		// Any instance other than the one get returns destroys its GameObject. The instance get
		// returns survives scene loads.
		if( get != null && get != this ){
			Destroy( gameObject );
		}
		if( get == this ){
			Application.DontDestroyOnLoad( this );
		}
	}
	

}
