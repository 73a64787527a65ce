/*
 * Pulses a laser sprite's alpha without end, each tween starting the next with a random length of
 * 0.5 to 1 second: Start fades to half alpha, LaserOn to full, and LaserOff back to half.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class Laser : MonoBehaviour {
	tk2dSprite laser;
	[HideInInspector] public Color startColor;
	// Use this for initialization
	void Start () {
		laser = GetComponent<tk2dSprite>();
		startColor = laser.color;
		
		HOTween.To (laser, Random.Range(0.5f, 1f),
			new TweenParms().
			Ease(EaseType.EaseOutCubic).
			Prop ("color", new Color(startColor.r, startColor.g, startColor.b, 0.5f)).
			AutoKill(true).
			OnComplete(LaserOn)
			);
	}

	void LaserOn(TweenEvent e){
		// A horizontal sprite swaps to a random frame 1 to 3, and only at the dim end of the
		// pulse.
		if(laser.GetCurrentSpriteDef().name.IndexOf("Hor") != -1){
			if(laser.color.a <= 0.52f){
				laser.SetSprite("Laser-Hor-" + Random.Range(1, 4));
			}
		}
		HOTween.To (laser, Random.Range(0.5f, 1f),
			new TweenParms().
			Ease(EaseType.EaseOutCubic).
			Prop ("color", new Color(startColor.r, startColor.g, startColor.b, 1)).
			AutoKill(true).
			OnComplete(LaserOff)
			);
	}

	void LaserOff(TweenEvent e){
		HOTween.To (laser, Random.Range(0.5f, 1f),
			new TweenParms().
			Ease(EaseType.EaseOutCubic).
			Prop ("color", new Color(startColor.r, startColor.g, startColor.b, 0.5f)).
			AutoKill(true).
			OnComplete(LaserOn)
			);
	}
}
