// Stand-in for 2D Toolkit's tk2dTextMesh: holds its text, colour and scale. Nothing is drawn; its
// bounds are a rough box of fixed-size glyphs (longest line x lines) at its anchor, times scale.
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class tk2dTextMesh : MonoBehaviour, IBoundsSource
{
    internal string m_text = "";
    internal Color m_color = Color.white;
    internal Vector3 m_scale = Vector3.one;
    internal tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
    /// <summary>Width and height of one glyph in local units, for the bounds only.</summary>
    internal Vector2 glyphSize = new Vector2(32f, 64f);
    /// <summary>How many times Commit was called (tests may look).</summary>
    [NonSerialized] internal int commits;

    public string text
    {
        get { return m_text; }
        set { m_text = value ?? ""; }
    }

    public Color color
    {
        get { return m_color; }
        set { m_color = value; }
    }

    public Vector3 scale
    {
        get { return m_scale; }
        set { m_scale = value; }
    }

    /// <summary>Applies the text and colour now; here they always apply at once.</summary>
    public void Commit() { commits++; }

    Bounds IBoundsSource.LocalBounds
    {
        get
        {
            string[] lines = m_text.Split('\n');
            int longest = 0;
            foreach (string l in lines) longest = Math.Max(longest, l.TrimEnd('\r').Length);
            float w = longest * glyphSize.x, h = (m_text.Length == 0 ? 0 : lines.Length) * glyphSize.y;
            Vector2 c = tk2dBaseSprite.AnchorCenter(anchor, w, h);
            return new Bounds(new Vector3(c.x * m_scale.x, c.y * m_scale.y, 0f),
                new Vector3(Math.Abs(w * m_scale.x), Math.Abs(h * m_scale.y), 0f));
        }
    }
}
