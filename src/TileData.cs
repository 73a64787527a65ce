using UnityEngine;

/// <summary>
/// One cell of the level map. A struct, so a fresh TileData[,] is all zeros with null sprites and
/// callers write through the array index.
/// </summary>
public struct TileData
{
    public int x;
    public int y;
    public int objectLayer;
    public int optionsLayer;
    public int valueLayer;
    public int collisionLayer;
    public int backgroundLayer;
    public tk2dSprite objectSprite;
    public tk2dSprite backgroundSprite;
    public GameObject decoration;
    public bool decorationExists;
}
