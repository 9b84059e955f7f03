/*
 * Swaps the main texture on one object in the NPC's hierarchy, found by using the name of the
 * chosen enum value as a tag, and finishes straight away.
 */
using UnityEngine;

[AddComponentMenu("Action/Change Texture")]
public class ChangeTextureAction : Action
{
    public enum TextureTag{MeshOne, MeshTwo, MeshThree, MeshFour }

    public Texture newTexture;
    public TextureTag objectTag;

    public ChangeTextureAction() : base() { }

    public override void StartAction(NPC npc)
    {
        base.StartAction( npc );
        // The tag string is the enum name, such as "MeshOne", so the object is found only if its
        // tag uses exactly that name.
        GameObject go = Utilities.GetObjectByTag(npc.gameObject, objectTag.ToString());

        if (go != null)
        {
            Renderer r = go.GetComponent(typeof(Renderer)) as Renderer;
            // Renderer.material gives this renderer its own material instance, so other objects
            // sharing the material keep their texture.
            if (r != null)
                r.material.mainTexture = newTexture;
            else
                Debug.LogWarning(go.name + " doesn't have a material component attached");
        }
        else
            Debug.LogWarning("No object with tag: " + objectTag + " found in the hierachy on " + npc.name);
        
    }

    public override bool Execute(NPC npc)
    {
        base.Execute(npc);
        return npc.PopQueue(this);
    }

    public override string GetLabel(bool adv)
    {
        return "Change " + (!adv ? "texture" : "\"" + objectTag + "\"");
    }

    public override string ToString()
    {
        return "ChangeTextureAction. Texture: " + (newTexture != null ? newTexture.name : "null") + ", tag: " + objectTag; 
    }

}
