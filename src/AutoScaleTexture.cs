/*
 * Resizes the tk2dSprite on this object so its bounds measure a given width and height in world
 * units, on Start when ScaleOnStart is set, using the inspector's originalWidth and
 * originalHeight.
 */
using UnityEngine;
using SimpleJSON;

public class AutoScaleTexture : MonoBehaviour {

	public float originalWidth;
	public float originalHeight;
	public bool ScaleOnStart=true;
	public Vector2 baseScale = Vector2.one;

	void Start () {
		if(ScaleOnStart)
			ScaleTexture(originalWidth,originalHeight);
	}

	public void ScaleTexture(float oW, float oH)
	{
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
		//set texture back to original size
		sprite.scale = new Vector3 (1, 1, 1);
		// Bounds are measured at scale 1, so each factor is target over native size; e.g. a sprite
		// 50 units wide with oW 100 gets scale.x 2. A zero-sized bound makes the factor
		// non-finite.
		float newWidth = oW / sprite.GetBounds ().size.x;
		float newHeight = oH / sprite.GetBounds ().size.y;
		sprite.scale = new Vector3 (newWidth, newHeight, 1);
	}

	public void RevertTexture()
	{
		tk2dSprite sprite = gameObject.GetComponent<tk2dSprite>();
		//set texture back to original size
		sprite.scale = new Vector3 (1, 1, 1);
	}
}
