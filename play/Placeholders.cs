using System;
using UnityEngine;

/// The start's placeholder art and its way of building scene objects and prefab assets: blank
/// textures, silent clips with lengths, objects made inactive so that their fields are set before
/// they wake, as a scene's saved fields are.
public static class Placeholder
{
	public static Texture2D Texture(string name, int width = 64, int height = 64)
	{
		Texture2D t = new Texture2D(width, height);
		t.name = name;
		return t;
	}

	/// Three textures of a language button: on, active hover, normal.
	public static Texture[] Flag(string language)
	{
		return new Texture[] { Texture(language + " flag on", 32, 20), Texture(language + " flag hover", 32, 20), Texture(language + " flag", 32, 20) };
	}

	public static AudioClip Clip(string name, float length)
	{
		return new AudioClip(name, length);
	}

	/// An animation clip: a name and a length.
	public static AnimationClip Animation(string name, float length)
	{
		return new AnimationClip(name, length);
	}

	public static GUISkin Skin(string name)
	{
		GUISkin skin = new GUISkin();
		skin.name = name;
		return skin;
	}

	/// An inactive object: set its components' fields, then Activate it to wake it.
	public static GameObject Object(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.active = false;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	public static T Get<T>(GameObject go) where T : Component
	{
		return (T)go.GetComponent(typeof(T));
	}

	/// Wakes the objects in order, as a scene wakes its objects when it loads.
	public static void Activate(params GameObject[] objects)
	{
		foreach (GameObject go in objects) go.active = true;
	}

	/// A prefab asset: out of the scene, registered under its resource path.
	public static GameObject Prefab(string path, GameObject go)
	{
		Resources.Register(path, go);
		go.active = true;
		return go;
	}

	public static GameObject MainCamera()
	{
		GameObject go = Object("Main Camera", typeof(Camera), typeof(GUILayer), typeof(AudioListener));
		go.tag = "MainCamera";
		return go;
	}
}
