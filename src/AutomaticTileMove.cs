/*
 * Every frame, sets local y to the parent renderer's world height minus 5, with x and z at 0.
 */
using UnityEngine;

public class AutomaticTileMove : MonoBehaviour
{
	void Update () 
	{
		transform.localPosition = new Vector3(0f, transform.parent.GetComponent<Renderer>().bounds.size.y - 5, 0);

	}

}
