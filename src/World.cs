/*
 * Builds a level as chains of TrackPiece instances laid end to end along z. Each new track piece
 * is placed at endPoint and moves endPoint to its own end, while scenery follows envEndPoint and
 * clouds follow cloudTrigger. Start picks the level, applies its colours and lighting, and lays
 * the opening, tutorial or random track up to the finish line. It then fills scenery and clouds to
 * match. Pieces are created inactive; LateUpdate shows each one once as the camera nears it,
 * spawning racers on the way. GetTrackPiece and SpawnRampWithIntro share the buffer and ramp
 * counters.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class World : MonoBehaviour {
	//=== Levels ===//
	[ReorderableAttribute] public LevelData[] normalLevels;

	[ReorderableAttribute] public LevelData[] highWallLevels;

	[ReorderableAttribute] public LevelData[] bonusLevels;

	[Header("Debug")]
	public LevelData testLevel;

	public BossData testBoss;

	public bool useDebugVal;

	//=== Track Pieces ===//
	[Header("Track Pieces")]
	public TrackPiece flatPiece;

	public TrackPiece finishlinePiece;

	public TrackPiece simpleJump;

	public TrackPiece[] bonusPieces1;
	public TrackPiece[] bonusPieces2;
	public TrackPiece[] bonusPieces3;
	public TrackPiece[] bonusPieces4;
	public TrackPiece[] bonusPieces5;
	public TrackPiece[] bonusPieces6;

	[HideInInspector]
	public int pieceCount = 0;

	private List<TrackPiece> allTrackPieces = new List<TrackPiece>();

	private List<Cloud> clouds = new List<Cloud>();

	public int finishBufferLength = 8;

	public Transform trackParent;
	public Transform cloudParent;

	private int buffersNeeded = 0;
	private int levelLength = 75;

	[Header("Other")]
	public float finishPosition = Mathf.Infinity;

	public int currentLevelId;

	//=== Racer Stuff ===//
	public float enemySpwanDistance;

	//=== Other ===//
	public AnimationCurve objectAppearCurve;

	[HideInInspector]
	public Vector3 endPoint;
	[HideInInspector]
	public Vector3 envEndPoint;
	[HideInInspector]
	public Vector3 cloudEndPoint;

	[HideInInspector]
	public LevelData currentlevel;

	//=== Audio ===//
	[Header("Audio")]
	public GameSound ambientSound;

	void Awake()
	{
		// This replaces the field's initial 120 and starts three pieces later for every starting
		// level.
		rampCountdown = Var.rampSpawnGap + (Var.startingLevel * 3);
		The.world = this;
		endPoint = trackParent.transform.position;
		envEndPoint = endPoint + new Vector3(0f, -1.5f, 0f);
	}

	void SetCurrentLevel()
	{
		// Each world holds every normal level plus one bonus slot, so with 5 normal levels ids 0
		// to 5 are world 0 and id 13 is world 2.
		int bonusWorld = Var.startingLevel / (normalLevels.Length + 1);

		//=== Debugging stuff ===//
		testLevel = null;
		testBoss = null;
		if(testBoss != null) { //Set Boss if it's set in the scene
			Var.currentBoss = testBoss;
			currentlevel = testBoss.level;
		} else if(testLevel != null) { //Set Level if it's not null
			currentlevel = testLevel;
		} else if(Var.currentBoss != null) { //Set Boss level
			currentlevel = Var.currentBoss.level;
		} else { //check what level
			if(!useDebugVal) { currentLevelId = Var.startingLevel; }

			LevelData[] levelsInWorld = normalLevels;
			if(Var.highWallLevelCount > 1) {
				levelsInWorld = highWallLevels;
			}

			// This wraps the id into the world: with 5 levels, id 13 gives 1, and id 17 gives 5,
			// which equals the length and selects a bonus level.
			currentLevelId = currentLevelId % (levelsInWorld.Length + 1);
			if(currentLevelId == levelsInWorld.Length) { //end of world, generate bonus level
				currentlevel = bonusLevels[bonusWorld % bonusLevels.Length];
			} else {
				currentlevel = levelsInWorld[currentLevelId];
			}
		}

		//=== Track pieces ===//
		allTrackPieces.AddRange(currentlevel.levelTrackPieces);

		// The pool is the level's own pieces plus one bonus set per world reached, added
		// cumulatively, so world 3 adds sets 1 to 3.
		if(bonusWorld >= 1) {
			allTrackPieces.AddRange(bonusPieces1);
		}

		if(bonusWorld >= 2) {
			allTrackPieces.AddRange(bonusPieces2);
		}

		if(bonusWorld >= 3) {
			allTrackPieces.AddRange(bonusPieces3);
		}

		if(bonusWorld >= 4) {
			allTrackPieces.AddRange(bonusPieces4);
		}

		if(bonusWorld >= 5) {
			allTrackPieces.AddRange(bonusPieces5);
		}

		if(bonusWorld >= 6) {
			allTrackPieces.AddRange(bonusPieces6);
		}

		//=== Audio ===//
		switch(currentlevel.type) {
			case LevelData.Type.Normal:
				ambientSound.source.clip = The.resources.sounds.ambientNormal;
				break;
			case LevelData.Type.Boss:
				if(Var.currentBoss) {
					ambientSound.source.clip = The.resources.sounds.ambientBoss;

					//see if any extra boss pieces to have
					if(Var.bossLevel > 1) {
						// Boss level n adds the first n-1 extra pieces, capped at the array
						// length; null entries are skipped.
						int count = Mathf.Clamp(Var.bossLevel - 1, 0, Var.currentBoss.extraTrackPieces.Length);
						for(int i = 0; i < count; i++) {
							TrackPiece piece = Var.currentBoss.extraTrackPieces[i];
							if(piece) { allTrackPieces.Add(piece); }
						}
					}
				}
				break;
		}

		ambientSound.source.Play();
	}

	void Start()
	{
		SetCurrentLevel();

		particleGradient = new ParticleSystem.MinMaxGradient(currentlevel.ParticleColor1, currentlevel.ParticleColor2);

		The.background.cam.backgroundColor = currentlevel.GradientBotColor;
		The.background.skyGradient.color = currentlevel.GradientTopColor;

		RenderSettings.fogColor = currentlevel.GradientBotColor;

		//=== Level Length, enemy spawn positions ===//
		levelLength = currentlevel.length + Mathf.Min(20, Var.startingLevel);
		// Later starting levels add up to 20 pieces, so a 60-piece level at level 25 becomes 80;
		// the tutorial always uses 32.
		if(!Var.tutorialCompleted) {
			levelLength = 32;
		}
		// This is the distance counted as level completion, 10 short of the track end; 80 pieces
		// of length 10 give 790.
		Var.levelCompleteDistance = (levelLength * Var.tileLength) - (10.0f);
		// Racers are spread up to this z, which stops lastSpawnFormFinish plus the level's upgrade
		// count pieces before the finish.
		enemySpwanDistance = (levelLength - (The.racingControl.lastSpawnFormFinish + Var.timesUpgradedInLevel)) * Var.tileLength;
		Var.levelDistanceStart = 0.0f;

		//===== Track Settings =====//
		//=== Background ===//
		Shader.SetGlobalColor("_backgroundTopColor", currentlevel.GradientTopColor);
		Shader.SetGlobalColor("_backgroundBottomColor", currentlevel.GradientBotColor);

		//=== Texture Color ===//
		Shader.SetGlobalColor("_WaterColor", currentlevel.waterColor);
		Shader.SetGlobalColor("_FoamColor", currentlevel.foamColor);
		Shader.SetGlobalColor("_ShoreFoamColor", currentlevel.shoreFoamColor);

		//=== Lighting ===//
		RenderSettings.ambientLight = currentlevel.ambientLight * currentlevel.ambientIntensity;

		The.sunlight.transform.eulerAngles = currentlevel.sunDirection;
		The.sunlight.lightComp.color = currentlevel.sunLight;
		The.sunlight.lightComp.intensity = currentlevel.sunIntensity;
		// This call is needed so the new colour, intensity and direction reach the global shader
		// values.
		The.sunlight.Refresh();

		//=== Dock ===//
		if(currentlevel.dock) {
			WaterDock d = Instantiate(currentlevel.dock, trackParent);
			Vector3 playerPos = The.player.transform.position;
			d.transform.position = new Vector3(playerPos.x - 1, 0f, playerPos.z + 0.5f);
		}

		//=== Other ===//
		The.racingControl.racersSpawned = 0;
		// The sign flips after each opening piece so its racer alternates sides of the track,
		// starting at negative x.
		int dir = 1;
		switch(currentlevel.type) {
			case LevelData.Type.Normal:
				//Generate Start Pieces
				for(int i = 0; i < 3; i++) {
					// Opening pieces get their racer here, so they are kept out of LateUpdate's
					// racer spawning.
					GeneratePiece(flatPiece, false);
					The.racingControl.GenerateRacer(endPoint / 2.5f + new Vector3(-Var.trackWidth * (dir) / 4f, 3.0f, Random.Range(-3f,-0.5f)));
					dir *= -1;
				}

				//See if we're spawning tutorial or not
				if(!Var.tutorialCompleted) {
					// With no forced flat run and levelLength 32 after three opening pieces, the
					// 29th tutorial piece (the second flat after the obstacle) becomes the finish
					// line, and every later piece stays flat.
					finishBufferLength = 0;

					//TUTORIAL SPAWN

					The.tutorial.tutorialWaves = new List<TrackPiece>();

					//===Left jump/collect===//
					GeneratePiece(flatPiece, true);

					GeneratePiece(The.tutorial.tutorialCoinsL, true);

					GeneratePiece(The.tutorial.tutorialPieceLeft, true);

					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);


					//===Right jump/collect===//
					GeneratePiece(The.tutorial.tutorialCoinsR, true);

					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);

					GeneratePiece(The.tutorial.tutorialPieceRight, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);

					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);

					//===Jump===//
					The.tutorial.tutorialWaves.Add(GeneratePiece(The.tutorial.tutorialJump, true));

					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);

					//===Jump2===//
					The.tutorial.tutorialWaves.Add(GeneratePiece(The.tutorial.tutorialJump2, true));

					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);

					//===Obstacle===//
					GeneratePiece(The.tutorial.tutorialObstacle, true);

					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);
					GeneratePiece(flatPiece, true);


					//Spacer
					for(int i = 0; i < 4; i++) {
						GeneratePiece(flatPiece, true);
					}

					// The tutorial skips GenerateTrackPieces, so scenery has to be filled here.
					GenerateEnvironmentPieces();
				} else {
					GenerateTrackPieces();
				}

				The.racingControl.GenerateRacer(endPoint / 2 + new Vector3(-Var.trackWidth * (dir) / 4f, 3.0f, Random.Range(-3f,-.5f)));
				break;
			case LevelData.Type.Boss:
				GenerateTrackPieces();
				The.racingControl.GenerateBoss();
				break;
		}

		// This is set after the layout is built, so it only affects later GeneratePiece calls,
		// which start with that many flat pieces.
		buffersNeeded = simpleJump.buffersNeeded;

		//maybe generate clouds
		if(currentlevel && currentlevel.clouds != null && currentlevel.clouds.Length > 0) {
			// Clouds first cover the whole track, then four more extend beyond its end.
			while(cloudEndPoint.z < endPoint.z) {
				GenerateCloud();
			}

			for(int i = 0; i < 4; i++) {
				GenerateCloud();
			}
		}

		//Batch stuff
		BatchChildren(trackParent.gameObject);
	}

	void LateUpdate()
	{
		Vector3 cameraPosition = The.gameCamera.transform.position;

		//Check track pieces and clouds
		foreach(TrackPiece piece in generatedPieces.Where(t=>!t.killed && !t.shown)) {
			switch(piece.usageType) {
				case TrackPiece.UsageType.Track:
					// Track pieces appear 150 units ahead of the camera plus three times its
					// height, so at height 10 that is 180.
					if(cameraPosition.z + 150f + (cameraPosition.y * 3f) > piece.transform.position.z) {
						//generate racer
						if((currentlevel.type == LevelData.Type.Normal) && piece.endPoint.position.z > enemySpwanDistance / The.racingControl.racerCount * The.racingControl.racersSpawned && piece.canHaveRacer) {
							// The racer starts 150 ahead of the player, anywhere within the middle
							// two thirds of the track width.
							The.racingControl.GenerateRacer(
								new Vector3(0f, 0f, The.player.transform.position.z + 150f) + new Vector3(Random.Range(-Var.trackWidth / 3f, Var.trackWidth / 3f) , 3.0f, Random.Range(-3f,-.5f))
							);
						}
						piece.shown = true;
					}
					break;
				case TrackPiece.UsageType.Environment:
					if(cameraPosition.z + 320f > piece.transform.position.z) {
						piece.shown = true;
					}
					break;
			}

			if(piece.shown) {
				piece.gameObject.SetActive(true);
			}
		}

		CheckClouds();
	}

	void BatchChildren(GameObject parentObj)
	{
		List<GameObject> childrenToBeCombined = new List<GameObject>();
		foreach(MeshRenderer renderer in parentObj.GetComponentsInChildren<MeshRenderer>(true)) {
			if(renderer.gameObject.isStatic) {
				childrenToBeCombined.Add(renderer.gameObject);
			}
		}
		StaticBatchingUtility.Combine(childrenToBeCombined.ToArray(), parentObj);
	}

	private void GenerateTrackPieces()
	{
		//jump
		if(!Var.currentBoss) { GeneratePiece(simpleJump);	}

		//padding
		for(int i = 0; i < 2; i++) {
			GeneratePiece(flatPiece);
		}

		//all normal track pieces
		while(!hasFinish) {
			// This runs until GeneratePiece places the finish line, which only the piece count
			// decides.
			GeneratePiece();
		}

		//Finish Padding
		for(int i = 0; i < 4; i++) {
			// Pieces after the finish exceed levelLength, so they are always flat.
			GeneratePiece();
		}

		GenerateEnvironmentPieces();
	}

	private void GenerateEnvironmentPieces()
	{
		//Environments
		while(envEndPoint.z < endPoint.z) {
			GenerateEnv();
		}
	}

	public TrackPiece GeneratePiece(TrackPiece piece = null, bool canHaveRacer = true)
	{
		pieceCount++;

		// Within finishBufferLength of the end every piece is flat: with levelLength 80 and a
		// buffer of 8, pieces 73 to 79 are flat.
		if(needsFinishLine || pieceCount + finishBufferLength > levelLength) {
			piece = flatPiece;
		}

		if(piece == null) {
			piece = GetTrackPiece();
		}

		// This is checked last so it overrides both the flat run and the caller's choice; with the
		// numbers above, piece 80 becomes the finish line.
		if(pieceCount == levelLength) {
			piece = finishlinePiece;
			hasFinish = true;
			needsFinishLine = false;
		}

		// This chains the track: the new piece starts where the last one ended, and endPoint moves
		// to its end.
		TrackPiece instPiece = Instantiate(piece, endPoint, Quaternion.identity);
		endPoint = instPiece.endPoint.position;
		instPiece.transform.parent = trackParent;
		// The piece stays hidden until LateUpdate shows it near the camera.
		instPiece.gameObject.SetActive(false);
		// Only flat pieces, and only when the caller allows it, can later spawn a racer.
		instPiece.canHaveRacer = canHaveRacer && piece == flatPiece;
		generatedPieces.Add(instPiece);
		return instPiece;
	}

	public void GenerateEnv(TrackPiece piece = null)
	{
		if(piece == null) {
			piece = GetEnvPiece();
		}

		TrackPiece instPiece = Instantiate(piece, envEndPoint, piece.transform.rotation);
		envEndPoint = instPiece.endPoint.position;

		instPiece.transform.parent = trackParent;
		instPiece.gameObject.SetActive(false);
		BatchChildren(cloudParent.gameObject);

		generatedPieces.Add(instPiece);
	}

	private TrackPiece GetTrackPiece()
	{
		// While buffers remain or a ramp intro is running, only flat pieces are returned. Each one
		// counts down the ramp intro, or else the ramp countdown, which resets to 120 on reaching
		// 0.
		if(buffersNeeded > 0 || spawningRamp) {
			buffersNeeded--;
			if(buffersNeeded < 0) { buffersNeeded = 0; }

			if(spawningRamp) {
				rampIntroPieces--;
			} else {
				rampCountdown--;
				if(rampCountdown <= 0) {
					rampCountdown = 120;
				}
			}

			return flatPiece;
		}

		TrackPiece piece = currentlevel.levelTrackPieces[0];

		int safetyNet = 10;
		// Up to ten draws look for a type unlike the previous piece. If all ten match, the last
		// draw is kept and lastPieceType stays unchanged.
		while(safetyNet > 0) {
			safetyNet--;
			piece = allTrackPieces[Random.Range(0, allTrackPieces.Count)];
			if(lastPieceType != piece.Type) {
				lastPieceType = piece.Type;
				break;
			}
		}

		// The chosen piece's buffer count makes that many following calls return flat pieces, so a
		// count of 2 puts two flats after it.
		buffersNeeded = piece.buffersNeeded;
		return piece;
	}

	[HideInInspector]
	public bool transitionMade = true; //for boss levels

	private TrackPiece GetEnvPiece()
	{
		// The high-wall scenery is used only when it is defined and the high-wall count is above
		// the starting level.
		if(currentlevel.highWallEnvironment && Var.highWallLevelCount > Var.startingLevel) {
			return currentlevel.highWallEnvironment;
		}
		return currentlevel.environment;
	}

	internal int rampCountdown = 120;

	internal bool currentRampSpawned = false;
	internal bool spawningRamp = false;
	internal int rampIntroPieces = 0;
	/// <summary>
	/// This starts a ramp intro: later GetTrackPiece calls return flat pieces and count
	/// rampIntroPieces down from 5.
	/// </summary>
	public void SpawnRampWithIntro()
	{
		currentRampSpawned = false;
		spawningRamp = true;
		rampIntroPieces = 5;
	}

	//=== Water Related ===//
	internal List<TrackPiece> waterPieces = new List<TrackPiece>();


	//=== Clouds ===//
	private void GenerateCloud()
	{
		Cloud cloudPiece = currentlevel.clouds[Random.Range(0, currentlevel.clouds.Length)];
		// A null entry places nothing and leaves the cloud chain where it was.
		if(cloudPiece == null) { return; }

		float size = Random.Range(0.8f,1.2f);
		float dir = 1;
		if(Random.value > 0.5f) { dir = -1; }

		// The integer ranges exclude the maximum, so x is 20 to 39 to either side and y is 40 to
		// 59. Clouds on the negative side are mirrored by the negative x scale.
		Cloud instPiece = Instantiate(cloudPiece, 
			new Vector3(Random.Range(20,40) * dir, Random.Range(40,60), cloudTrigger), Quaternion.identity
		);
		clouds.Add(instPiece);
		instPiece.transform.SetParent(cloudParent);
		instPiece.transform.localScale = new Vector3(dir, 1f, 1f) * size;
		cloudTrigger += Random.Range(40,70);
		cloudEndPoint = instPiece.transform.position;
		instPiece.gameObject.SetActive(false);
		instPiece.shown = false;
		instPiece.killed = false;
	}
	private float cloudTrigger = 0.0f;

	void CheckClouds()
	{
		foreach(Cloud piece in clouds.Where(t=>!t.killed)) {
			// Shown clouds are hidden and retired once the camera passes them, while unshown ones
			// appear within 500 units ahead.
			if(piece.shown) {
				if(The.gameCamera.transform.position.z > piece.transform.position.z) {
					piece.gameObject.SetActive(false);
					piece.killed = true;
				}
			} else if(The.gameCamera.transform.position.z + 500f > piece.transform.position.z) {
				piece.gameObject.SetActive(true);
				piece.shown = true;
			}
		}
	}

	public Vector3 GetHorizonAppearPosition(Vector3 globalPos, float offset = -300, float nearDistance = 100.0f, float farDistance = 2000.0f)
	{
		float distFromPlayer = Mathf.Abs(globalPos.z - The.gameCamera.transform.position.z);
		// The value is 0 at 100 units from the camera and 1 at 2000, so 1050 away gives 0.5 and,
		// with the defaults, a y of curve(0.5) times -300.
		float lerper = Mathf.InverseLerp(nearDistance, farDistance, distFromPlayer);
		float yPos = Mathf.Lerp(0f, offset, objectAppearCurve.Evaluate(lerper));

		return new Vector3(0f, yPos, 0f);
	}

	//internal vars
	private TrackPiece.pieceType lastPieceType;
	private bool needsFinishLine = false;
	/// <summary>
	/// This is set when the finish line is placed, and it ends the random-piece loop in
	/// GenerateTrackPieces.
	/// </summary>
	private bool hasFinish = false;
	private string previousCoinShapeName;
	private List<TrackPiece> generatedPieces = new List<TrackPiece>();
	public ParticleSystem.MinMaxGradient particleGradient;
}
