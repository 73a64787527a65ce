using UnityEngine;

/// <summary>
/// Placeholder with an empty Start.
/// </summary>
public class EditorUIManager : MonoBehaviour {

	// Use this for initialization
	public void Start () {
	
	}
}
