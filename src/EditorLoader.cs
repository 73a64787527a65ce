using UnityEngine;

/// <summary>
/// The level editor's loader; MainController only keeps a reference to it.
/// </summary>
public class EditorLoader : MonoBehaviour
{
}
