using UnityEngine;

public class DecoEditorUIManager : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		
	}
	
}
