/*
 * Counts down 15 seconds after StartRespawnTimer, then re-enables the collider and grows the
 * object from zero to full scale.
 */
using UnityEngine;
using Holoville.HOTween;

public class WeaponRespawn : MonoBehaviour
{	
	private float Timer;
	private bool TimerEnabled;
   
	public void StartRespawnTimer()
	{
		Timer = 15;
		TimerEnabled = true;
	}

	// Update is called once per frame
	void Update ()
	{
      if(!TimerEnabled)
      {
         return;
      }
      
		Timer -= Time.deltaTime;
		if(Timer < 0)
		{
			TimerEnabled = false;
			Respawn();
		}
	}
   
   void Respawn()
   {
      transform.localScale = Vector3.zero;
      // Killing existing tweens first stops an earlier tween from fighting this scale-up.
      HOTween.Kill(transform);
      HOTween.To(transform, 0.5f, new TweenParms().
                         AutoKill(true).
                         Ease(EaseType.EaseOutCubic).
                         Prop("localScale", Vector3.one)
      );
      GetComponent<Collider>().enabled = true;
   }
}
