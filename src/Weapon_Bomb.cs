/*
 * A timed bomb sitting on one tile of the level grid. Start gives it a sprite, a fuse sound and a
 * trigger box, and Update runs a 0.7 second fuse before calling CheckBomb. CheckBomb damages the
 * block on each in-bounds orthogonal neighbour whose object layer is collidable. It then checks
 * the player, stores how many things were hit under an achievement key, shakes the camera, spawns
 * effects and destroys the bomb. A moving block lined up with the bomb's row or column detonates
 * it early through the trigger callbacks, and the exploded flag limits every path to one
 * detonation.
 */
using UnityEngine;

public class Weapon_Bomb : MonoBehaviour {
	[HideInInspector] public int x;	// The x tile position of the bomb.
	[HideInInspector] public int y;	// The y tile position of the bomb.
	
	LevelLoader levelLoader;	// Reference to our main script.
	/// <summary>
	/// Seconds counted since the first Update; clamped at 0.7 once the fuse has run out.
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
		sprite.SetSprite(levelLoader.GameCollection,"Bomb");
		sprite.SortingOrder = 1;

		SoundManager.PlaySound("bomb_explode_fuse", true, true, 0f);
		// A trigger box, so touching colliders only raise OnTriggerEnter/OnTriggerStay; it is 64
		// by 64 in x and y and 512 deep in z.
		this.gameObject.AddComponent<BoxCollider>();
		BoxCollider collider = GetComponent<BoxCollider>();
		collider.isTrigger = true;
		collider.size = new Vector3(64f,64f,512f);
	}
	
	// Update is called once per frame
	void Update () {
		// Start the bomb coundown timer.
		if (bombTimer < 0.7f) {
			// At a steady 0.016 s per frame the timer reaches 0.704 after 44 frames, and the 45th
			// Update detonates.
			bombTimer += Time.deltaTime;
		} else {
			bombTimer = 0.7f;
			// Once clamped, every later Update calls CheckBomb again until the object is gone; the
			// exploded flag turns those calls into no-ops.
			CheckBomb();
		}
	}


	void CheckBomb () {
		// Check hitting the bomb.
		if (this == null || exploded) {
			// this == null uses Unity's overloaded equality, which is true for a destroyed
			// component.
			return;
		}
		// Set before any damage is dealt, so any later call from Update or a trigger callback
		// returns at once.
		exploded = true;
		GameObject particleBomb = Instantiate<GameObject>(levelLoader.particles[14]);
		particleBomb.transform.position = new Vector3(this.transform.position.x,this.transform.position.y,this.transform.position.z - 1f);
		
		tk2dSprite checkBlock;
		// Counts block damages that returned true plus player checks that returned 2.
		int bombHit = 0;
		int layerCheck;
		int[] collidableLayers = levelLoader.collidable;
		
		if ((y + 1) < levelLoader.mapHeight) {
			// Only tests whether the tile's objectLayer equals any collidable layer; the break
			// after the first match damages a tile at most once, even if a layer is listed twice.
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x,y + 1].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x,y + 1].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							// Only a true result from CalcDamage(5) counts as a hit.
							if (block.CalcDamage(5) == true) bombHit++;
						}
					}
					break;
				}
			}
		}
		if ((x + 1) < levelLoader.mapWidth) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x + 1,y].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x + 1,y].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							if (block.CalcDamage(5) == true) bombHit++;
						}
					}
					break;
				}
			}
		}
		// Lower neighbours use >= 0, so a bomb at x = 0 or y = 0 skips that side, just as x + 1 =
		// mapWidth or y + 1 = mapHeight skips the upper side.
		if ((y - 1) >= 0) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x,y - 1].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x,y - 1].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							if (block.CalcDamage(5) == true) bombHit++;
						}
					}
					break;
				}
			}
		}
		if ((x - 1) >= 0) {
			for (int i = 0; i < collidableLayers.GetLength(0); i++) {
				layerCheck = collidableLayers[i];
				if (levelLoader.tileMap[x - 1,y].objectLayer == layerCheck) {
					checkBlock = levelLoader.tileMap[x - 1,y].objectSprite;
					if (checkBlock != null) {
						Block block = checkBlock.GetComponent<Block>();
						if (block != null) {
							if (block.CalcDamage(5) == true) bombHit++;
						}
					}
					break;
				}
			}
		}

		// Player checks start 32 units along Vector3.up from the bomb.
		Vector3 bombPos = this.transform.position + (Vector3.up * 32);
		// A point check plus rays in directions 1 to 4, each adding one when it returns 2, so the
		// player part adds 0 to 5.
		if (levelLoader.player.GetComponent<Player>().CheckHitPoint(bombPos, 5, false) == 2) bombHit++;
		if (levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 1, 5, false) == 2) bombHit++;
		if (levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 2, 5, false) == 2) bombHit++;
		if (levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 3, 5, false) == 2) bombHit++;
		if (levelLoader.player.GetComponent<Player>().CheckHitRay(bombPos, 4, 5, false) == 2) bombHit++;

		print ("Bomb hit " + bombHit + " things.");
		// For example, two damaged blocks and one player result store 3 in the current slot.
		SaveManager.Save(SaveManager.CurrentSlot,"AchievementBomb",bombHit,false,false);

		// The coroutine runs on levelLoader, so the shake continues after this bomb is destroyed.
		levelLoader.StartCoroutine(levelLoader.CameraShake(25f,1f));

		GameObject particleShadow = Instantiate<GameObject>(levelLoader.particles[5]);
		particleShadow.transform.position = new Vector3(this.transform.position.x,this.transform.position.y,this.transform.position.z - 1f);
		Destroy(this.gameObject);
		
	}

	/// <summary>
	/// Only colliders named with "Tile" that carry a Block count; TravelDirection 1 or 3 must share
	/// the bomb's x, 2 or 4 its y. The block takes 5 damage before CheckBomb runs its own neighbour
	/// pass.
	/// </summary>
	void TriggerCheck (Collider collide) {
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
	/// Stay as well as Enter, so a block that is already overlapping when it lines up with the bomb
	/// still sets it off.
	/// </summary>
	void OnTriggerStay (Collider collide) {
		TriggerCheck(collide);
	}
	
}
