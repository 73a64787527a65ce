/*
 * Runs a three-stage boss that wanders, taunts and fires on Update timers, and does nothing while
 * running is set or the game is paused. Hits arrive through UpdateHealth, which turns a weapon
 * index into hp loss and redraws the clipped bar. At zero hp in stages 1 and 2 the boss flies 2500
 * units up; RunningComplete then redraws the bar and calls NextStage, which opens a gate and
 * speeds the boss up. In stage 3, zero hp saves an achievement, opens the last gate and destroys
 * the boss after a burst of smoke.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class Hank : MonoBehaviour {
	public GameObject SnotballPrefab;

	public GameObject SmokeParticle;

	private tk2dSpriteAnimator anim;

	private float tauntTimer;
	/// <summary>
	/// Re-rolled with int arguments to Random.Range, so each later taunt waits 4 to 7 whole
	/// seconds.
	/// </summary>
	private float tauntTime = 5f;

	private float moveSpeed = 5f;
	private float moveTimer;
	private float moveTime = 0.25f;

	private float fireTimer;
	private float fireTime = 5f;

	/// <summary>
	/// Heading as the switch in Update applies it: 1 up, 2 right, 3 down, 4 left.
	/// </summary>
	private int direction = 1;
	private float hp = 100f;

	private bool running;

	/// <summary>
	/// Stage 1 to 3; it picks the vertical bounds, the move pattern and which boss-door list
	/// UnlockGate opens.
	/// </summary>
	private int bossStage = 1;

	private float bossBoundsUp;
	private float bossBoundsDown;

	/// <summary>
	/// Rotating suffixes for numbered sounds: taunt wraps after 4, stun after 7, punch after 5.
	/// </summary>
	private int tauntCycle = 1;
	private int stunCycle = 1;
	private int punchCycle = 1;

	private tk2dSprite bar;
	private tk2dClippedSprite hpbar;

	private void Start(){
		bar = transform.Find("HP_FG").GetComponent<tk2dSprite>();
		hpbar = transform.Find("HP_BAR").GetComponent<tk2dClippedSprite>();
		UpdateHealth();
	}

	private void OnEnable(){
		anim = GetComponent<tk2dSpriteAnimator>();
		anim.AnimationCompleted += HandleAnimComplete;
		anim.Play("idle");
	}

	private void OnDisable(){
		anim.AnimationCompleted -= HandleAnimComplete;
	}

	private void Update() {
		if(running){
			return;
		}
		if(Player.instance.gamePaused){
			return;
		}
		tauntTimer += Time.deltaTime;
		if(tauntTimer >= tauntTime){
			tauntTimer = 0f;
			tauntTime = Random.Range(4, 8);
			SoundManager.PlaySound("hank_taunt_" + tauntCycle, true);
			tauntCycle++;
			if(tauntCycle > 4){
				tauntCycle = 1;
			}
		}

		// Once fireTime has passed, the timer stays full until the hit clip stops, so the shot
		// fires as soon as the hit ends.
		if(fireTimer < fireTime){
			fireTimer += Time.deltaTime;
		} else {
			if(!anim.IsPlaying("hit")){
				fireTimer = 0f;
				Fire();
			}
		}

		if(moveTimer < moveTime){
			moveTimer += Time.deltaTime;
		} else {
			// Each period sets the stage's bounds and a new heading. Stage 1 alternates right and
			// left every 2 to 3 seconds; stages 2 and 3 draw a heading from 1 to 4 that differs
			// from the previous one.
			moveTimer = 0f;
			moveTime = Random.Range(0.5f, 1f);
			var prevdirection = direction;
			if(bossStage == 1){
				bossBoundsUp = 1746f;
				bossBoundsDown = 491f;
				moveTime = Random.Range(2f, 3f);
				if(direction != 2){
					direction = 2;
				} else {
					direction = 4;
				}
			}
			if(bossStage == 2){
				bossBoundsUp = 5248f;
				bossBoundsDown = 4480f;
				moveTime = Random.Range(1f, 2f);
				direction = Random.Range(1, 5);
				while(direction == prevdirection){
					direction = Random.Range(1, 5);
				}
			}
			if(bossStage == 3){
				bossBoundsUp = 8448f;
				bossBoundsDown = 7424f;
				moveTime = Random.Range(0.75f, 1.5f);
				direction = Random.Range(1, 5);
				while(direction == prevdirection){
					direction = Random.Range(1, 5);
				}
			}
		}
			// Steps moveSpeed units per frame, not scaled by deltaTime, unless the renderer's
			// extent would pass a bound: x stays between 0 and 1536, y between the stage bounds.
			switch(direction){
				case 1:
				if(transform.localPosition.y + GetComponent<Renderer>().bounds.extents.y < bossBoundsUp){
					transform.localPosition += Vector3.up * moveSpeed;
				}
				break;
				case 2:
				if(transform.localPosition.x + GetComponent<Renderer>().bounds.extents.x < 1536f){
					transform.localPosition += Vector3.right * moveSpeed;
				}
				break;
				case 3:
				if(transform.localPosition.y - GetComponent<Renderer>().bounds.extents.y > bossBoundsDown){
					transform.localPosition += Vector3.down * moveSpeed;
				}
				break;
				case 4:
				if(transform.localPosition.x - GetComponent<Renderer>().bounds.extents.x > 0){
					transform.localPosition += Vector3.left * moveSpeed;
				}
				break;
			}
		// Adds Mathf.Sin(Time.time * 10), between -1 and 1, to y each frame as a wobble.
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + Mathf.Sin(Time.time * 10), transform.localPosition.z);
	}

	/// <summary>
	/// For each of Shooter1 to Shooter5, parenting the snotball to the shooter puts it at the
	/// muzzle with the shooter's rotation turned 90 degrees. It is then moved two levels above the
	/// shooter and set to world z -1.
	/// </summary>
	private void Fire(){
		transform.Find("Shooter1").GetComponent<AudioSource>().Play();
		anim.Play("fire");
		for(var i = 1; i <= 5; i++){
			var snotball = (GameObject)Instantiate(SnotballPrefab);
			snotball.name = "Snotball";
			snotball.transform.parent = transform.Find("Shooter" + i);
			snotball.transform.localPosition = Vector3.zero;
			snotball.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

			snotball.transform.rotation = transform.Find("Shooter" + i).rotation * Quaternion.Euler(0, 0, 90);
			snotball.transform.parent = snotball.transform.parent.parent.parent;
			snotball.transform.position = new Vector3(snotball.transform.position.x, snotball.transform.position.y, -1f);

		}
	}

	/// <summary>
	/// Chains rage_start into rage_loop and returns fire and hit to idle; other clips get no
	/// follow-up.
	/// </summary>
	private void HandleAnimComplete(tk2dSpriteAnimator anim, tk2dSpriteAnimationClip clip){
		switch(clip.name){
			case "rage_start":
				anim.Play("rage_loop");
			break;
			case "fire":
				anim.Play("idle");
			break;
			case "hit":
				anim.Play("idle");
			break;
		}
	}

	/// <summary>
	/// With no argument, as in Start and RunningComplete, -1 matches no case, so the call only
	/// redraws the bar.
	/// </summary>
	public void UpdateHealth(int weapon = -1){
		if(running){
			return;
		}
		if(weapon == 0){
			//No damage for blaster
			return;
		}
		// Weapons 1 to 5 take 5, 20, 10, 15 and 15 hp; for example, a scatter hit (2) takes 100 to
		// 80 and clips the bar to 0.8 of its width.
		int currentDamage = 0;
		switch(weapon){
			case 0: currentDamage = -2; break; //blaster
			case 1: currentDamage = -5; break; //spreader
			case 2: currentDamage = -20; break; //scatter
			case 3: currentDamage = -10; break; //flexer
			case 4: currentDamage = -15; break; //rhythmic
			case 5: currentDamage = -15; break; //bomb
		}
		if(currentDamage != 0){
			SoundManager.PlaySound("hank_stun_" + stunCycle, true);
			stunCycle++;
			if(stunCycle > 7){
				stunCycle = 1;
			}
			SoundManager.PlaySound("bug_punch_" + punchCycle, true);
			punchCycle++;
			if(punchCycle > 5){
				punchCycle = 1;
			}

		}
		hp += currentDamage;
		if(currentDamage < 0){
			anim.Play("hit");
		}
		// The width is hp / 100, so the bar assumes a 100 hp maximum.
		hpbar.ClipRect = new Rect(0, 0, hp / 100, 1);
		hpbar.GetComponent<Renderer>().enabled = true;
		bar.GetComponent<Renderer>().enabled = true;
		// hp is refilled before RunAway so the next stage starts full; the running check below
		// then hides the bar.
		if(hp <= 0){
			hp = 100;
			RunAway();
		}
		if(running){
			hpbar.GetComponent<Renderer>().enabled = false;
			bar.GetComponent<Renderer>().enabled = false;
		}
	}

	private void UnlockGate()
	{
		var levelLoader = (LevelLoader)FindObjectOfType(typeof(LevelLoader));
		switch(bossStage){
			case 1:
				SoundManager.PlaySound("gate_switch", true);
				foreach(TileData bossDoor in levelLoader.StoredBossDoors1){
					if(levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laserhum").GetComponent<AudioSource>()){
						Destroy(levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laserhum").GetComponent<AudioSource>());
					}
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laser").gameObject.SetActive(false);
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectLayer = 0;
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite = null;
				}
				break;
			case 2:
				SoundManager.PlaySound("gate_switch", true);
				foreach(TileData bossDoor in levelLoader.StoredBossDoors2){
					if(levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laserhum").GetComponent<AudioSource>()){
						Destroy(levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laserhum").GetComponent<AudioSource>());
					}
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laser").gameObject.SetActive(false);
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectLayer = 0;
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite = null;
				}
				break;
			case 3:
				SoundManager.PlaySound("gate_switch", true);
				foreach(TileData bossDoor in levelLoader.StoredBossDoors3){
					if(levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laserhum").GetComponent<AudioSource>()){
						Destroy(levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laserhum").GetComponent<AudioSource>());
					}
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite.transform.Find("laser").gameObject.SetActive(false);
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectLayer = 0;
					levelLoader.tileMap[bossDoor.x, bossDoor.y].objectSprite = null;
				}
				break;
		}
	}

	private void NextStage(){
		// The gate opens before bossStage increments, so it is the door of the stage just cleared.
		UnlockGate();

		bossStage++;
		// The fire interval drops by 2 seconds per stage: 5, then 3, then 1.
		fireTime -= 2f;
		if(bossStage == 1){
			moveSpeed = 5f;
		}
		if(bossStage == 2){
			moveSpeed = 7.5f;
		}
		if(bossStage == 3){
			var soundManager = (SoundManager)FindObjectOfType(typeof(SoundManager));
			soundManager.StartCoroutine(soundManager.xFadeMusic("bossfast_loop", false));
			moveSpeed = 10f;
		}
		direction = 2;
	}

	private void RunAway(){
		if(bossStage < 3){
			SoundManager.PlaySound("hank_launch_1", true);
			anim.Play("rage_loop");
			running = true;
			// Running blocks Update and damage until RunningComplete clears it, one second delay
			// plus one second flight later.
			HOTween.To(transform, 1f, new TweenParms().Delay(1f).AutoKill(true)
				.Ease(EaseType.EaseInOutCubic)
				.Prop("localPosition", transform.localPosition + Vector3.up * 2500)
				.OnComplete(RunningComplete));
		} else {
			SoundManager.PlaySound("hank_die", true);
			Death();
		}
	}

	/// <summary>
	/// Spaces nine smoke bursts before the boss is destroyed.
	/// </summary>
	private IEnumerator BigDeath(){
		yield return new WaitForSeconds(0.5f);
		CreateSmoke();
		yield return new WaitForSeconds(0.25f);
		CreateSmoke();
		yield return new WaitForSeconds(0.25f);
		CreateSmoke();
		yield return new WaitForSeconds(0.25f);
		CreateSmoke();
		yield return new WaitForSeconds(0.1f);
		CreateSmoke();
		yield return new WaitForSeconds(0.1f);
		CreateSmoke();
		yield return new WaitForSeconds(0.1f);
		CreateSmoke();
		yield return new WaitForSeconds(0.1f);
		CreateSmoke();
		CreateSmoke();
		Destroy(gameObject);
	}

	private void CreateSmoke(){
		SoundManager.PlaySound("mega_bomb", true);
		var enemyParticle = (GameObject)Instantiate(SmokeParticle);
		enemyParticle.transform.position = new Vector3(transform.position.x + Random.Range(-100, 100), transform.position.y + Random.Range(-100, 100), transform.position.z - 1);
	}
	
	/// <summary>
	/// Sets running, so Update and UpdateHealth stop while BigDeath plays out.
	/// </summary>
	private void Death(){
		SaveManager.Save(SaveManager.CurrentSlot, "AchievementHank", 1, true, false);
		anim.Play("death");
		running = true;
		Destroy(GetComponent<Collider>());
		Destroy(GetComponent<Rigidbody2D>());
		UnlockGate();
		StartCoroutine(BigDeath());
	}

	/// <summary>
	/// Clears running first, because UpdateHealth returns early while it is set.
	/// </summary>
	private void RunningComplete()
	{
		anim.Play("idle");
		running = false;

		UpdateHealth();
		NextStage();

	}
}
