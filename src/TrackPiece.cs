/*
 * A section of track or scenery that tracks how far its end reaches along z and deactivates itself
 * once the camera is well past it. Water pieces also raise a wave height and collider as the
 * player nears. World creates pieces inactive, so Start, including the one-off mystery box roll,
 * runs only when a piece is first activated.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackPiece : MonoBehaviour {
	public UsageType usageType;
	public enum UsageType { Track, Environment }

	public pieceType Type;
	public enum pieceType { Jump, Obstacle, Finishline }
	public bool isWater = false;

	public Transform endPoint;
	/// <summary>
	/// These are extra ends from combined meshes; LateUpdate takes the furthest z among them and
	/// endPoint.
	/// </summary>
	internal List<Transform> endPoints = new List<Transform>(); //for combined mesh

	public Transform finishSpawnPoint;

	public Transform rampSpawnPoint;

	public int buffersNeeded = 0;

	public bool destroyWhenBehind = true;
	public bool batchMeshes = true;

	//=== Water pieces ===//
	public bool raiseWave = false;
	public MeshRenderer rend;
	public MeshCollider meshCollider;
	[HideInInspector]
	public bool lowerWave = false;

	//=== Transition ===//
	public bool isTransition;

	//=== Other ===//
	public MysteryBox[] mysteryBoxes;

	[HideInNormalInspector]
	public bool canHaveRacer = false, killed = false, shown = false;

	private float destroyDist = 40f;

	bool startedSkyChange;
	float waveHeight;
	float endZ;

	void Start () {
		if(isWater) {
			The.world.waterPieces.Add(this);	
		}

		if(batchMeshes) {
			StaticBatchingUtility.Combine(gameObject);	
		}

		if(rend && Type != pieceType.Finishline) {
			rend.material = The.world.currentlevel.waterMaterial;
		}

		if(endPoint) { endZ = endPoint.position.z; }

		if (mysteryBoxes.Length > 0) {
			foreach (MysteryBox box in mysteryBoxes) {
				box.gameObject.SetActive(false);
			}
			// This is the fraction of the level the player has covered at activation; for example,
			// 0.75 of the complete distance passes the 0.7 gate below.
			float progress = Mathf.Clamp01((The.player.transform.position.z - Var.levelDistanceStart) / Var.levelCompleteDistance);

			if (Var.mysteryBoxRun && !Var.mysteryBoxSpawned) {
				// A finish-line water piece always qualifies and other pieces pass 40% of the
				// time; mysteryBoxSpawned then stops any further box in the run.
				if (name.Contains("WaterPiece_Finishline") || Random.value > .6f) {
					if (Var.tutorialCompleted && progress > .7f) {
						Var.mysteryBoxSpawned = true;
						mysteryBoxes[Random.Range(0, mysteryBoxes.Length)].gameObject.SetActive(true);
					}
				}
			}
		}
	}

	void LateUpdate () {
		if(endPoint) { endZ = endPoint.position.z; }

		//combine mesh support
		if(endPoints.Count > 0) {
			foreach(Transform tran in endPoints) {
				if(tran && tran.position.z > endZ) { endZ = tran.position.z; }
			}
		}

		//destroy
		if(destroyWhenBehind && endZ + destroyDist < The.gameCamera.transform.position.z && Var.tutorialCompleted) {
			// The piece is retired once its furthest end is more than 40 units behind the camera,
			// but never during the tutorial.
			Kill();
			return;
		}

		//water raising
		if(raiseWave && rend && meshCollider && waveHeight < 1f) {
			// Raising stops for good once the height reaches 1.
			float playerPos = The.player.transform.position.z;
			if(Mathf.Abs(transform.position.z - playerPos) < 50f) {
				// The amount is 0 when the piece is 50 units ahead of the player and 1 at the
				// player, so a piece 30 ahead gives 0.4. Outside lowerWave the height only ever
				// grows.
				float amount = Mathf.InverseLerp(playerPos + 50f, playerPos, transform.position.z);
				if(!Var.tutorialCompleted) {
					// In the tutorial the rise is eased over several frames instead of snapping.
					amount = Mathf.Lerp(waveHeight, Mathf.InverseLerp(playerPos + 50f, playerPos, transform.position.z), Time.deltaTime * 5f);
				}
				if(amount > waveHeight) { waveHeight = amount; }
			}

			// While lowerWave is set the wave is held flat, and its progress is reset every frame.
			if(lowerWave) {
				rend.material.SetFloat("_Height", 0f);
				waveHeight = 0f;
			} else {
				rend.material.SetFloat("_Height", waveHeight);
			}
			meshCollider.transform.localScale = new Vector3(1f,waveHeight,1f);
		}
	}

	void Kill () {
		killed = true;
		gameObject.SetActive(false);
		The.world.waterPieces.Remove(this);
	}
}
