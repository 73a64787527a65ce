using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Missile shot: moves one tile per step along a fixed direction (1 = y+1, 2 = x+1, 3 = y-1, 4 =
/// x-1) and explodes into all four neighbouring tiles when it is blocked, runs out of range or
/// touches a target.
/// </summary>
public class Projectile_Missile : MonoBehaviour
{
   //The range of the projectile
   private int range = LevelLoader.weaponData[4].range;
   //The range it's currently travelled
   private int currRange = 0;

   //The horizontal position of the tilemap the projectile is on
   private int x;
   //The vertical position of the tilemap the projectile is on
   private int y;

   /// <summary>
   /// Pixel offsets within a 128-unit tile that line the sprite up with the direction; they are set
   /// once in StartMovement and reused for every step position.
   /// </summary>
   private float offsetx;
   private float offsety;
   
   //Reference to the level loader
   private LevelLoader levelLoader;
   //Access to the projectile's tk2dSprite
   private tk2dSprite sprite;
   //Set once the missile is killed; Destroy waits for the frame's end
   private bool killed = false;

   //Called from the player, provides the needed parameters
   //to make the start the projectile movement
   public void StartMovement(int Direction, int posx, int posy)
   {
      //Grab the levelLoader
      levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
      
      //Add needed components
      gameObject.AddComponent<tk2dSprite>();
      //Assign sprite
      sprite = GetComponent<tk2dSprite>();
      
      //Store positions, for movement calcs
      x = posx;
      y = posy;
      
      //Set Top-Left
      if (Direction == 1)
      {
         // Direction values outside 1..4 leave both offsets at 0 and no branch below moves the
         // shot.
         offsetx = 32;
         offsety = 0;
      }
      //Set Top-Right
      else if (Direction == 2)
      {
         offsetx = 25;
         offsety = -22;
      }
      //Set Bottom-Left
      else if (Direction == 3)
      {
         offsetx = -40;
         offsety = -15;
      }
      //Set Bottom-Right
      else if (Direction == 4)
      {
         offsetx = -25;
         offsety = -22;
      }
      
      //Add and setup Bounding Box
      gameObject.AddComponent<BoxCollider>();
      // A trigger collider only reports contacts if one side has a Rigidbody, so a kinematic one
      // is added below.
      BoxCollider collider = GetComponent<BoxCollider>();
      collider.isTrigger = true;
      //All directions get this size because we only need
      //one 'bullet' for each sprite, as it is long enough
      //to hit two tiles in a single sprite it works out
      collider.size = new Vector3(32, 32, 512);
      
      //Add and setup Rigidbody
      gameObject.AddComponent<Rigidbody>();
      // Kinematic with no gravity so physics never moves it; only the coroutine sets the position.
      GetComponent<Rigidbody>().isKinematic = true;
      GetComponent<Rigidbody>().useGravity = false;
      
      //Particle trail prefab
      GameObject trail = Instantiate(levelLoader.particles[8]);
      // KillProjectile looks the trail up by this exact name, so the two must stay in step.
      trail.name = "Trail";
      trail.transform.parent = transform;
      trail.transform.localPosition = new Vector3(0, 0, 0);
      
      //Set sprite
      sprite.SetSprite(levelLoader.GameCollection, "Missile_" + Direction);
      
      //Begin movement
      StartCoroutine(Movement(Direction));
   }

   /// <summary>
   /// Deals 4 damage to whatever lies one tile away in the given direction and reports whether
   /// anything took damage; BlowMissile calls it once per direction.
   /// </summary>
   private bool CheckDamage(int Direction)
   {
      int[] collidable = levelLoader.collidable;
      tk2dSprite tempTile = null;
      
      //Get collision for clockwise
      if (Direction == 1)
      {
         // The bounds check comes before indexing tileMap, so at the map edge no tile is
         // considered.
         if(y+1 < levelLoader.mapHeight)
         {
            foreach(int item in collidable)
            {
               if (levelLoader.tileMap[x, y + 1].objectLayer == item)
               {
                  // With several matches in collidable the last one wins, but every match points
                  // at the same tile sprite.
                  tempTile = levelLoader.tileMap[x, y + 1].objectSprite;
               }
            }
         }
      }
      //Get collision for anti-clockwise
      else if (Direction == 2)
      {
         if(x+1 < levelLoader.mapWidth)
         {
            foreach(int item in collidable)
            {
               if (levelLoader.tileMap[x + 1, y].objectLayer == item)
               {
                  tempTile = levelLoader.tileMap[x + 1, y].objectSprite;
               }
            }
         }
      }
      //Get collision for straight down
      else if (Direction == 3)
      {
         if(y-1 >= 0)
         {
            foreach(int item in collidable)
            {
               if (levelLoader.tileMap[x, y - 1].objectLayer == item)
               {
                  tempTile = levelLoader.tileMap[x, y - 1].objectSprite;
               }
            }
         }
      }
      //Get collision for straight up
      else if (Direction == 4)
      {
         if(x-1 >= 0)
         {
            foreach(int item in collidable)
            {
               if (levelLoader.tileMap[x - 1, y].objectLayer == item)
               {
                  tempTile = levelLoader.tileMap[x - 1, y].objectSprite;
               }
            }
         }
      }
      
      //Send damage of 4 to block
      bool tempDamage = false;
      // This also moves the missile itself, so the hit tests below run from the tile centre plus
      // offset. For example, x=2, y=3, direction 1 gives (2*128+64+32, 3*128+64+0, 3) = (352, 448,
      // 3).
      Vector3 pos = new Vector3((x * 128) + 64 + offsetx, (y * 128) + 64 + offsety, y);
      transform.localPosition = pos;
      
      // Only direction 1 also tests a point hit; the ray test below runs for all four, so one
      // target may be counted twice within one direction.
      if (Direction == 1 && levelLoader.player.GetComponent<Player>().CheckHitPoint(transform.position, 4, false) == 2)
      {
         tempDamage = true;
      }
      
      if (levelLoader.player.GetComponent<Player>().CheckHitRay(transform.position, Direction, 4, false) == 2)
      {
         tempDamage = true;
      }
      
      if(tempTile != null)
      {
         Block tempBlock = tempTile.GetComponent<Block>();
         if(tempBlock != null)
         {
            // Only counts as a hit if CalcDamage reports true.
            if (tempBlock.CalcDamage(4))
            {
               tempDamage = true;
            }
         }
      }
     
      return tempDamage;
   }
   
   /// <summary>
   /// Counts how many of the four directions reported damage, records that count for the rocket
   /// achievement, then destroys the missile.
   /// </summary>
   private void BlowMissile()
   {
      int count = 0;
      
      if(CheckDamage(1))
      {
         count++;
      }
      if(CheckDamage(2))
      {
         count++;
      }
      if(CheckDamage(3))
      {
         count++;
      }
      if(CheckDamage(4))
      {
         count++;
      }
      
      print("Missile hit " + count + " things.");
      SaveManager.Save(SaveManager.CurrentSlot, "AchievementRocket", count);
      KillProjectile();
   }
   
   //Movement of the projectile
   IEnumerator Movement(int Direction)
   {
      //Pause
      while(levelLoader.player.GetComponent<Player>().gamePaused)
      {
         // Waits without moving; the position and range count are kept until the pause ends.
         yield return null;
      }
      
      //Set start position
      Vector3 a = new Vector3((x * 128) + 64 + offsetx, (y * 128) + 64 + offsety, y);
      transform.localPosition = a;
      
      //Set temporary positions
      int tempx = x;
      int tempy = y;

      //Check if we can move
      if (!CheckPotential(Direction))
      {
         //Increment highest
         if (Direction == 1)
         {
            tempy++;
         }
         //Increment right
         else if (Direction == 2)
         {
            tempx++;
         }
         //Decrement lowest
         else if (Direction == 3)
         {
            tempy--;
         }
         //Decrement left
         else if (Direction == 4)
         {
            tempx--;
         }
      }
      //If we can't move it means we need to hit something
      //if we're still trying to move
      else
      {
         // A blocked next tile explodes the missile where it stands and ends this step chain.
         GameObject fxExplode = Instantiate(levelLoader.particles[5]);
         fxExplode.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
         BlowMissile();
         yield break;
      }
      
      //Loop clamper
      bool changed = false;
      
      //Projectile movement
      float t = 0;
      // Target is one tile further along; z follows the tile row so later rows draw at a different
      // depth.
      Vector3 b = new Vector3((tempx * 128) + 64 + offsetx, (tempy * 128) + 64 + offsety, tempy);
      while(t < 1)
      {
         // Speed factor 8 makes one tile take about 1/8 second (for example, 60 fps gives about 8
         // frames).
         t += (Time.deltaTime * 8);
         if(t > 1)
         {
            t = 1;
         }
         // The grid cell flips at the halfway point, only once per step, so trigger and damage
         // checks near the end of the step use the tile being entered.
         if(t > 0.5f && !changed)
         {
            changed = true;
            //Changed highest
            if (Direction == 1)
            {
               y++;
            }
            //Changed right
            else if (Direction == 2)
            {
               x++;
            }
            //Changed lowest
            else if (Direction == 3)
            {
               y--;
            }
            //Changed left
            else if (Direction == 4)
            {
               x--;
            }
         }
         transform.localPosition = Vector3.Lerp(a, b, t);
         yield return null;
      }
      
      //Check if we've moved our maximum range
      currRange++;
      if (currRange < range)
      {
         // Each step starts a fresh coroutine and this one ends, so only one step runs at a time.
         StartCoroutine(Movement(Direction));
      }
      else
      {
         //Particle explosion prefab
         GameObject fxExplode = Instantiate(levelLoader.particles[5]);
         fxExplode.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
         BlowMissile();
         yield break;
      }
   }
   
   //Check to see if we can move to the next direction
   private bool CheckPotential(int Direction)
   {
      // Returns true when movement is blocked: either the neighbouring tile's object layer is in
      // collidable or the neighbour is off the map.
      int[] collidable = levelLoader.collidable;
      bool blocked = false;
      //Check clockwise
      if (Direction == 1)
      {
         if(y+1 < levelLoader.mapHeight)
         {
            foreach(int block in collidable)
            {
               if (levelLoader.tileMap[x, y + 1].objectLayer == block)
               {
                  blocked = true;
               }
            }
         }
         else
         {
            blocked = true;
         }
      }
      //Check anti-clockwise
      else if (Direction == 2)
      {
         if(x+1 < levelLoader.mapWidth)
         {
            foreach(int block in collidable)
            {
               if (levelLoader.tileMap[x + 1, y].objectLayer == block)
               {
                  blocked = true;
               }
            }
         }
         else
         {
            blocked = true;
         }
      }
      //Check down
      else if (Direction == 3)
      {
         if(y-1 >= 0)
         {
            foreach(int block in collidable)
            {
               if (levelLoader.tileMap[x, y - 1].objectLayer == block)
               {
                  blocked = true;
               }
            }
         }
         else
         {
            blocked = true;
         }
      }
      //Check up
      else if (Direction == 4)
      {
         if(x-1 >= 0)
         {
            foreach(int block in collidable)
            {
               if (levelLoader.tileMap[x - 1, y].objectLayer == block)
               {
                  blocked = true;
               }
            }
         }
         else
         {
            blocked = true;
         }
      }
      
      return blocked;
   }
   
   //Kill off the projectile
   private void KillProjectile(bool particle = true)
   {
      killed = true;
      //Camera shake
      levelLoader.StartCoroutine(levelLoader.CameraShake(25, 1f));
      
      //Particle explosion prefab
      if (particle)
      {
         // particles[14] is the kill explosion; particles[5] is spawned separately at the hit
         // point by the callers.
         GameObject fxExplode = Instantiate(levelLoader.particles[14]);
         fxExplode.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
      }

      //Kill trail if it exists
      if(transform.Find("Trail"))
      {
         // The trail is stopped and moved to the level loader so its particles can fade out after
         // the missile is destroyed.
         transform.Find("Trail").GetComponent<ParticleSystem>().Stop();
         transform.Find("Trail").parent = levelLoader.transform;
      }
      
      //Kill off projectile
      Destroy(gameObject);
   }
   
   /// <summary>
   /// Matches targets by GameObject name, so renaming enemies or tiles breaks these hits. Only the
   /// first contact counts: a killed missile ignores the rest until it is destroyed.
   /// </summary>
   private void TriggerCheck (Collider collide)
   {
      if (killed)
      {
         return;
      }
      string triggeredObject = collide.name;
      if(triggeredObject == "Stenchling" || triggeredObject == "Slug")
      {
         //Exlplosion effect
         GameObject fxExplode = Instantiate(levelLoader.particles[5]);
         fxExplode.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
         //Damage to snotbug
         collide.GetComponent<Boid>().CalcDamage(4, 0);
         BlowMissile();
      }
      
      if(triggeredObject == "Hank")
      {
         //Exlplosion effect
         GameObject fxExplode = Instantiate(levelLoader.particles[5]);
         fxExplode.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
         //Damage to Hank
         collide.GetComponent<Hank>().UpdateHealth(4);
         // Hank takes direct damage and no area blast is triggered.
         KillProjectile();
      }
      
      if(triggeredObject == "Worm")
      {
         // Worms can only be hit while isBreaching is set; at other times the missile passes
         // through.
         if(collide.GetComponent<Boid>().isBreaching)
         {
            //Exlplosion effect
            GameObject fxExplode = Instantiate(levelLoader.particles[5]);
            fxExplode.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
            //Damage to worm
            collide.GetComponent<Boid>().CalcDamage(4, 0);
            BlowMissile();
         }
      }
      
      // Any collider whose name contains "Tile" qualifies, but only if it has a Block component.
      if(triggeredObject.IndexOf("Tile") != -1)
      {
		   if(collide.GetComponent<Block>())
         {
            //Exlplosion effect
            GameObject fxExplode = Instantiate(levelLoader.particles[5]);
            fxExplode.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
            //Damage to block
            collide.GetComponent<Block>().CalcDamage(4);
            BlowMissile();
         }
      }
   }
   
   private void OnTriggerEnter (Collider collide)
   {
      TriggerCheck(collide);
   }
   
   /// <summary>
   /// Stay is handled as well, so a target already overlapping when it becomes hittable (for
   /// example a worm starting to breach) is still hit.
   /// </summary>
   private void OnTriggerStay (Collider collide)
   {
      TriggerCheck(collide);
   }
}
