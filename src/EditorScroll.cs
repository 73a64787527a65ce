using UnityEngine;

public class EditorScroll : MonoBehaviour {
	
	private tk2dUIScrollableArea scroll;
	// Use this for initialization
	void Start () {
		scroll = gameObject.GetComponent<tk2dUIScrollableArea>();
	}
	
	// Update is called once per frame
	void Update () {
		// Scrolling the wheel up gives a positive axis, so subtracting moves the area toward its
		// top; 0.05 scales one notch to a small step.
		scroll.Value -= Input.GetAxis("Mouse ScrollWheel") * 0.05f;
	}
}
