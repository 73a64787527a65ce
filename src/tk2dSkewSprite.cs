using UnityEngine;

/// <summary>
/// A tk2d sprite whose quad can be skewed, for the layered player animation. The skew moves from
/// the current pose's values toward the target pose's as skewProgress goes from 0 to 1;
/// RebuildMesh works out the quad's corners, offset by the library item's offset.
/// </summary>
public class tk2dSkewSprite : tk2dSprite
{
    public float skewX;
    public float skewY;
    public float skewProgress;
    public float offsetX;
    public float offsetY;

    private float currentSkewX, currentSkewY, targetSkewX, targetSkewY;
    private Vector3[] corners = new Vector3[4];

    public static tk2dSkewSprite AddComponent(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId)
    {
        return AddComponent<tk2dSkewSprite>(go, spriteCollection, spriteId);
    }

    public void SetTargetSkewPositions(SpiffySpriteAppearance appearance)
    {
        targetSkewX = appearance.skewX;
        targetSkewY = appearance.skewY;
    }

    public void SetCurrentSkewPositions(SpiffySpriteAppearance appearance)
    {
        currentSkewX = appearance.skewX;
        currentSkewY = appearance.skewY;
    }

    /// <summary>
    /// The quad's corners after scale and skew (degrees): x shifts with y by tan(skewX), y with x
    /// by tan(skewY).
    /// </summary>
    public void RebuildMesh()
    {
        float sx = skewX + (targetSkewX - currentSkewX) * skewProgress;
        float sy = skewY + (targetSkewY - currentSkewY) * skewProgress;
        float tanX = Mathf.Tan(sx * Mathf.Deg2Rad);
        float tanY = Mathf.Tan(sy * Mathf.Deg2Rad);
        Bounds b = base.ComputeLocalBounds();
        for (int i = 0; i < 4; i++)
        {
            float x = b.center.x + ((i & 1) == 0 ? -b.extents.x : b.extents.x);
            float y = b.center.y + ((i & 2) == 0 ? -b.extents.y : b.extents.y);
            corners[i] = new Vector3(x + y * tanX + offsetX, y + x * tanY + offsetY, 0);
        }
    }

    protected override Bounds ComputeLocalBounds()
    {
        if (corners[0] == corners[3])
            return base.ComputeLocalBounds();
        Vector3 min = corners[0], max = corners[0];
        foreach (Vector3 c in corners)
        {
            min = new Vector3(Mathf.Min(min.x, c.x), Mathf.Min(min.y, c.y), 0);
            max = new Vector3(Mathf.Max(max.x, c.x), Mathf.Max(max.y, c.y), 0);
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }
}
