/*
 * Plays a random dance clip on the child named Grey and, each time a clip finishes, starts another
 * random one and may mirror the sprite.
 */
using UnityEngine;

public class DanceLikeYouMeanIt : MonoBehaviour {

	private tk2dSpriteAnimator animator;

	// Use this for initialization
	void Start ()
	{
		animator = gameObject.transform.Find("Grey").GetComponent<tk2dSpriteAnimator>();
		// The integer Random.Range excludes its upper bound, so toDance is 1 to 5, choosing among
		// clips named dance 1 to dance 5.
		int toDance = Random.Range(1,6);
		animator.PlayFromFrame("dance "+toDance, 1);
		animator.AnimationCompleted += new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip>(DanceRoundTheWorld);
	}

	void DanceRoundTheWorld(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
	{

		int toDance = Random.Range(1,6);
		animator.PlayFromFrame("dance "+toDance, 1);
		// Half the time the x scale's sign flips, mirroring the sprite; y and z are reset to 1.
		if(Random.value>0.5f)
			gameObject.transform.Find("Grey").GetComponent<tk2dSprite>().scale = new Vector3(gameObject.transform.Find("Grey").GetComponent<tk2dSprite>().scale.x*-1,1,1);
	}
}
