/*
 * Sets x scale to flip (for example, -1 mirrors the object horizontally) and resets y and z scale
 * to 1.
 */
using UnityEngine;
using Holoville.HOTween;

public class Phil : MonoBehaviour
{
	public void flipSide(int flip)
	{
		if (transform.localScale.x != flip) 
		{
			transform.localScale = new Vector3(flip, 1f, 1f);
		}
	}
}
