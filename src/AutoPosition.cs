/*
 * Moves this object vertically to line up with a named anchor child of the object tagged
 * OverlayCamera, keeping its own x and z. Only LowerCenter, UpperCenter and UpperLeft move the
 * object; any other anchorPosition value leaves it where it is.
 */
using UnityEngine;

public class AutoPosition : MonoBehaviour {
	public enum AnchorPosition {
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	};
	
	public AnchorPosition anchorPosition;

	public void SetPosition() {
		// Requires an object tagged OverlayCamera that has a child named for the chosen anchor,
		// otherwise the position lookup below has nothing to read.
		Transform overlayAnchorParent = GameObject.FindGameObjectWithTag("OverlayCamera").transform;
		Vector3 position = Vector3.zero;
		
		switch(anchorPosition) {
			case AnchorPosition.LowerCenter:
				position = overlayAnchorParent.Find("Anchor (LowerCenter)").position;
				transform.position = new Vector3(transform.position.x, position.y, transform.position.z);
				break;
			case AnchorPosition.UpperCenter:
				position = overlayAnchorParent.Find("Anchor (UpperCenter)").position;
				transform.position = new Vector3(transform.position.x, position.y, transform.position.z);
				break;
			case AnchorPosition.UpperLeft:
				position = overlayAnchorParent.Find("Anchor (UpperLeft)").position;
				transform.position = new Vector3(transform.position.x, position.y, transform.position.z);
				break;
		}
	}
}
