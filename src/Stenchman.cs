/*
 * Runs a stationary enemy that, while unpaused and alive, fires a snotball at random intervals if
 * the player is within range. Update's timer starts the Fire coroutine, which plays the fire
 * animation and sound, waits, then spawns the projectile from the "Shooter1" child.
 * HandleAnimComplete returns to idle after each shot, and PlayDeath clears fireEnabled, which
 * Update and a waiting Fire both check.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Stenchman : MonoBehaviour
{	
   public GameObject SnotballPrefab;
   private tk2dSpriteAnimator anim;
   private float fireTimer;
   private bool fireEnabled = true;
   private float fireTime = 2f;

	// Use this for initialization
   void OnEnable ()
	{
		anim = GetComponent<tk2dSpriteAnimator>();
      // Subscribing here and unsubscribing in OnDisable keeps one handler attached across disable
      // and enable cycles.
      anim.AnimationCompleted += HandleAnimComplete;
      anim.Play("idle");
	}
   
   void OnDisable()
   {
      anim.AnimationCompleted -= HandleAnimComplete;
   }

	// Update is called once per frame
	void Update ()
	{
      if(Player.instance.gamePaused)
      {
         return;
      }
      
      if(!fireEnabled)
      {
         return;
      }
      
		if (fireTimer < fireTime)
		{
			fireTimer += Time.deltaTime;
		}
		else
		{
			fireTimer = 0f;
			// The int overload of Random.Range excludes its maximum, so the next delay is 2, 3, 4
			// or 5 whole seconds.
			fireTime = Random.Range(2, 6);
         StartCoroutine(Fire());
		}
	}
   
   IEnumerator Fire()
   {  
      LevelLoader levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
      Player player = levelLoader.player.GetComponent<Player>();
      
      float distance = Vector2.Distance(player.transform.position, transform.position);
      if(distance > 1536) // 12 tiles away
      {
         yield break;
      }
      
      int i = 1;
      anim.Play("fire");
      
      GetComponent<AudioSource>().Play();
      
      yield return new WaitForSeconds(0.5f);
      // An enemy killed during the wait fires nothing.
      if(!fireEnabled)
      {
         yield break;
      }
      GameObject temp;
      temp = Instantiate(SnotballPrefab) as GameObject;
      temp.name = "Snotball";
      temp.transform.parent = transform.Find("Shooter" + i);
      temp.transform.localPosition = Vector3.zero;
      temp.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
      // The extra 90 degrees about z sets the travel direction, since Snotball moves along its
      // negative up axis.
      temp.transform.rotation = transform.Find("Shooter" + i).rotation * Quaternion.Euler(0, 0, 90);
      // Reparenting keeps the world pose taken from the shooter but frees the snotball from the
      // enemy's movement.
      temp.transform.parent = temp.transform.parent.parent.parent;
      temp.transform.position = new Vector3(temp.transform.position.x, temp.transform.position.y, -1f);
   }

   private void HandleAnimComplete(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip)
   {
      switch (clip.name)
      {
         case "fire":
            anim.Play("idle");
            break;
      }
   }
   
   public void PlayDeath()
   {
      SaveManager.Save(SaveManager.CurrentSlot, "AchievementStenchmen", 1, true);
      SoundManager.PlaySound("stenchmen_death", true, true, 0f);
      anim.Play("death");
      fireEnabled = false;
      Vector3 pos = new Vector3(transform.localPosition.x, transform.localPosition.y - 50, transform.localPosition.z + 1);
      HOTween.To(transform, 0.5f, new TweenParms().
                 AutoKill(true).
                 Ease(EaseType.EaseInBack).
                 Prop("localPosition", pos)
      );
   }
}
