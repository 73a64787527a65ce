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
/// A sprite collection. Sprite ids are indices into its definition list. A placeholder collection
/// (the default for one made by AddComponent or <see cref="Create"/>) takes any name: an unknown name
/// gets a new 128 x 128 definition and the next id. A strict one (placeholder false) knows only the
/// names defined with <see cref="DefineSprite"/>: GetSpriteIdByName answers -1 and GetSpriteDefinition
/// null for others.
/// </summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
    internal const float DefaultSpriteSize = 128f;

    /// <summary>Placeholder collections make a definition for any name asked for.</summary>
    internal bool placeholder = true;
    internal List<tk2dSpriteDefinition> spriteDefinitions = new List<tk2dSpriteDefinition>();
    [NonSerialized] Dictionary<string, int> byName;
    [NonSerialized] int indexedCount;

    /// <summary>The collection to use at run time (itself: there are no platform variants).</summary>
    public tk2dSpriteCollectionData inst { get { return this; } }

    /// <summary>The id of the named sprite (made on demand in a placeholder collection), or -1.</summary>
    public int GetSpriteIdByName(string name)
    {
        if (name == null) return -1;
        Dictionary<string, int> map = Index();
        if (map.TryGetValue(name, out int id)) return id;
        if (!placeholder) return -1;
        return Add(name, DefaultSpriteSize, DefaultSpriteSize);
    }

    /// <summary>The named sprite's definition (made on demand in a placeholder collection), or null.</summary>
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

    /// <summary>
    /// HOST API. Makes a collection as an asset (outside the scene, so scene loads keep it):
    /// placeholder true takes any sprite name; false knows only the names given to DefineSprite.
    /// </summary>
    public static tk2dSpriteCollectionData Create(string name, bool placeholder = true)
    {
        using (Engine.AssetScope())
        {
            GameObject go = new GameObject(name);
            tk2dSpriteCollectionData c = go.AddComponent<tk2dSpriteCollectionData>();
            c.placeholder = placeholder;
            return c;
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

    /// <summary>The shared placeholder collection that a sprite without a collection falls back to.</summary>
    internal static tk2dSpriteCollectionData Default
    {
        get
        {
            if (ReferenceEquals(shared, null) || shared.m_destroyed) shared = Create("DefaultCollection", true);
            return shared;
        }
    }
}
