using UnityEngine;
using System;

/// <summary>
/// Holds the scene's lighting sets (lightmaps and cubemaps baked by CubeLightRenderer) and makes
/// one of them the set in use, in its low or high dynamic range form.
/// </summary>
public class CubeLightManager : MonoBehaviour
{
    [Serializable]
    public class LightSettings
    {
        public Texture2D lightMap0;
        public Texture2D lightMap1;
        public Texture2D lightMap2;
        public Cubemap diffuseCubemap;
        public Cubemap specularCubemap;
        public Cubemap skinCubemap;
        public Cubemap diffuseHDRCubemap;
        public Cubemap specularHDRCubemap;
        public Cubemap skinHDRCubemap;
        public float hdrExposure = 1;

        /// <summary>
        /// Makes these maps the ones in use; hdr picks the high dynamic range cubemaps.
        /// </summary>
        public void Apply(CubeLightManager manager, bool hdr)
        {
            manager.inUse = this;
            manager.lightMaps = new Texture2D[] { lightMap0, lightMap1, lightMap2 };
            manager.cubemaps = hdr
                ? new Cubemap[] { diffuseHDRCubemap, specularHDRCubemap, skinHDRCubemap }
                : new Cubemap[] { diffuseCubemap, specularCubemap, skinCubemap };
            Shader.SetGlobalFloat("_HDRExposure", hdr ? hdrExposure : 1);
        }
    }

    /// <summary>
    /// None leaves the maps as they are (CubeLightRenderer previews its debug set then); NORMAL is
    /// the daylight set.
    /// </summary>
    public enum Lighting { None, NORMAL, DEBUG, DAWN, SUNSHINE, NIGHT, CLOUDY }

    public LightSettings debug;
    public LightSettings dawn;
    public LightSettings sunshine;
    public LightSettings night;
    public LightSettings cloudy;

    [HideInInspector]
    public Texture2D[] lightMaps;
    [HideInInspector]
    public Cubemap[] cubemaps;

    private static CubeLightManager instance;
    private LightSettings inUse;
    private Lighting m_Lighting = Lighting.NORMAL;
    private bool m_Hdr = false;

    public static CubeLightManager get
    {
        get { return instance; }
    }

    void Awake()
    {
        instance = this;
        lighting = m_Lighting;
    }

    public Lighting lighting
    {
        get { return m_Lighting; }
        set
        {
            m_Lighting = value;
            Apply(m_Hdr);
        }
    }

    public bool hdr
    {
        get { return m_Hdr; }
        set
        {
            m_Hdr = value;
            Apply(value);
        }
    }

    public void Apply(bool hdr)
    {
        LightSettings settings = GetSettings(m_Lighting);
        if (settings != null)
            settings.Apply(this, hdr);
    }

    public float hdrExposure()
    {
        return inUse != null ? inUse.hdrExposure : 1;
    }

    private LightSettings GetSettings(Lighting l)
    {
        switch (l)
        {
            case Lighting.NORMAL: return sunshine;
            case Lighting.DEBUG: return debug;
            case Lighting.DAWN: return dawn;
            case Lighting.SUNSHINE: return sunshine;
            case Lighting.NIGHT: return night;
            case Lighting.CLOUDY: return cloudy;
        }
        return null;
    }
}
