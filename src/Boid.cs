/*
 * Drives the grid-based enemies: worms that breach in place and slugs and stenchlings that walk
 * tile to tile. StartBoid must run first; it caches scene references, starts the per-type
 * coroutine and sets the flag that enables the trigger handlers. Movement coroutines chain by
 * starting a new coroutine at the end of each tile step, and they keep the tile coordinates x and
 * y in sync with the sprite. Worms come in pairs sharing the objectLayer and valueLayer values of
 * their tiles; sealing, opening and death act on both partners through a scan of the tile map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class Boid : MonoBehaviour
{

	/// <summary>
	/// Set during the one-second rise-and-fall of a worm's body; Update damages the player while it
	/// is true.
	/// </summary>
	[HideInInspector]
	public bool isBreaching;
	/// <summary>
	/// True while a worm is closed by the stink level; gates both Update's sealing and OpenWorms so
	/// each runs once per change.
	/// </summary>
	[HideInInspector]
	public bool isSealed;
	/// <summary>
	/// Tile column and row, not world units; the world position is derived as coordinate * 128 + 64
	/// plus the offsets.
	/// </summary>
	public int x;
	public int y;
	/// <summary>
	/// Per-type pixel offsets added to the tile centre so each sprite sits correctly in its tile.
	/// </summary>
	private float offsetx;
	private float offsety;
	/// <summary>
	/// Last direction started, using the 1-4 encoding described in StartBoid; read by
	/// ReverseDirection, HitAnim and DeathAnim.
	/// </summary>
	private int currDirection;
	private Scoring scoring;
	private LevelLoader levelLoader;
	public tk2dSpriteAnimator anim;
	private tk2dSprite sprite;
	private string aiType;
	private float speed;
	/// <summary>
	/// Name of the walk clip interrupted by a hit clip; Movement replays it once the hit clip ends,
	/// and empty means nothing to restore.
	/// </summary>
	private string savedAnim = string.Empty;
	/// <summary>
	/// Hit points; CalcDamage subtracts weapon damage and calls Death once this reaches zero or
	/// below.
	/// </summary>
	private int hp = 4;
	/// <summary>
	/// Extra wait before turning after a blocked move; grows by 0.01 on each consecutive block and
	/// resets once a step succeeds.
	/// </summary>
	private float incrementDelay = 0;
	/// <summary>
	/// Cycles 1 to 5 to vary the punch sound name.
	/// </summary>
	private int punchCycle = 1;
	/// <summary>
	/// Stays false until StartBoid finishes, keeping the trigger handlers from using references
	/// that are still unset.
	/// </summary>
	private bool started = false;



	/// <summary>
	/// Must be called once after spawning; boidType selects behaviour, and any type other than the
	/// three handled here falls to the non-worm branch with speed 0, so its t never advances.
	/// </summary>
	public void StartBoid(string boidType)
	{
		//Pull references
		scoring = FindObjectOfType(typeof(Scoring)) as Scoring;
		// The level loader supplies the tile map, particle prefabs, player and boid list used
		// throughout this class.
		levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
		sprite = GetComponent<tk2dSprite> ();
		anim = GetComponent<tk2dSpriteAnimator>();
		aiType = boidType;


		//Start different coroutines per enemyType
		if (aiType == "Worm") {
			// Worms animate a child "Body" object rather than the root, so the cached animator is
			// replaced.
			anim = transform.Find ("Body").GetComponent<tk2dSpriteAnimator>();
			StartCoroutine (Breach ());
		} else {
			//Translate type to ints
			//1 = Up
			//2 = Right
			//3 = Down
			//4 = Left
			speed = 0f;
			if (aiType == "Slug") {
				// Speed scales Time.deltaTime in Movement: 0.5 gives two seconds per tile, while
				// the stenchling's 2 gives half a second.
				speed = 0.5f;
				offsetx = 0f;
				offsety = -8f;

			} else if (aiType == "Stenchling") {
				speed = 2f;
				offsetx = 0f;
				offsety = -32f;
			}

			if (aiType == "Stenchling") {
				// The child is named "Trail" because Update, Movement and Death locate it by that
				// name.
				GameObject particle = Instantiate (levelLoader.particles [10], transform.position, Quaternion.identity) as GameObject;
				particle.name = "Trail";
				particle.transform.parent = transform;
				particle.transform.localPosition = new Vector3 (0, -32, -256);
			}

			if (aiType == "Slug") {
				GameObject particle = Instantiate (levelLoader.particles [11]);
				particle.name = "Trail";
				particle.transform.parent = transform;
				particle.transform.localPosition = new Vector3 (0, -96, 128);

			}

			// Random.Range with integers excludes the upper bound, so the first direction is one
			// of 1 to 4.
			StartCoroutine (Movement (Random.Range (1, 5)));
		}
		started = true;
	}


	void Update()
	{

		// Keeps the trail particles frozen in step with the player's pause flag; after Death
		// reparents the trail, it is no longer found here.
		if (transform.Find ("Trail")) {
			if (levelLoader.player.GetComponent<Player> ().gamePaused) {
				if (transform.Find("Trail").GetComponent<ParticleSystem>().isPlaying)
					transform.Find("Trail").GetComponent<ParticleSystem>().Pause();
			} else {
				if(!transform.Find("Trail").GetComponent<ParticleSystem>().isPlaying)
					transform.Find("Trail").GetComponent<ParticleSystem>().Play();
			}
		}

		// While breaching, a player on the worm's tile is hit for the gas row's damage to enemies;
		// HitFlash's invulnerability spaces the hits.
		if (aiType == "Worm") {
			if (isBreaching) {
				Player current = levelLoader.player.GetComponent<Player> ();
				Vector2 playerTile = new Vector2 (current.x, current.y);
				Vector2 wormTile = new Vector2 (this.x, this.y);
				if (playerTile == wormTile)
					current.HitFlash (LevelLoader.weaponData [6].damageEnemies);
			}

			//Close the worms if toxic slime exceeds Y of the tile
			if (levelLoader.stinkY > transform.position.y && !isSealed) {
				// Find the partner worm: another tile whose object and value layers both match
				// this worm's tile.
				TileData[,] map = levelLoader.tileMap;
				int mapsizex = map.GetLength (0);
				bool found = false;
				//Walk over all the tiles
				for (int i = 0; i < mapsizex && !found; i++) {
					int mapsizey = map.GetLength(1);
					for (int j = 0; j < mapsizey; j++) {
						TileData t = map[i, j];
						//Match Map v. and LevelString v.
						if (levelLoader.tileMap[x,y].objectLayer == t.objectLayer
							&& t.valueLayer == levelLoader.tileMap[x,y].valueLayer) {
							//if Different x and y, than close it
							if (t.x != x || t.y != y) {
								// Marking the partner sealed first stops the partner's own Update
								// from running this block and sealing the pair again.
								t.objectSprite.GetComponent<Boid>().isSealed = true;
								// Death destroys the collider, so its presence means the partner
								// is still alive; a dead partner only gets the closing lid tween.
								if (t.objectSprite.gameObject.GetComponent<Collider>()) {
									t.objectSprite.GetComponent<Boid>().StopAllCoroutines();
									Transform body = t.objectSprite.transform.Find("Body");
									HOTween.Kill(body);
									// Killing the tween and parking the body at -185 cuts off any
									// breach in progress, leaving the body hidden.
									body.localPosition = new Vector3(body.localPosition.x, -185, body.localPosition.z);
									t.objectSprite.GetComponent<Boid>().isBreaching = false;
									t.objectSprite.gameObject.GetComponent<AudioSource>().enabled = false;
									t.objectSprite.gameObject.GetComponent<Collider>().enabled = false;
								}
								HOTween.To(t.objectSprite.transform.Find("Closed"),0.5f,new TweenParms().AutoKill().Ease(EaseType.EaseOutBounce).Prop("localScale",new Vector3(1,1,1)));
								// Clearing the object layer marks the tile as no longer holding an
								// open worm.
								levelLoader.tileMap[t.x,t.y].objectLayer = 0;
								found = true;
								break;
							}
						}

					}
				}
					
				// Same sealing steps for this worm, guarded by the same alive test on the
				// collider.
				isSealed = true;
				if (gameObject.GetComponent<Collider>()) {
					StopAllCoroutines();
					Transform body = transform.Find("Body");
					HOTween.Kill(body);
					body.localPosition = new Vector3(body.localPosition.x, -185, body.localPosition.z);
					isBreaching = false;
					gameObject.GetComponent<AudioSource>().enabled = false;
					gameObject.GetComponent<Collider>().enabled = false;
				}
				SoundManager.PlaySound("worm_close");
				HOTween.To(levelLoader.tileMap[x,y].objectSprite.transform.Find("Closed"),0.5f,new TweenParms().AutoKill().Ease(EaseType.EaseOutBounce).Prop("localScale",new Vector3(1,1,1)));
				levelLoader.tileMap[x,y].objectLayer = 0;
			}
		}

	}

	//Open the worms if Y of Slug is past a tile's Y
	public void OpenWorms(float checkY)
	{
		// Runs only when checkY is at or below this worm and it is sealed; it mirrors Update's
		// sealing by restarting Breach and restoring the colliders.
		if (checkY <= transform.position.y && isSealed) {
			TileData[,] map = levelLoader.tileMap;
			int mapsizex = map.GetLength (0);
			bool found = false;
			//Walk over all the tiles
			for (int i = 0; i < mapsizex && !found; i++) {
				int mapsizey = map.GetLength(1);
				for (int j = 0; j < mapsizey; j++) {
					TileData t = map[i, j];
					//Match Map v. and LevelString v.
					if (levelLoader.tileMap[x,y].objectLayer == t.objectLayer
						&& t.valueLayer == levelLoader.tileMap[x,y].valueLayer) {
						//if Different x and y, than open it
						if (t.x != x || t.y != y) {
							t.objectSprite.GetComponent<Boid>().isSealed = false;
							if (t.objectSprite.gameObject.GetComponent<Collider>()) {
								// The Breach coroutine is started on the partner's own component,
								// so its later StopAllCoroutines can end it.
								t.objectSprite.GetComponent<Boid>().StartCoroutine(t.objectSprite.GetComponent<Boid>().Breach());
								t.objectSprite.gameObject.GetComponent<AudioSource>().enabled = true;
								t.objectSprite.gameObject.GetComponent<Collider>().enabled = true;
							}
							HOTween.To(t.objectSprite.transform.Find("Closed"),0.5f,new TweenParms().AutoKill().Ease(EaseType.EaseOutBounce).Prop("localScale",new Vector3(1,0,1)));
							// Restores the worm marker that sealing cleared to 0.
							levelLoader.tileMap[t.x,t.y].objectLayer = LevelLoader.tWorm;
							found = true;
							break;
						}
					}

				}
			}

			isSealed = false;
			if (gameObject.GetComponent<Collider>()) {
				StartCoroutine (Breach ());
				gameObject.GetComponent<AudioSource>().enabled = true;
				gameObject.GetComponent<Collider>().enabled = true;
			}
			SoundManager.PlaySound("worm_open");
			HOTween.To(levelLoader.tileMap[x,y].objectSprite.transform.Find("Closed"),0.5f,new TweenParms().AutoKill().Ease(EaseType.EaseOutBounce).Prop("localScale",new Vector3(1,0,1)));
			levelLoader.tileMap[x,y].objectLayer = LevelLoader.tWorm;
		}
	}

	//Breach
	IEnumerator Breach()
	{
		// While paused the clip is stopped every frame and the breach waits.
		while (levelLoader.player.GetComponent<Player> ().gamePaused) {
			anim.Stop();
			yield return null;
		}
		anim.Play ();

		//Give the player time to react
		yield return new WaitForSeconds(Random.Range(1f,4f));
		// A pause that starts during the random wait restarts the whole cycle instead of
		// breaching.
		if (levelLoader.player.GetComponent<Player> ().gamePaused) {
			StartCoroutine(Breach());
			yield break;
		}

		Player player = levelLoader.player.GetComponent<Player>();
		Vector2 playerTile = new Vector2 (player.x, player.y);
		Vector2 wormTile = new Vector2 (x, y);
		// A worm never breaches while the player stands on its tile.
		if (playerTile != wormTile) {
			
			isBreaching = true;
			gameObject.GetComponent<AudioSource>().Play();
			anim.Play ("Idle");

			//Up
			Transform body = transform.Find ("Body");
			// Two yoyo loops of 0.5 s raise the body to 75 and drop it back, so the one-second
			// wait below matches the whole rise and fall.
			HOTween.To(body,0.5f,new TweenParms().AutoKill().Ease(EaseType.EaseOutSine).Prop("localPosition",new Vector3(body.localPosition.x, 75, body.localPosition.z)).Loops(2,LoopType.Yoyo));
			//Wait some time
			yield return new WaitForSeconds(1);

			isBreaching = false;

		}
		// Each cycle ends by starting a fresh Breach, so the worm keeps breaching until
		// StopAllCoroutines is called by sealing or Death.
		StartCoroutine (Breach ());

	}




	//Slug/Stenchling
	IEnumerator Movement(int Direction)
	{
		while (levelLoader.player.GetComponent<Player> ().gamePaused) {
			anim.Stop();
			yield return null;
		}
		anim.Play ();
		// Example: a slug at tile (2,3) starts at (320, 440, 3); z equals the row, so rows further
		// up sit deeper.
		Vector3 start = new Vector3 (x * 128 + 64 + offsetx, y * 128 + 64 + offsety, y);
		currDirection = Direction;
		int tempx = x;
		int tempy = y;
		//If Potential says false & a ray cast says false, then continue
		if (!CheckPotential (Direction) && !CheckHitRay (transform.position, Direction)) {
			if (Direction == 1) {
				tempy += 1;
			} else if (Direction == 2) {
				tempx += 1;
			}
			else if (Direction == 3) {
				tempy -= 1;
			}
			else if (Direction == 4) {
				tempx -= 1;
			}
		} else {
			yield return new WaitForSeconds(incrementDelay);
			// Once the delay is no longer below 0.1 it stops growing, which limits the pause
			// between repeated turns.
			if(incrementDelay < 0.1f)
				incrementDelay += 0.01f;
			ReverseDirection();
			yield break;
		}

		//Clear the Increment Delay and start moving
		incrementDelay = 0;
		PlayMoveAnimation(Direction);
		bool changed = false;
		float t = 0f;
		Vector3 end = new Vector3 (tempx * 128 + 64 + offsetx, tempy * 128 + 64 + offsety, tempy);
		while (t < 1f) {
			// Movement halts while a hit clip plays, so a punched enemy stops briefly before the
			// saved walk clip resumes.
			while (anim.IsPlaying("HitRight")
				|| anim.IsPlaying("HitLeft")
				|| anim.IsPlaying("HitForward")
				|| anim.IsPlaying("HitBackward")) {
				yield return null;
			}
			if (savedAnim != string.Empty) {
				anim.Play(savedAnim);
				savedAnim = string.Empty;

			}
			// Example: at 60 fps a slug adds about 0.0083 per frame and needs about 120 frames; t
			// is clamped so the Lerp ends exactly on the tile.
			t += Time.deltaTime * speed;
			if (t > 1f) {
				t = 1f;
			}
			// The tile coordinates switch once, at the halfway point, so other boids checking with
			// CheckPotential see the destination as taken from then on.
			if (t > 0.5f && !changed) {
				changed = true;
				//Change the xy for current location
				if (Direction == 1) {
					y += 1;
				} else if (Direction == 2) {
					x += 1;
				}
				else if (Direction == 3) {
					y -= 1;
				}
				else if (Direction == 4) {
					x -= 1;
				}
			}

			transform.localPosition = Vector3.Lerp (start, end, t);

			//Pause Game
			while (levelLoader.player.GetComponent<Player> ().gamePaused) {
				anim.Stop();
				yield return null;
			}
			anim.Play ();

			yield return null;
		}

		//When it has finished moving a tile over, send it towards Stench Particle System
		if (aiType == "Stenchling") {
			// Each completed step registers the new tile with the trail script, using the particle
			// lifetime as the duration, so the stink or slime there can be tracked.
			if (transform.Find ("Trail")) {
				ParticleTrail script = transform.Find ("Trail").GetComponent<ParticleTrail> ();
				TrailDuration newTrail = new TrailDuration ();
				newTrail.duration = transform.Find ("Trail").GetComponent<ParticleSystem> ().startLifetime;
				newTrail.type = "Stink";
				newTrail.x = x;
				newTrail.y = y;
				script.trails.Add (newTrail);
			}
		}

		if (aiType == "Slug") {
			if (transform.Find ("Trail")) {
				ParticleTrail script = transform.Find ("Trail").GetComponent<ParticleTrail> ();
				TrailDuration newTrail = new TrailDuration ();
				newTrail.duration = transform.Find ("Trail").GetComponent<ParticleSystem> ().startLifetime;
				newTrail.type = "Slime";
				newTrail.x = x;
				newTrail.y = y;
				script.trails.Add (newTrail);
			}
		}


		//If current tile has a turning/reverse property, change course
		if (CheckCurrentTile ())
			StartCoroutine (Movement (Direction));
	}

	//Check for turn or reverse arrows on tile
	private bool CheckCurrentTile()
	{
		//Turn Up
		if(levelLoader.tileMap[x,y].collisionLayer == LevelLoader.tUnderOneWayUp ) {
			StartCoroutine(Movement(1));

			return false;
		}
		
		//Turn Right
		if(levelLoader.tileMap[x,y].collisionLayer == LevelLoader.tUnderOneWayRight ) {
			StartCoroutine(Movement(2));

			return false;
		}
		
		//Turn Down
		if(levelLoader.tileMap[x,y].collisionLayer == LevelLoader.tUnderOneWayDown) {
			StartCoroutine(Movement(3));

			return false;
		}
		//Turn Left
		if(levelLoader.tileMap[x,y].collisionLayer == LevelLoader.tUnderOneWayLeft ) {
			StartCoroutine(Movement(4));

			return false;
		}


		return true;
	}

	//Check for collidable tiles
	private bool CheckPotential(int Direction)
	{
		//Determine collidable tiles: Either positive y (TileSheet Row, upwards) or doesn't exist
		int[] collidable = levelLoader.collidableBoid;
		bool collize = false;
		if (Direction == 1) {			
			if (y + 1 < levelLoader.mapHeight) {
				foreach (int search in collidable) {
					if (levelLoader.tileMap[x, y + 1].objectLayer == search || levelLoader.tileMap[x, y + 1].collisionLayer == search) {
						// A matching layer value only blocks while the tile still has an object
						// sprite.
						if (levelLoader.tileMap [x, y + 1].objectSprite != null) {
							collize = true;
						}
					}
				}
				// Boids match by tile coordinates, which Movement changes halfway through a step.
				foreach(Boid boidd in levelLoader.boids)
				if(boidd.x == x && boidd.y == y + 1){
					collize = true;
				}
				

			} else {
				collize = true;
			}

		} else if (Direction == 2) {
			if (x + 1 < levelLoader.mapWidth) {
				foreach (int search in collidable) {
					if (levelLoader.tileMap [x + 1, y].objectLayer == search || levelLoader.tileMap [x + 1, y].collisionLayer == search) {
						if (levelLoader.tileMap [x + 1, y].objectSprite != null) {
							collize = true;
						}
					}
				}
				foreach(Boid boidd in levelLoader.boids)
					if(boidd.x == x + 1 && boidd.y == y){
						collize = true;
					}

			} else {
				collize = true;
			}
		} else if (Direction == 3) {
			if (y - 1 >= 0) {
				foreach (int search in collidable) {
					if (levelLoader.tileMap [x, y - 1].objectLayer == search || levelLoader.tileMap [x, y - 1].collisionLayer == search) {
						if (levelLoader.tileMap [x, y - 1].objectSprite != null) {
							collize = true;
						}
					}
				}
				foreach(Boid boidd in levelLoader.boids)
					if(boidd.x == x && boidd.y == y - 1){
						collize = true;
					}

			} else {
				collize = true;
			}
		} else if (Direction == 4) {
			if (x - 1 >= 0) {
				foreach (int search in collidable) {
					if (levelLoader.tileMap [x - 1, y].objectLayer == search || levelLoader.tileMap [x - 1, y].collisionLayer == search) {
						if (levelLoader.tileMap [x - 1, y].objectSprite != null) {
							collize = true;
						}
					}
				}
				foreach(Boid boidd in levelLoader.boids)
					if(boidd.x == x - 1 && boidd.y == y){
						collize = true;
					}

			} else {
				collize = true;
			}
		}
		return collize;
	}

	//Play the correct anim for movement
	private void PlayMoveAnimation(int Direction)
	{
		if (Direction == 1) {
			//Backward
			sprite.scale = new Vector3(1,1,1);
			anim.Play ("Backward");
		} else if (Direction == 2) {
			if(aiType == "Slug") {
				sprite.scale = new Vector3(-1,1,1);
				anim.Play ("Left");
			} 
			else if(aiType == "Stenchling") {
				sprite.scale = new Vector3(1,1,1);
				anim.Play("Right");
			}

		}	
		else if (Direction == 3) {
			sprite.scale = new Vector3(1,1,1);
			anim.Play ("Forward");
		}
		else if (Direction == 4) {
			if(aiType == "Slug") {
				sprite.scale = new Vector3(1,1,1);
				anim.Play ("Left");
			} 
			else if(aiType == "Stenchling") {
				sprite.scale = new Vector3(-1,1,1);
				anim.Play("Right");
			}
		}
	}

	//Knockback enemy
	private IEnumerator Knockback(int Direction)
	{	
		while (levelLoader.player.GetComponent<Player> ().gamePaused) {
			anim.Stop();
			yield return null;
		}
		anim.Play ();
		Vector3 start = new Vector3 (x * 128 + 64 + offsetx, y * 128 + 64 + offsety, y);
		currDirection = Direction;
		int tempx = x;
		int tempy = y;
		//If Potential says false & a ray cast says false, then continue
		if (!CheckPotential (Direction)  && !CheckHitRay(transform.position,Direction)) {
			if (Direction == 1) {
				tempy += 1;
			} else if (Direction == 2) {
				tempx += 1;
			}
			else if (Direction == 3) {
				tempy -= 1;
			}
			else if (Direction == 4) {
				tempx -= 1;
			}
		} else {

			ReverseDirection();
			yield break;
		}

		
		bool changed = false;
		float t = 0f;
		Vector3 end = new Vector3 (tempx * 128 + 64 + offsetx, tempy * 128 + 64 + offsety, tempy);
		while (t < 1f) {
			t += Time.deltaTime * 5;

			if (t > 1f) {
				t = 1f;
			}
			if (t > 0.5f && !changed) {
				changed = true;
				//Change the xy for current location
				if (Direction == 1) {
					y += 1;
				} else if (Direction == 2) {
					x += 1;
				}
				else if (Direction == 3) {
					y -= 1;
				}
				else if (Direction == 4) {
					x -= 1;
				}
			}
			
			transform.localPosition = Vector3.Lerp (start, end, t);
			
			//Pause Game
			while (levelLoader.player.GetComponent<Player> ().gamePaused) {
				anim.Stop();
				yield return null;
			}
			anim.Play ();
			
			yield return null;
		}

		//continue moving
		if(CheckCurrentTile())
			StartCoroutine (Movement (Direction));
	}

	private void HitAnim()
	{
		//No individual anims for worm
		if (aiType == "Worm") {
			if (anim.GetClipByName("Hit") != null)
				anim.PlayFromFrame ("Hit", 1 );
		} else if (aiType == "Slug") {

			if (currDirection == 3) {
				// The walk clip is saved only if the current clip is not already a hit clip, so
				// repeated punches don't overwrite it with a hit clip.
				if (anim.CurrentClip.name.IndexOf ("Hit") == -1) {
					savedAnim = anim.CurrentClip.name;			
				}
				if (anim.GetClipByName("HitForward") != null)
					anim.PlayFromFrame ("HitForward",  1 );
			
			} else if (currDirection == 1) {
				if (anim.CurrentClip.name.IndexOf ("Hit") == -1) {
					savedAnim = anim.CurrentClip.name;			
				}

				if (anim.GetClipByName("HitBackward") != null)
					anim.PlayFromFrame ("HitBackward", 1 );
			
			} else if (currDirection == 2 || currDirection == 4) {
				if (anim.CurrentClip.name.IndexOf ("Hit") == -1) {
					savedAnim = anim.CurrentClip.name;			
				}

				if (anim.GetClipByName("HitLeft") != null)
					anim.PlayFromFrame ("HitLeft", 1);
			
			} 
		} else if (aiType == "Stenchling") {
			if (currDirection == 3) {
				if (anim.CurrentClip.name.IndexOf ("Hit") == -1) {
					savedAnim = anim.CurrentClip.name;			
				}
				if (anim.GetClipByName("HitForward") != null)
					anim.PlayFromFrame ("HitForward",  1 );
				
			} else if (currDirection == 1) {
				if (anim.CurrentClip.name.IndexOf ("Hit") == -1) {
					savedAnim = anim.CurrentClip.name;			
				}

				if (anim.GetClipByName("HitBackward") != null)
					anim.PlayFromFrame ("HitBackward", 1 );
				
			} else if (currDirection == 2 || currDirection == 4) {
				if (anim.CurrentClip.name.IndexOf ("Hit") == -1) {
					savedAnim = anim.CurrentClip.name;			
				}

				if (anim.GetClipByName("HitRight") != null)
					anim.PlayFromFrame ("HitRight", 1);
				
			} 
		}
	}

	private void DeathAnim()
	{
		// The death clip follows the last movement direction, using the same single-side clips as
		// walking.
		if (aiType == "Worm") {
			if (anim.GetClipByName("Death") != null)
				anim.PlayFromFrame ("Death", 1);
		} else if (aiType == "Slug") {
			if (currDirection == 3) {
				if (anim.GetClipByName("DeathForward") != null)
					anim.PlayFromFrame ("DeathForward", 1);
			} else if (currDirection == 1) {
				if (anim.GetClipByName("DeathBackward") != null)
					anim.PlayFromFrame ("DeathBackward", 1);
			} else if (currDirection == 2 || currDirection == 4) {
				if (anim.GetClipByName("DeathLeft") != null)
					anim.PlayFromFrame ("DeathLeft", 1);
			} 
		} else if (aiType == "Stenchling") {
			if (currDirection == 3) {
				if (anim.GetClipByName("DeathForward") != null)
					anim.PlayFromFrame ("DeathForward", 1);
			} else if (currDirection == 1) {
				if (anim.GetClipByName("DeathBackward") != null)
					anim.PlayFromFrame ("DeathBackward", 1);
			} else if (currDirection == 2 || currDirection == 4) {
				if (anim.GetClipByName("DeathRight") != null)
					anim.PlayFromFrame ("DeathRight", 1);
			} 
		}
	}

		

	//Check for damage and HP
	public void CalcDamage(int weapon, int direction = 0)
	{
		// weapon indexes the shared weapon table; direction is not read here.
		int damage = LevelLoader.weaponData [weapon].damageEnemies;
		// The hit effect spawns one unit lower in z than the enemy.
		GameObject particle = Instantiate (levelLoader.particles [9]);
		particle.transform.position = new Vector3 (transform.position.x, transform.position.y, transform.position.z - 1);

		if (aiType == "Stenchling") {
				SoundManager.PlaySound ("stenchling_punch_" + punchCycle);
		} else {
				SoundManager.PlaySound ("bug_punch_" + punchCycle);
		}

			// Example: after the fifth punch the counter wraps from 6 back to 1.
			punchCycle++;
		if (punchCycle > 5) {
			punchCycle = 1;
		}

			// Damage is applied only while hp is positive, so later hits on a dead enemy still
			// make sound and particles but never call Death twice. With the starting hp of 4, a
			// weapon dealing 2 kills in two hits.
			if (hp > 0 && damage > 0) {
			hp -= damage;
			HitAnim ();
				if (hp <= 0) {
					Death();
				}
			}
		

	}

	/// <summary>
	/// Kills the first other tile matching this worm's object and value layers, passing false so
	/// the partner does not search back and kill this one again.
	/// </summary>
	private void KillAttachedWorm()
	{
		TileData[,] map = levelLoader.tileMap;
		int mapsizex = map.GetLength (0);
		//Walk over all the tiles
		for (int i = 0; i < mapsizex; i++) {
			int mapsizey = map.GetLength(1);
			for (int j = 0; j < mapsizey; j++) {
				TileData t = map[i, j];
				//Match Map v. and LevelString v.
				if (levelLoader.tileMap[x,y].objectLayer == t.objectLayer
					&& t.valueLayer == levelLoader.tileMap[x,y].valueLayer) {
					//if Different x and y, than kill it
					if (t.x != x || t.y != y) {
						t.objectSprite.GetComponent<Boid>().Death(false);
						return;
					}
				}
				
			}
		}

	}


	/// <summary>
	/// killPartner is false only when called from a partner worm, which also skips a second worm
	/// death sound.
	/// </summary>
	private void Death(bool killPartner = true)
	{
		SoundManager.PlaySound ("bug_kill");

		if (aiType == "Slug") {
			SoundManager.PlaySound ("snail_death");
			// Saves the per-type achievement flag to the current slot and adds the type's kill
			// points.
			SaveManager.Save(SaveManager.CurrentSlot, "AchievementSlug", 1, true);
			scoring.AddPoints("SlugKill");
		} else if (aiType == "Stenchling") {
			SoundManager.PlaySound ("stink_bug_death");
			SaveManager.Save(SaveManager.CurrentSlot, "AchievementStenchling", 1, true);
			scoring.AddPoints("StenchlingKill");
		} else if (aiType == "Worm") {
			if(killPartner)
				SoundManager.PlaySound ("worm_death");
			SaveManager.Save(SaveManager.CurrentSlot, "AchievementWorm", 1, true);
			scoring.AddPoints("WormKill");
		}

		GameObject particle = Instantiate (levelLoader.particles [14]);
		particle.transform.position = new Vector3 (transform.position.x, transform.position.y, transform.position.z - 1);
		
		if (aiType == "Worm") {
			if(killPartner)
				KillAttachedWorm();
			// Removing the collider ends the trigger callbacks and is the alive test used by
			// sealing and opening.
			StopAllCoroutines ();
			isBreaching = false;
			if (gameObject.GetComponent<AudioSource> ()) {
				Destroy(gameObject.GetComponent<AudioSource>());
			}
			Destroy (gameObject.GetComponent<Collider> ());
			DeathAnim ();
		
		} else {
			StopAllCoroutines ();
			if (transform.Find ("Trail")) {
				transform.Find ("Trail").GetComponent<ParticleSystem> ().Stop();
				// The trail is stopped and moved onto the level loader so it stays in the level
				// when this object is no longer moving it.
				transform.Find ("Trail").parent = levelLoader.transform;
				
			}
			if (gameObject.GetComponent<AudioSource> ()) {
				Destroy(gameObject.GetComponent<AudioSource>());
			}
			Destroy (gameObject.GetComponent<Collider> ());
			DeathAnim ();
			// Pushing z back one row and setting sorting order 1 changes how the corpse layers
			// against sprites nearby.
			transform.localPosition = new Vector3(transform.localPosition.x ,transform.localPosition.y , y + 1 );
			sprite.SortingOrder = 1;
		}

	}

	//Raycast for blocking tiles and for slugs/stenchlings ahead.
	private bool CheckHitRay(Vector3 source,int Direction)
	{
		int sizer = 1;
		// The ray starts 32 units below the transform.
		source += Vector3.down * 32;
		if (Direction == 1) {
			// The debug ray is drawn only for one second.
			Debug.DrawRay(source, Vector3.up * 128 * sizer ,Color.green,1f);
			RaycastHit[] hitBlock = Physics.RaycastAll(source,Vector3.up,128 * sizer);
			foreach (RaycastHit hit in hitBlock) {
				if(hit.collider.name == "Tile") {
					return true;
				}
			}
			RaycastHit[] hitStuff = Physics.RaycastAll(source,Vector3.up,128 * (sizer * 2));
			foreach (RaycastHit hit in hitStuff) {
				if(hit.collider.name == "Slug" || hit.collider.name == "Stenchling") {
					return true;
				}
			}
		} else if (Direction == 2) {
			Debug.DrawRay(source, Vector3.right * 128 * sizer ,Color.green,1f);
			RaycastHit[] hitBlock = Physics.RaycastAll(source,Vector3.right,128 * sizer);
			foreach (RaycastHit hit in hitBlock) {
				if(hit.collider.name == "Tile") {
					return true;
				}
			}
			RaycastHit[] hitStuff = Physics.RaycastAll(source,Vector3.right,128 * (sizer * 2));
			foreach (RaycastHit hit in hitStuff) {
				if(hit.collider.name == "Slug" || hit.collider.name == "Stenchling") {
					return true;
				}
			}
		} else if (Direction == 3) {
			Debug.DrawRay(source, Vector3.down * 128 * sizer ,Color.green,1f);
			RaycastHit[] hitBlock = Physics.RaycastAll(source,Vector3.down,128 * sizer);
			foreach (RaycastHit hit in hitBlock) {
				if(hit.collider.name == "Tile") {
					return true;
				}
			}
			RaycastHit[] hitStuff = Physics.RaycastAll(source,Vector3.down,128 * (sizer * 2));
			foreach (RaycastHit hit in hitStuff) {
				if(hit.collider.name == "Slug" || hit.collider.name == "Stenchling") {
					return true;
				}
			}
		} else if (Direction == 4) {
			Debug.DrawRay(source, Vector3.left * 128 * sizer ,Color.green,1f);
			RaycastHit[] hitBlock = Physics.RaycastAll(source,Vector3.left,128 * sizer);
			foreach (RaycastHit hit in hitBlock) {
				if(hit.collider.name == "Tile") {
					return true;
				}
			}
			RaycastHit[] hitStuff = Physics.RaycastAll(source,Vector3.left,128 * (sizer * 2));
			foreach (RaycastHit hit in hitStuff) {
				if(hit.collider.name == "Slug" || hit.collider.name == "Stenchling") {
					return true;
				}
			}
		}
		return false;
	}

	//Trigger check for things that do damage to player.
	private void TriggerCheck(Collider collide)
	{

		string found = collide.name;
		switch (found) {
		case "Player":
			if(aiType != "Worm") {
				levelLoader.player.GetComponent<Player>().tapStop = true;
				levelLoader.player.GetComponent<Player>().HitFlash();
			}
			break;
		}
	}

	//Revers the direction of the current enemy and the player
	private void HitReverse()
	{
		Player player = levelLoader.player.GetComponent<Player> ();
		player.isHopping = true;
		player.isMoving = true;
		player.StopAllCoroutines ();
		player.StartCoroutine (player.HopBack ("hop"));
		StopAllCoroutines ();
		StartCoroutine (Movement (player.currFacing));
	}

	//Reverse enemy direction
	private void ReverseDirection()
	{
		//Find Opposite of Current Direction
		int Reverse = 0;
		if (currDirection == 1) {
			Reverse = 3;
		} else if (currDirection == 2) {
			Reverse = 4;
		} else if (currDirection == 3) {
			Reverse = 1;
		} else if (currDirection == 4) {
			Reverse = 2;
		}
		
		//Create List then remove current movement and reverse movement from direction options
		List<int> directions = new List<int> ();
		directions.Add (1);
		directions.Add (2);
		directions.Add (3);
		directions.Add (4);
		directions.Remove (currDirection);
		directions.Remove (Reverse);
		
		//Pick a random direction from remaining options, play movement.
		int dir = directions [Random.Range (0, directions.Count)];
		// The turn is a new Movement step, so a turn that is also blocked repeats this with a
		// longer delay.
		StartCoroutine (Movement (dir));
	}


	/// <summary>
	/// Non-worm enemies die when overlapping a "Tile" collider whose Block is being pushed, or a
	/// "Spike" collider whose parent Block is moving.
	/// </summary>
	private void TileCheck(Collider collide)
	{
		if (aiType == "Worm") {
			return;
		}

		string found = collide.name;
		// Ordinal substring tests match any collider name containing "Tile" or "Spike".
		if (found.IndexOf ("Tile", System.StringComparison.Ordinal) != -1) {
			if (collide.gameObject.GetComponent<Block>() != null) {
				if(collide.gameObject.GetComponent<Block>().isPushing) {
					Death();
				}
			}
		}

		if (found.IndexOf ("Spike", System.StringComparison.Ordinal) != -1) {
			if (collide.transform.parent.GetComponent<Block>() != null) {
				if(collide.transform.parent.GetComponent<Block>().isMoving) {
					Death();
				}
			}

		}



	}

	/// <summary>
	/// Gated by started because TriggerCheck reads levelLoader, which StartBoid sets.
	/// </summary>
	void OnTriggerEnter(Collider collide)
	{
		if (started) {
			TriggerCheck (collide);
		}
	}


	/// <summary>
	/// Stay rather than Enter, so a block that begins moving while already overlapping still kills.
	/// </summary>
	void OnTriggerStay(Collider collide)
	{
		if (started) {
			TileCheck (collide);
		}
	}




}
