 /*
  * Spawns AI racer boats and the boss on the water surface. Start sets racerCount to 0 on boss
  * levels and before the tutorial is done, and places the player behind all racers. GenerateRacer
  * counts spawns against racerCount and marks the last racer spawned as the leader.
  */
 using UnityEngine;
 
 public class RacingControl : MonoBehaviour
 {
   public int racerCount;
   public int lastSpawnFormFinish;
   public Transform racerParent;
 
   void Awake()
   {
     The.racingControl = this;
   }
 
   void Start()
   {
     if (The.world.currentlevel.type == LevelData.Type.Boss)
     {
       racerCount = 0;
     }
 
     if(!Var.tutorialCompleted)
     {
       racerCount = 0;
     }
 
     // The player starts behind every racer. For example, with racerCount 3 the player is at
     // position 4, and with 0 racers at position 1.
     The.player.SetPosition(1 + racerCount);
   }
 
   public void GenerateBoss()
   {
     Vector3 spawnPosition = The.player.transform.position + new Vector3(-2.5f, 0, 25);
 
     // Only the depth is tied to the camera: the boss is set Var.GetBossDistance() − 10 units
     // ahead of it, while the x offset still comes from the player.
     spawnPosition.z = The.gameCamera.transform.position.z + Var.GetBossDistance() - 10;
 
     RaycastHit raycastHit;
 
     // The ray is cast from 1000 units above and reaches 3000 units down the water layer, so the
     // spawn point sits 1 unit above the surface. If nothing is hit, the original height is kept.
     if (Physics.Raycast(spawnPosition + new Vector3(0, 1000, 0), Vector3.down,
       out raycastHit, 3000, The.gameLogic.waterLayer))
     {
       spawnPosition.y = raycastHit.point.y + 1;
     }
 
     The.boss = Instantiate(The.resources.prefabs.boss, spawnPosition, Quaternion.identity,
       racerParent);
 
     The.boss.data = Var.currentBoss; 
     The.boss.RegeneratePatternList();
 
   }
 
   [HideInInspector]
   public int racersSpawned = 0;
 
   public void GenerateRacer(Vector3 spawnPosition)
   {
     if (!Var.tutorialCompleted)
     {
       return;
     }
     
     // Calls made after racerCount bots have been spawned do nothing, so racerCount caps the
     // number of bots.
     if (racersSpawned < racerCount)
     {
       RaycastHit raycastHit;
 
       if (Physics.Raycast(spawnPosition + new Vector3(0, 1000, 0), Vector3.down,
             out raycastHit, 3000, The.gameLogic.waterLayer))
       {
         spawnPosition.y = raycastHit.point.y + 1;
       }
 
       BotBoat botBoat = Instantiate(The.resources.prefabs.bot, spawnPosition, Quaternion.identity,
         racerParent);
 
       racersSpawned++;
       // The bot that fills the quota, the last one spawned, becomes the leader.
       if (racersSpawned == racerCount)
       {
         botBoat.isLeader = true;
       }
     }
   }
 }
