using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pea shot: the same grid movement as the missile, but it deals 1 damage to the single tile or
/// creature hit and does not explode.
/// </summary>
public class Projectile_Pea : MonoBehaviour
{
   //The range of the projectile
   private int range = LevelLoader.weaponData[1].range;
   //The range it's currently travelled
   private int currRange = 0;
   
   //The horizontal position of the tilemap the projectile is on
   private int x;
   //The vertical position of the tilemap the projectile is on
   private int y;

   /// <summary>
   /// The same per-direction sprite offsets as the missile, so both shots leave from the same
   /// point.
   /// </summary>
   private float offsetx;
   private float offsety;

   //Reference to the level loader
   private LevelLoader levelLoader;
   //Access to the projectile's tk2dSprite
   private tk2dSprite sprite;

   //Called from the player, provides the needed parameters
   //to make the start the projectile movement
   public void StartMovement(int Direction, int posx, int posy)
   {
      //Grab the levelLoader
      levelLoader = FindObjectOfType(typeof(LevelLoader)) as LevelLoader;
      
      //Add needed components
      gameObject.AddComponent<tk2dSprite>();
      sprite = GetComponent<tk2dSprite>();
      
      //Store positions, for movement calcs
      x = posx;
      y = posy;
      
      //Set Top-Left
      if (Direction == 1)
      {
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
      BoxCollider collider = GetComponent<BoxCollider>();
      collider.isTrigger = true;
      // A smaller box than the missile's 32x32. The deep z extent lets it overlap targets at any
      // depth.
      collider.size = new Vector3(16, 16, 512);
      
      //Add and setup Rigidbody
      gameObject.AddComponent<Rigidbody>();
      GetComponent<Rigidbody>().isKinematic = true;
      GetComponent<Rigidbody>().useGravity = false;
      
      //Set sprite
      if(Direction == 1 || Direction == 3)
      {
         sprite.SetSprite(levelLoader.GameCollection, "Pea_Up_Down");
      }
      else
      {
         sprite.SetSprite(levelLoader.GameCollection, "Pea_Left_Right");
      }
      
      //Begin movement
      StartCoroutine(Movement(Direction));
   }

   /// <summary>
   /// Damages only the one tile in front, and only if it is collidable and has a Block.
   /// </summary>
   private void CheckDamage(int Direction)
   {
      int[] collidable = levelLoader.collidable;
      tk2dSprite tempTile = null;
      
      //Get collision for clockwise
      if (Direction == 1)
      {
         if(y+1 < levelLoader.mapHeight)
         {
            foreach(int item in collidable)
            {
               if (levelLoader.tileMap[x, y + 1].objectLayer == item)
               {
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
      
      //Send damage of 1 to block
      if(tempTile != null)
      {
         Block tempBlock = tempTile.GetComponent<Block>();
         if(tempBlock != null)
         {
            tempBlock.CalcDamage(1);
         }
      }
   }

   //Movement of the projectile
   IEnumerator Movement(int Direction)
   {
      //Pause
      while(levelLoader.player.GetComponent<Player>().gamePaused)
      {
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
         // A blocked next tile gets 1 damage and the pea is removed.
         CheckDamage(Direction);
         KillProjectile();
         yield break;
      }
      
      //Loop clamper
      bool changed = false;
      
      //Projectile movement
      float t = 0;
      Vector3 b = new Vector3((tempx * 128) + 64 + offsetx, (tempy * 128) + 64 + offsety, tempy);
      while(t < 1)
      {
         // Speed factor 8 means about 1/8 second per tile.
         t += (Time.deltaTime * 8);
         if(t > 1)
         {
            t = 1;
         }
         // The cell changes once, halfway through the step.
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
         // The next tile is chained as a new coroutine until the range, read from weaponData[1],
         // is used up.
         StartCoroutine(Movement(Direction));
      }
      else
      {
         KillProjectile();
         yield break;
      }
   }
   
   //Check to see if we can move to the next direction
   private bool CheckPotential(int Direction)
   {
      // Returns true when blocked: a collidable neighbour or the map edge.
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
      //Particle explosion prefab
      if (particle)
      {
         GameObject fxExplode = Instantiate(levelLoader.particles[4]);
         fxExplode.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 1);
      }

      //Kill off projectile
      Destroy(gameObject);
   }
   
   /// <summary>
   /// Each matching branch destroys the pea, but the checks after it still run within the same
   /// call.
   /// </summary>
   private void TriggerCheck (Collider collide)
   {
      string triggeredObject = collide.name;
      
      if(triggeredObject == "Stenchling" || triggeredObject == "Slug")
      {
         //Damage to snotbug
         collide.GetComponent<Boid>().CalcDamage(1, 0);
         KillProjectile();
      }
      
      if(triggeredObject == "Worm")
      {
         // A worm that is not breaching cannot be hit.
         if(collide.GetComponent<Boid>().isBreaching)
         {
            //Damage to worm
            collide.GetComponent<Boid>().CalcDamage(1, 0);
            KillProjectile();
         }
      }
      
      if(triggeredObject == "Hank")
      {
         //Damage to hank
         collide.GetComponent<Hank>().UpdateHealth(1);
         KillProjectile();
      }
      
      if(triggeredObject.IndexOf("Tile") != -1)
      {
		   if(collide.GetComponent<Block>())
         {
            //Damage to block
            collide.GetComponent<Block>().CalcDamage(1);
            KillProjectile();
         }
      }
   }
   
   private void OnTriggerEnter (Collider collide)
   {
      TriggerCheck(collide);
   }
   
   private void OnTriggerStay (Collider collide)
   {
      TriggerCheck(collide);
   }
}
