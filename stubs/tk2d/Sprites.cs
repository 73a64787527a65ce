// Stand-in for 2D Toolkit's sprites: tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dClippedSprite,
// tk2dSpriteFromTexture and the static sprite batcher. Nothing is drawn: a sprite holds its collection,
// sprite id, colour, scale and sorting order, and reports its size (GetBounds, and the Renderer's bounds).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The sprite base. A sprite shows one definition of a sprite collection, picked by name or id.
/// Its local bounds are the definition's size (128 x 128 unless the collection defines a size, or a
/// texture's size over pixelsPerMeter for tk2dSpriteFromTexture) times <see cref="scale"/>; a sprite
/// with no sprite set has empty bounds.
/// Subclasses in the Game assembly (the project's skew sprites) may override the protected hooks
/// and use the internal members (the Game assembly sees them through InternalsVisibleTo).
/// The base declares no Unity messages (Awake, Update, ...), so a subclass may declare any of them.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour, IBoundsSource
{
    public enum Anchor
    {
        LowerLeft, LowerCenter, LowerRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        UpperLeft, UpperCenter, UpperRight,
    }

    /// <summary>The collection the sprite id refers to (null: no sprite set yet).</summary>
    internal tk2dSpriteCollectionData collection;
    /// <summary>The current sprite's id in <see cref="collection"/>, or -1.</summary>
    internal int spriteId = -1;
    internal Color m_color = Color.white;
    internal Vector3 m_scale = Vector3.one;
    internal int m_sortingOrder;

    public Color color
    {
        get { return m_color; }
        set { m_color = value; OnPropertiesChanged(); }
    }

    public Vector3 scale
    {
        get { return m_scale; }
        set { m_scale = value; OnPropertiesChanged(); }
    }

    public int SortingOrder
    {
        get { return m_sortingOrder; }
        set { m_sortingOrder = value; OnPropertiesChanged(); }
    }

    /// <summary>
    /// Shows the named sprite of the sprite's collection. A sprite that has no collection yet (as a
    /// sprite from a host-written prefab) uses the shared placeholder collection
    /// (<see cref="tk2dSpriteCollectionData.Default"/>), as a Unity prefab's sprite always has one.
    /// </summary>
    public bool SetSprite(string name)
    {
        return SetSprite(collection != null ? collection : tk2dSpriteCollectionData.Default, name);
    }

    /// <summary>Shows the named sprite of the given collection; an unknown name logs an error and changes nothing.</summary>
    public bool SetSprite(tk2dSpriteCollectionData newCollection, string name)
    {
        if (newCollection == null)
        {
            Debug.LogError("tk2d: SetSprite(\"" + name + "\") on '" + this.name + "' without a sprite collection");
            return false;
        }
        int id = newCollection.GetSpriteIdByName(name);
        if (id < 0)
        {
            Debug.LogError("tk2d: no sprite named '" + name + "' in collection '" + newCollection.name + "'");
            return false;
        }
        return SetSprite(newCollection, id);
    }

    /// <summary>Shows the sprite with this id in the given collection (the animator and the skew sprites use it).</summary>
    internal bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        if (newCollection == null || newCollection.GetDefinition(newSpriteId) == null)
        {
            Debug.LogError("tk2d: no sprite with id " + newSpriteId + " in collection '" +
                (newCollection == null ? "null" : newCollection.name) + "'");
            return false;
        }
        bool changed = collection != newCollection || spriteId != newSpriteId;
        collection = newCollection;
        spriteId = newSpriteId;
        if (changed) OnSpriteChanged();
        return true;
    }

    /// <summary>The definition shown now (its name is the sprite's name), or null when no sprite is set.</summary>
    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return collection == null ? null : collection.GetDefinition(spriteId);
    }

    /// <summary>Local bounds: the sprite's size times scale (z size 0), not moved by the transform.</summary>
    public Bounds GetBounds() { return ComputeLocalBounds(); }

    Bounds IBoundsSource.LocalBounds { get { return ComputeLocalBounds(); } }

    /// <summary>Hook: the local bounds. The default is the current definition's rectangle times scale.</summary>
    protected virtual Bounds ComputeLocalBounds()
    {
        tk2dSpriteDefinition def = GetCurrentSpriteDef();
        if (def == null) return new Bounds(Vector3.zero, Vector3.zero);
        return ScaledBounds(def.center, def.size);
    }

    /// <summary>Hook: called after the collection or sprite id changed (SetSprite, the animator, ForceBuild).</summary>
    protected virtual void OnSpriteChanged() { }

    /// <summary>Hook: called after color, scale or SortingOrder was set.</summary>
    protected virtual void OnPropertiesChanged() { }

    /// <summary>
    /// Adds a sprite of type T to the object, showing the given sprite: the shape of the static
    /// <c>AddComponent(GameObject, tk2dSpriteCollectionData, int)</c> factories that subclasses declare.
    /// </summary>
    protected static T AddComponent<T>(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId) where T : tk2dBaseSprite
    {
        T sprite = go.AddComponent<T>();
        if (spriteCollection != null) sprite.SetSprite(spriteCollection, spriteId);
        return sprite;
    }

    /// <summary>A rectangle of the given centre and size (collection units) times the sprite's scale.</summary>
    internal Bounds ScaledBounds(Vector2 center, Vector2 size)
    {
        return new Bounds(new Vector3(center.x * m_scale.x, center.y * m_scale.y, 0f),
            new Vector3(Math.Abs(size.x * m_scale.x), Math.Abs(size.y * m_scale.y), 0f));
    }

    /// <summary>The centre of a w x h rectangle placed at the anchor relative to the origin.</summary>
    internal static Vector2 AnchorCenter(Anchor anchor, float w, float h)
    {
        int col = (int)anchor % 3, row = (int)anchor / 3;
        float x = col == 0 ? w / 2f : col == 1 ? 0f : -w / 2f;
        float y = row == 0 ? h / 2f : row == 1 ? 0f : -h / 2f;
        return new Vector2(x, y);
    }

    /// <summary>Host and prefab convenience: the current sprite's name; setting it is SetSprite(name).</summary>
    internal string SpriteName
    {
        get { tk2dSpriteDefinition d = GetCurrentSpriteDef(); return d == null ? null : d.name; }
        set { SetSprite(value); }
    }
}

/// <summary>The plain sprite. The project's skew sprites derive from it.</summary>
public class tk2dSprite : tk2dBaseSprite { }

/// <summary>A nine-sliced sprite: its bounds are <see cref="dimensions"/> (or the sprite's size when unset) at its anchor, times scale.</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
    /// <summary>Size in collection units; zero means the sprite's own size.</summary>
    internal Vector2 dimensions;
    internal Anchor anchor = Anchor.MiddleCenter;

    protected override Bounds ComputeLocalBounds()
    {
        Vector2 size = dimensions;
        if (size.x == 0f && size.y == 0f)
        {
            tk2dSpriteDefinition def = GetCurrentSpriteDef();
            if (def == null) return new Bounds(Vector3.zero, Vector3.zero);
            size = def.size;
        }
        return ScaledBounds(AnchorCenter(anchor, size.x, size.y), size);
    }
}

/// <summary>A sprite showing only the part inside ClipRect (fractions 0..1 of its width and height).</summary>
public class tk2dClippedSprite : tk2dBaseSprite
{
    internal Rect m_clipRect = new Rect(0f, 0f, 1f, 1f);

    public Rect ClipRect
    {
        get { return m_clipRect; }
        set { m_clipRect = value; OnPropertiesChanged(); }
    }

    protected override Bounds ComputeLocalBounds()
    {
        tk2dSpriteDefinition def = GetCurrentSpriteDef();
        if (def == null) return new Bounds(Vector3.zero, Vector3.zero);
        float w = def.size.x, h = def.size.y;
        float x0 = Mathf.Clamp01(m_clipRect.x), x1 = Mathf.Clamp01(m_clipRect.x + m_clipRect.width);
        float y0 = Mathf.Clamp01(m_clipRect.y), y1 = Mathf.Clamp01(m_clipRect.y + m_clipRect.height);
        if (x1 < x0) x1 = x0;
        if (y1 < y0) y1 = y0;
        float left = def.center.x - w / 2f, bottom = def.center.y - h / 2f;
        Vector2 center = new Vector2(left + (x0 + x1) / 2f * w, bottom + (y0 + y1) / 2f * h);
        return ScaledBounds(center, new Vector2((x1 - x0) * w, (y1 - y0) * h));
    }
}

/// <summary>
/// Builds a one-sprite collection from a texture and shows it on the object's sprite (a tk2dSprite
/// is added when there is none). The sprite's size is the texture's width and height divided by
/// spriteCollectionSize.pixelsPerMeter. Builds by itself on Awake when a texture is already set.
/// </summary>
public class tk2dSpriteFromTexture : MonoBehaviour
{
    public Texture texture;
    public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();
    public bool forceTextureScale;
    internal tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;

    static readonly Dictionary<(Texture, float, tk2dBaseSprite.Anchor), tk2dSpriteCollectionData> built =
        new Dictionary<(Texture, float, tk2dBaseSprite.Anchor), tk2dSpriteCollectionData>();

    static tk2dSpriteFromTexture() { Engine.ResetHooks += () => built.Clear(); }

    void Awake()
    {
        if (texture != null) ForceBuild();
    }

    public void ForceBuild()
    {
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite == null) sprite = gameObject.AddComponent<tk2dSprite>();
        if (texture == null)
        {
            // Nothing to show: the sprite is left without a sprite (empty bounds).
            sprite.collection = null;
            sprite.spriteId = -1;
            return;
        }
        float ppm = spriteCollectionSize.pixelsPerMeter > 0f ? spriteCollectionSize.pixelsPerMeter : 1f;
        var key = (texture, ppm, anchor);
        if (!built.TryGetValue(key, out tk2dSpriteCollectionData coll) || coll == null)
        {
            coll = tk2dSpriteCollectionData.Create(texture.name);
            float w = texture.width / ppm, h = texture.height / ppm;
            coll.DefineSprite(texture.name, w, h);
            coll.spriteDefinitions[0].center = tk2dBaseSprite.AnchorCenter(anchor, w, h);
            built[key] = coll;
        }
        sprite.SetSprite(coll, 0);
    }
}

/// <summary>The size settings of a built collection. A struct, so each tk2dSpriteFromTexture holds its own.</summary>
public struct tk2dSpriteCollectionSize
{
    /// <summary>Texture pixels per world unit; 1 (the game's pixel units) unless set.</summary>
    public float pixelsPerMeter = 1f;

    public tk2dSpriteCollectionSize() { }
}

/// <summary>One sprite of a static batch: its collection, sprite id and placement relative to the batcher.</summary>
[Serializable]
public class tk2dBatchedSprite
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;
    public Matrix4x4 relativeMatrix;
}

/// <summary>Holds a list of batched sprites; Build keeps the data (there is nothing to draw).</summary>
public class tk2dStaticSpriteBatcher : MonoBehaviour
{
    public tk2dBatchedSprite[] batchedSprites;
    /// <summary>How many sprites the last Build took (non-null entries).</summary>
    internal int builtCount = -1;

    public void Build()
    {
        builtCount = 0;
        if (batchedSprites == null) return;
        foreach (tk2dBatchedSprite s in batchedSprites)
            if (s != null) builtCount++;
    }
}
