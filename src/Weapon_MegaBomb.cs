/*
 * A larger timed bomb that works like the plain one but hits a full 3 by 3 ring. Start gives it
 * the MegaBomb sprite, a fuse sound and a trigger box, and Update runs a 0.7 second fuse before
 * calling CheckBomb. CheckBomb damages the block on each of the eight in-bounds neighbouring
 * tiles, diagonals included, whose object layer is collidable. It then runs player checks in eight
 * ray directions, shakes the camera, spawns effects and destroys itself. Unlike the plain bomb it
 * keeps no hit count and saves nothing. Moving blocks lined up with its row or column detonate it
 * early through the trigger callbacks.
 */
using UnityEngine;

public class Weapon_MegaBomb : MonoBehaviour {
	[HideInInspector] public int x;	// The x tile position of the bomb.
	[HideInInspector] public int y;	// The y tile position of the bomb.
	
	LevelLoader levelLoader;	// Reference to our main script.
	/// <summary>
	/// Seconds counted since the first Update; clamped at 0.7 when the fuse ends.
	/// </summary>
	float bombTimer = 0f;
	bool exploded = false;	// Set by the first detonation; Destroy waits for the frame's end.
	tk2dSprite sprite;

	// Use this for initialization
	void Start () {
		// Get the LevelLoad script.
		levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;

		// Add the sprite component.
		this.gameObject.AddComponent<tk2dSprite>();
		sprite = this.GetComponent<tk2dSprite>();
		
		// Set the bomb image.
		sprite.SetSprite(levelLoader.GameCollection,"MegaBomb");
		sprite.SortingOrder = 1;

		SoundManager.PlaySound("bomb_explode_fuse", true, true, 0f);
		// A trigger box, 64 by 64 in x and y and 512 deep in z, so contacts only raise the trigger
		// callbacks below.
		this.gameObject.AddComponent<BoxCollider>();
		BoxCollider collider = GetComponent<BoxCollider>();
		collider.isTrigger = true;
		collider.size = new Vector3(64f,64f,512f);
	}
	
	// Update is called once per frame
	void Update () {
		// Start the bomb coundown timer.
		if (bombTimer < 0.7f) {
			// At 0.016 s per frame the timer reaches 0.704 after 44 frames, and the 45th Update
			// detonates.
			bombTimer += Time.deltaTime;
		} else {
			bombTimer = 0.7f;
			// Later Updates keep calling CheckBomb until the object is gone; the exploded flag
			// makes those calls return at once.
			CheckBomb();
		}
	}


	void CheckBomb () {
		// Check hitting the bomb.
		if (this == null || exploded) {
			// this == null is Unity's check for a destroyed component.
			return;
		}
		// Set before damage is dealt, so repeat calls from Update or trigger callbacks in the same
		// frame do nothing.
		exploded = true;
		GameObject particleBomb = Instantiate<GameObject>(levelLoader.particles[14]);
		particleBomb.transform.position = new Vector3(this.transform.position.x,this.transform.position.y,this.transform.position.z - 1f);
		
		tk2dSprite checkBlock;
		int[] collidableLayers = levelLoader.collidable;
		
		if ((y + 1) < levelLoader.mapHeight) {
			// Only tests whether the tile's objectLayer matches any collidable layer; the break
			// stops after the first match, so each tile is damaged at most once.
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				int layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x,y + 1].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x,y + 1].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							// Results of CalcDamage are ignored here; nothing is counted or saved.
							block.CalcDamage(5);
						}
					}
					break;
				}
			}
		}
		if ((x + 1) < levelLoader.mapWidth) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				int layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x + 1,y].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x + 1,y].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							block.CalcDamage(5);
						}
					}
					break;
				}
			}
		}
		if ((y - 1) >= 0) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				int layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x,y - 1].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x,y - 1].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							block.CalcDamage(5);
						}
					}
					break;
				}
			}
		}
		// Lower bounds use >= 0, so at x = 0 every x - 1 tile, including both diagonals, is
		// skipped.
		if ((x - 1) >= 0) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				int layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x - 1,y].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x - 1,y].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							block.CalcDamage(5);
						}
					}
					break;
				}
			}
		}
		// Diagonals need both coordinates in range: a bomb at x = mapWidth - 1 skips the x + 1, y
		// + 1 tile even when y + 1 is inside the map.
		if (((x + 1) < levelLoader.mapWidth) && ((y + 1) < levelLoader.mapHeight)) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				int layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x + 1,y + 1].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x + 1,y + 1].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							block.CalcDamage(5);
						}
					}
					break;
				}
			}
		}
		if (((x + 1) < levelLoader.mapWidth) && ((y - 1) >= 0)) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				int layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x + 1,y - 1].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x + 1,y - 1].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							block.CalcDamage(5);
						}
					}
					break;
				}
			}
		}
		if (((x - 1) >= 0) && ((y + 1) < levelLoader.mapHeight)) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				int layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x - 1,y + 1].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x - 1,y + 1].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							block.CalcDamage(5);
						}
					}
					break;
				}
			}
		}
		if (((x - 1) >= 0) && ((y - 1) >= 0)) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				int layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x - 1,y - 1].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x - 1,y - 1].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							block.CalcDamage(5);
						}
					}
					break;
				}
			}
		}

		// Player checks start 32 units along Vector3.up from the bomb.
		Vector3 bombPos = this.transform.position + (Vector3.up * 32);
		// A point check plus rays in directions 1 to 8, twice as many as the plain bomb's four;
		// their results are not used.
		levelLoader.player.GetComponent<Player>().CheckHitPoint(bombPos, 5, false);
		levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 1, 5, false);
		levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 2, 5, false);
		levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 3, 5, false);
		levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 4, 5, false);
		levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 5, 5, false);
		levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 6, 5, false);
		levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 7, 5, false);
		levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 8, 5, false);

		// Runs on levelLoader, so the shake outlives this bomb.
		levelLoader.StartCoroutine(levelLoader.CameraShake(25f,1f));

		GameObject particleShadow = Instantiate<GameObject>(levelLoader.particles[5]);
		particleShadow.transform.position = new Vector3(this.transform.position.x,this.transform.position.y,this.transform.position.z - 1f);
		Destroy(this.gameObject);
		
	}

	/// <summary>
	/// Needs a collider named with "Tile" that has a Block; TravelDirection 1 or 3 must share the
	/// bomb's x, 2 or 4 its y. That block takes 5 damage, then the bomb detonates.
	/// </summary>
	void TriggerCheck (Collider collide) {
		// The object lingers until the frame ends after detonation, so trigger callbacks can still
		// arrive and are ignored.
		if (exploded) {
			return;
		}
		string colliderName = collide.name;
		if (colliderName.IndexOf("Tile") != -1) {
			Block col = collide.GetComponent<Block>();
			if (col != null) {
				if (((col.TravelDirection == 1) || (col.TravelDirection == 3)) && (col.x == this.x)){
					collide.GetComponent<Block>().CalcDamage(5);
					CheckBomb();
				} else if (((col.TravelDirection == 2) || (col.TravelDirection == 4)) && (col.y == this.y)){
					collide.GetComponent<Block>().CalcDamage(5);
					CheckBomb();
				}
			}
		}
	}

	void OnTriggerEnter (Collider collide) {
		TriggerCheck(collide);
	}
	
	/// <summary>
	/// Stay as well as Enter, so an overlapping block that only later lines up with the bomb still
	/// detonates it.
	/// </summary>
	void OnTriggerStay (Collider collide) {
		TriggerCheck(collide);
	}
	
}
