// Stand-in for 2D Toolkit's sprite collections: tk2dSpriteCollectionData (a component holding named
// sprite definitions) and tk2dSpriteDefinition. There is no art: a definition is a name and a size.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>One sprite of a collection: its name, and (internally) its size and centre in collection units.</summary>
[Serializable]
public class tk2dSpriteDefinition
{
    public string name;
    /// <summary>Width and height in collection units (128 x 128 unless defined).</summary>
    internal Vector2 size = new Vector2(tk2dSpriteCollectionData.DefaultSpriteSize, tk2dSpriteCollectionData.DefaultSpriteSize);
    /// <summary>Centre of the sprite's rectangle relative to its origin (zero: centred).</summary>
    internal Vector2 center;
}

/// <summary>
/// A sprite collection. Sprite ids are indices into its definition list. It takes any name: an unknown
/// name gets a new 128 x 128 definition and the next id.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
    internal const float DefaultSpriteSize = 128f;

    internal List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();
    [NonSerialized] Dictionary<string, int> byName;
    [NonSerialized] int indexedCount;

    /// <summary>The collection to use at run time (itself: there are no platform variants).</summary>
    public tk2dSpriteCollectionData inst { get { return this; } }

    /// <summary>The id of the named sprite (made on demand), or -1 for no name.</summary>
    public int GetSpriteIdByName(string name)
    {
        if (name == null) return -1;
        Dictionary<string, int> map = Index();
        if (map.TryGetValue(name, out int id)) return id;
        return Add(name, DefaultSpriteSize, DefaultSpriteSize);
    }

    /// <summary>The named sprite's definition (made on demand), or null for no name.</summary>
    public tk2dSpriteDefinition GetSpriteDefinition(string name)
    {
        return GetDefinition(GetSpriteIdByName(name));
    }

    internal tk2dSpriteDefinition GetDefinition(int id)
    {
        return id >= 0 && id < spriteDefinitions.Count ? spriteDefinitions[id] : null;
    }

    /// <summary>Name to id; rebuilt when the definition list changed length (the host may edit it).</summary>
    Dictionary<string, int> Index()
    {
        if (byName == null || indexedCount != spriteDefinitions.Count)
        {
            byName = new Dictionary<string, int>();
            for (int i = 0; i < spriteDefinitions.Count; i++)
                if (spriteDefinitions[i] != null && spriteDefinitions[i].name != null && !byName.ContainsKey(spriteDefinitions[i].name))
                    byName[spriteDefinitions[i].name] = i;
            indexedCount = spriteDefinitions.Count;
        }
        return byName;
    }

    int Add(string name, float width, float height)
    {
        Dictionary<string, int> map = Index();
        spriteDefinitions.Add(new tk2dSpriteDefinition { name = name, size = new Vector2(width, height) });
        int id = spriteDefinitions.Count - 1;
        if (!map.ContainsKey(name)) map[name] = id;
        indexedCount = spriteDefinitions.Count;
        return id;
    }

    // ---------------------------------------------------------------- host API (public for the host and tests)

    /// <summary>HOST API. Makes a collection as an asset (outside the scene, so scene loads keep it).</summary>
    public static tk2dSpriteCollectionData Create(string name)
    {
        using (Engine.AssetScope())
        {
            GameObject go = new GameObject(name);
            return go.AddComponent<tk2dSpriteCollectionData>();
        }
    }

    /// <summary>HOST API. Defines (or resizes) a named sprite, in collection units; returns its id.</summary>
    public int DefineSprite(string name, float width, float height)
    {
        if (Index().TryGetValue(name, out int id))
        {
            spriteDefinitions[id].size = new Vector2(width, height);
            return id;
        }
        return Add(name, width, height);
    }

    static tk2dSpriteCollectionData shared;

    /// <summary>The shared collection that a sprite without a collection falls back to.</summary>
    internal static tk2dSpriteCollectionData Default
    {
        get
        {
            if (ReferenceEquals(shared, null) || shared.m_destroyed) shared = Create("DefaultCollection");
            return shared;
        }
    }
}
