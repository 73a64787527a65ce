using UnityEngine;

public class DecoEditorScroll : MonoBehaviour {

	private tk2dUIScrollableArea scroll;

	// Use this for initialization
	void Start () {
		scroll = this.gameObject.GetComponent<tk2dUIScrollableArea>();
	}
	
	// Update is called once per frame
	void Update () {
		
		// The wheel axis is scaled by 0.05 per frame. Scrolling up lowers Value.
		scroll.Value -= Input.GetAxis("Mouse ScrollWheel") * .05f;
		
	}
}
