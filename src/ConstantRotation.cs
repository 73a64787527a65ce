/*
 * Turns this object about its z axis by -1000 degrees per second, independent of frame rate.
 */
using UnityEngine;

public class ConstantRotation : MonoBehaviour {	
	void Update () {
		transform.Rotate( 0, 0, -1000 * Time.deltaTime );
	}
}
