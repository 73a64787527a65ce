using UnityEngine;

/// <summary>
/// Tags a world card's play button with the world number it opens.
/// </summary>
public class StoreWorld : MonoBehaviour
{
    public int world;
}
