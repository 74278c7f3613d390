// Builds the game's "Game" scene in code, as the editor's saved scene would hold it: the components
// the game looks up, the menus under GuiControl by their names, prefabs under an inactive "Prefabs"
// root and the plainest data assets. Art is absent: meshes, sprites and clips are blank. Null
// references to engine objects are filled with fresh child objects; serializable fields start
// non-null. Objects are created in the order the game's code needs (its Script Execution Order).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameScene
{
    public const int WaterLayer = 4, UILayer = 5, GroundLayer = 8, TrackLayer = 10;
    static Transform prefabs;
    static readonly List<UnityEngine.Object> assets = new List<UnityEngine.Object>();
    static SceneData data;
    static ResourceManager resourcesPrefab;

    /// <summary>An object, or a prefab or asset, of that type and name (for the host's commands).</summary>
    public static UnityEngine.Object FindNamed(string name, Type type)
    {
        foreach (var o in UnityEngine.Object.FindObjectsOfType(type)) if (o.name == name) return o;
        foreach (var o in assets) if (type.IsInstanceOfType(o) && o.name == name) return o;
        if (prefabs != null)
            foreach (Transform t in prefabs)
            {
                if (t.name != name) continue;
                if (type == typeof(GameObject)) return t.gameObject;
                var c = t.GetComponent(type);
                if (c != null) return c;
            }
        return null;
    }

    public static void Build()
    {
        var build = new List<GameObject>();
        if (prefabs == null)
        {
            // Prefabs and data assets are made once and outlive scene loads, as a project's assets do.
            assets.Clear();
            prefabs = Obj("Prefabs", null, false).transform;
            UnityEngine.Object.DontDestroyOnLoad(prefabs.gameObject);
            data = Data();
            resourcesPrefab = Prefab("ResourceManager").AddComponent<ResourceManager>();
            resourcesPrefab.prefabs = data.prefabs;
            // The prefabs, effects and sound groups the resources point at: blank ones of their types.
            Fill(resourcesPrefab, null, 0, true);
            // The front wave's three systems; the pawn stops them and destroys the effect itself.
            FrontWaveEffect wave = resourcesPrefab.effects.frontWave;
            wave.particleSystems = new[] { wave.leftParticles, wave.rightParticles, wave.middleParticles };
            wave.destroy = GameEffect.DestroyType.Manually;
        }

        GameObject logic = Root("GameLogic", build);
        var gameLogic = Add<GameLogic>(logic);
        gameLogic.waterLayer = 1 << WaterLayer;
        gameLogic.groundLayers = (1 << WaterLayer) | (1 << GroundLayer);
        gameLogic.solidLayers = (1 << WaterLayer) | (1 << GroundLayer) | (1 << TrackLayer);
        gameLogic.perfectBoostValues = new[] { 1f, 1.5f, 2f };
        gameLogic.placeBonuses = new[] { 100f, 50f, 25f, 10f, 5f };
        gameLogic.shipSkins = data.skins;
        gameLogic.twitterSkin = data.skins.First(s => s.challengeType == ChallengeType.Twitter);
        gameLogic.instagramSkin = data.skins.First(s => s.challengeType == ChallengeType.Instagram);
        gameLogic.facebookSkin = data.skins.First(s => s.challengeType == ChallengeType.Facebook);
        gameLogic.easyMissions = data.easy; gameLogic.mediumMissions = data.medium; gameLogic.hardMissions = data.hard;
        gameLogic.gemOffers = data.offers;
        gameLogic.bosses = data.bosses;

        build.Add(Instantiate(resourcesPrefab.gameObject, null));

        var localization = Add<LocalizationManager>(Root("LocalizationManager", build));
        localization.enableLocalization = true;

        Add<Sound>(Root("Sound", build));

        // The music: a looping clip (blank) on the AudioSource beside GameMusic.
        GameObject musicObject = Root("Music", build);
        var music = Add<AudioSource>(musicObject);
        music.loop = true;
        music.clip = new AudioClip { name = "Music" };
        Add<GameMusic>(musicObject);

        var backgroundObject = Root("Background", build);
        var background = Add<Background>(backgroundObject);

        Add<Sunlight>(Root("Sunlight", build));

        GameObject cameraObject = Root("Main Camera", build);
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 8f, -12f);
        Add<Camera>(cameraObject);
        Add<GameCamera>(cameraObject);

        GameObject worldObject = Root("World", build);
        var world = Add<World>(worldObject);
        Add<CurvedWorld>(worldObject);
        world.normalLevels = data.normalLevels;
        world.highWallLevels = data.normalLevels;
        world.bonusLevels = data.bonusLevels;
        world.flatPiece = data.flat;
        world.finishlinePiece = data.finish;
        world.simpleJump = data.jump;
        world.objectAppearCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        world.ambientSound.source = world.ambientSound.gameObject.AddComponent<AudioSource>();

        var racing = Add<RacingControl>(Root("RacingControl", build));
        racing.racerCount = 3; // the last, the leader, starts beside the others at the line
        racing.lastSpawnFormFinish = 6;

        build.Add(Instantiate(data.prefabs.player.gameObject, null));

        var tutorial = Add<Tutorial>(Root("Tutorial", build));
        tutorial.tutorialPieceLeft = data.flat; tutorial.tutorialPieceRight = data.flat;
        tutorial.tutorialCoinsL = data.coins; tutorial.tutorialCoinsR = data.coins;
        tutorial.tutorialJump = data.jump; tutorial.tutorialJump2 = data.jump;
        tutorial.tutorialRamps = data.ramp; tutorial.tutorialObstacle = data.flat;
        Add<CanvasGroup>(tutorial.tutorialText.gameObject);

        var offline = Add<OfflineBonus>(Root("OfflineBonus", build));
        Add<Challenges>(Root("Challenges", build));
        Add<Purchaser>(Root("Purchaser", build));

        GameObject ui = Root("GuiControl", build);
        Add<Canvas>(ui);
        // A screen canvas spans the screen.
        ((RectTransform)ui.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        Menus(ui.transform);
        var store = ui.GetComponentInChildren<StoreScreen>(true);
        store.regularOffers = data.offers; store.removeAdsOffer = data.removeAds; store.dailyOffers = data.daily;
        // The store's daily strip is the list that scrolls in one line and settles on one element (its
        // pages, two as its page icons count): InfiniScrollRect's layout. The shop's list is a grid the
        // shop lays out itself, and the card lists are rebuilt on every opening, after its Start.
        var dailyPages = (RectTransform)Obj("Content", store.dailyScrollRect.transform, true).transform;
        store.dailyScrollRect.content = dailyPages;
        Obj("Page1", dailyPages, true); Obj("Page2", dailyPages, true);
        dailyPages.gameObject.AddComponent<InfiniScrollRect>();
        ui.GetComponentInChildren<ShopMenu>(true).gemOffers = data.offers;
        // The card's boat holder lies in its contents, as the editor's prefab has it.
        store.storeCardTemplate.boatHolder.SetParent(store.storeCardTemplate.boatContents, false);
        WatchAd(store.storeCardTemplate.watchAdButton, offline.doublePointsButton);
        var gui = Add<GuiControl>(ui);
        Add<Animator>(ui.GetComponentInChildren<InGameScreen>(true).racePositionText.gameObject);
        Add<CanvasGroup>(gui.loadingScreen);
        // The blocker catches touches and draws nothing.
        Add<EmptyUIRect>(gui.interactivityBlocker);
        // The debug menu is hidden until SetupDebugMenu shows it.
        gui.debugMenu.SetActive(false);
        Add<DebugMenu>(gui.debugMenu);

        var secret = Add<SecretMenu>(Root("SecretMenu", build));
        secret.secretMenu.SetActive(false);
        // The build stamp, as the build process writes it: the game assembly's time and this machine.
        DateTime built = System.IO.File.GetLastWriteTime(typeof(GameLogic).Assembly.Location);
        secret.versionInfo = new VersionInfo { buildDate = built.ToString("yyyy-MM-dd"), buildTime = built.ToString("HH:mm"), buildDevice = Environment.MachineName, buildCount = 1 };
        Add<AnalyticsInit>(Root("AnalyticsInit", build));
        Add<KetchappPromotionController>(Root("KetchappPromotionController", build));
        Add<Rennotra.Console>(Root("Console", build));
        GameObject events = Root("EventSystem", build);
        Add<EventSystem>(events);
        Add<StandaloneInputModuleV2>(events);
        // The items that races spawn, copied once at start so that their first use does not stall.
        Add<AssetPreloader>(Root("AssetPreloader", build)).prefabs =
            new[] { data.prefabs.coin.gameObject, data.prefabs.gem.gameObject, data.prefabs.mysteryBox.gameObject };

        // The cameras beside the main one draw the interface layer only.
        foreach (Camera camera in build.SelectMany(go => go.GetComponentsInChildren<Camera>(true)).Where(c => !c.CompareTag("MainCamera")))
            camera.cullingMask = 1 << UILayer;
        foreach (GameObject go in build) go.SetActive(true);
        music.Play(); // the music's AudioSource plays on awake
    }

    /// <summary>The menus, children of GuiControl under the names the game looks up.</summary>
    static void Menus(Transform parent)
    {
        var main = Menu<MainMenu>(parent, "MainScreen");
        main.upgradeButtons = new[] { UpgradeType.FlipBoost, UpgradeType.Earnings }.Select(type =>
        {
            GameObject go = Obj(type + "Button", main.transform, true);
            Add<Button>(go); Add<Animator>(go);
            var button = Add<UpgradeButton>(go);
            button.type = type;
            button.freeAdGraphics.SetActive(false);
            return button;
        }).ToArray();
        // The coin-add effect is the in-game menu's template (copied beside it), which its own
        // WorldToCanvasRect holds over the position the effect feeds it (the player's).
        var inGame = Menu<InGameScreen>(parent, "InGame");
        CoinAddEffect coinAdd = inGame.coinAddEffect;
        coinAdd.transform.SetParent(inGame.transform, false);
        UnityEngine.Object.DestroyImmediate(coinAdd.worldToCanvasRect.gameObject);
        coinAdd.worldToCanvasRect = coinAdd.gameObject.AddComponent<WorldToCanvasRect>();
        coinAdd.worldToCanvasRect.followType = WorldToCanvasRect.FollowType.Vector3;
        var gameOver = Menu<GameOverScreen>(parent, "GameOver");
        Menu<StoreScreen>(parent, "Store");
        var shop = Menu<ShopMenu>(parent, "Shop");
        Card(shop.smallCardTemplate); Card(shop.bigSkinCard);
        Button(shop.smallCardTemplate.useButton); Button(shop.useButton); Button(shop.tryButton);
        // The shop's tiled pattern behind it, and its boat view.
        GameObject pattern = Obj("Background", shop.transform, true);
        pattern.transform.SetAsFirstSibling();
        Add<RawImage>(pattern).uvRect = new Rect(0f, 0f, 1f, 10f);
        Add<ImageTiler>(pattern);
        BoatView(shop, shop.shipCanvasGroup);
        var missions = Menu<MissionScreen>(parent, "MissionScreen");
        missions.missionTimerText.key = "newMissionsIn";
        missions.missionAvailableText.key = "newMissionsAvailable";
        missions.curve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        missions.allCompleteEffect.SetActive(false);
        for (int i = 0; i < 3; i++)
        {
            // A row's frame is a skewed image; its bar carries a FillBar over the bar's fill image.
            var mission = Obj("Mission" + (i + 1), missions.missionHolder, true).AddComponent<MissionObjectUI>();
            var frame = Add<UIExtensions.ImageExtended>(Obj("frame", mission.transform, true));
            frame.skew = new Vector2(10f, 0f);
            mission.frame = frame;
            Fill(mission);
            var bar = mission.fillBar.AddComponent<Rennotra.UI.FillBar>();
            bar.holderRect = mission.distanceFillArea; bar.fillImage = mission.maximumSlider;
            missions.missions.Add(mission);
        }
        // The options menu goes back through its own Back (the back button), not the menu order.
        var options = Menu<OptionsMenu>(parent, "Options");
        options.autoOrder = false;
        options.sensitivitySlider.maxValue = 10000f;
        options.sensitivitySlider.onValueChanged.AddListener(options.SetSensitivity);
        var reward = Menu<RewardScreen>(parent, "RewardScreen");
        reward.currencyIcons = new[] { "CoinIcon", "GemIcon" }.Select(n => Add<Image>(Obj(n, reward.currencyRewardsHolder, true))).ToArray();
        // The popups, the blocker and the error open over the menu under them.
        Menu<MenuScreen>(parent, "ChallengeCompletePopup").closePreviousMenu = false;
        var specialBoatPopup = Menu<DuckyPopup>(parent, "SpecialBoatPopup");
        specialBoatPopup.closePreviousMenu = false;
        Card(specialBoatPopup.shipSkin);
        BoatView(specialBoatPopup);
        WatchAd(gameOver.doubleButton, gameOver.gemsForAdsButton, gameOver.tryBoatButton, reward.doubleButton, specialBoatPopup.tryButton, shop.tryButton);
        Menu<OfferPopup>(parent, "OfferPopup");
        Menu<BossRaceScreen>(parent, "BossRaceScreen");
        var rateUs = Menu<RateUs>(parent, "RateUs");
        rateUs.stars = Enumerable.Range(0, 5).Select(i => { var star = new RateUs.Star(); Fill(star, rateUs.gameObject); return star; }).ToArray();
        Menu<MenuScreen>(parent, "OfflineCoins");
        Menu<MenuScreen>(parent, "IntegrationLoading").closePreviousMenu = false;
        Menu<MenuScreen>(parent, "ErrorPopup").closePreviousMenu = false;
        var exit = Menu<MenuScreen>(parent, "ExitPopup");
        exit.closePreviousMenu = false; exit.autoOrder = false;
    }

    /// <summary>A boat card: its canvases and animator, as the card prefab has them.</summary>
    static void Card(UIShipSkin card)
    {
        Add<Canvas>(card.gameObject); Add<CanvasGroup>(card.gameObject); Add<Animator>(card.gameObject);
    }

    /// <summary>A menu's boat view: a camera drawn into its rect, and a 3D model that fades with the menu.</summary>
    static void BoatView(MenuScreen menu, params CanvasGroup[] groups)
    {
        GameObject view = Obj("BoatView", menu.transform, true);
        Add<UICameraRect>(view);
        var model = Add<UI3DModel>(Obj("Model", view.transform, true));
        model.canvasGroups = groups.Prepend(menu.GetComponent<CanvasGroup>()).ToArray();
        model.renderers = new[] { Add<MeshRenderer>(model.gameObject) };
        model.renderers[0].sharedMaterial = new Material { name = "Model" };
    }

    /// <summary>Ad buttons show their "watch ad" label.</summary>
    static void WatchAd(params Component[] buttons)
    {
        foreach (Component button in buttons) Add<WatchAdButton>(button.gameObject);
    }

    static void Button(GameButton button)
    {
        Add<Button>(button.gameObject); Add<Image>(button.gameObject);
    }

    static T Menu<T>(Transform parent, string name) where T : MenuScreen
    {
        GameObject go = Obj(name, parent, true);
        Add<CanvasGroup>(go);
        Add<Animator>(go);
        return Add<T>(go);
    }

    // ---------------------------------------------------------------- data and prefabs

    class SceneData
    {
        public ResourceManager.Prefabs prefabs = new ResourceManager.Prefabs();
        public TrackPiece flat, finish, jump, ramp, coins, environment;
        public LevelData[] normalLevels, bonusLevels;
        public ShipSkin[] skins, racers;
        public ShipSkin leader;
        public MissionData[] easy, medium, hard;
        public OfferData[] offers, daily;
        public OfferData removeAds;
        public BossData[] bosses;
    }

    static SceneData Data()
    {
        var d = new SceneData();
        d.prefabs.coin = Currency("Coin", CurrencyType.Primary);
        d.prefabs.gem = Currency("Gem", CurrencyType.Secondary);
        d.flat = Piece("WaterPiece_Flat", TrackPiece.pieceType.Obstacle);
        d.coins = Piece("WaterPiece_Coins", TrackPiece.pieceType.Obstacle);
        d.jump = Piece("WaterPiece_Jump", TrackPiece.pieceType.Jump, wave: true);
        d.prefabs.smallRamp = Ramp("SmallRamp");
        d.ramp = Piece("WaterPiece_Ramp", TrackPiece.pieceType.Jump);
        GameObject spawner = Obj("RampSpawner", d.ramp.transform, true);
        // The spawner gives the ramp its place and slope: its foot at the water, its top 8 units on.
        spawner.transform.localPosition = new Vector3(0f, 8f * Mathf.Sin(20f * Mathf.Deg2Rad), 20f);
        spawner.transform.localRotation = d.prefabs.smallRamp.transform.localRotation;
        Add<RampSpawner>(spawner);
        d.finish = Piece("WaterPiece_Finishline", TrackPiece.pieceType.Finishline);
        d.prefabs.mysteryBox = Add<MysteryBox>(Prefab("MysteryBox"));
        d.finish.mysteryBoxes = new[] { Place(d.prefabs.mysteryBox, d.finish.transform, new Vector3(0f, 0.8f, 6f)) };
        GameObject line = Obj("FinishLine", d.finish.transform, true);
        line.transform.localPosition = new Vector3(0f, 0f, 14f);
        Add<FinishLine>(line);
        // The finish tape: a line between the two posts.
        Transform[] posts = { Obj("PostLeft", line.transform, true).transform, Obj("PostRight", line.transform, true).transform };
        posts[0].localPosition = new Vector3(-Var.trackWidth / 2f, 3f, 0f);
        posts[1].localPosition = new Vector3(Var.trackWidth / 2f, 3f, 0f);
        GameObject tape = Obj("Tape", line.transform, true);
        Add<LineRenderer>(tape);
        Add<DynamicLine>(tape).points = posts;
        // The coins piece's coins are laid under their CoinSpawner.
        Transform coins = Add<CoinSpawner>(Obj("Coins", d.coins.transform, true)).transform;
        for (int i = 0; i < 5; i++) Place(d.prefabs.coin, coins, new Vector3(0f, 0.8f, 4f + 4f * i));
        d.environment = Piece("Environment", TrackPiece.pieceType.Obstacle, sides: false);
        d.environment.usageType = TrackPiece.UsageType.Environment;
        d.environment.isWater = false;
        d.environment.gameObject.layer = TrackLayer;
        d.environment.meshCollider.enabled = false;
        // The shore beside the track: its details rise as the camera nears; one of three trees, and
        // all buoys but one.
        var segment = Add<TrackSegment>(d.environment.gameObject);
        segment.endPoint = d.environment.endPoint;
        GameObject trees = Obj("Trees", segment.detailHolder, true), buoys = Obj("Buoys", segment.detailHolder, true);
        Add<SpawnRandomObjects>(trees).prefabList = Decor(trees.transform, "Tree");
        Add<SpawnRandomObjectsButOne>(buoys).prefabList = Decor(buoys.transform, "Buoy");

        d.skins = new[]
        {
            Skin("Jetski4", "Jetski", 0, ChallengeType.TotalFlips, value: 1000),
            Skin("Speedboat", "Speedboat", 200, ChallengeType.TotalFlips, value: 1000),
            Skin("Ducky", "Ducky", 300, ChallengeType.TotalFlips, BoatPower.Type.MoreLuckyFind, 1000),
            Skin("Raft", "Raft", 500, ChallengeType.RampJumps, value: 1),
            Skin("Tug", "Tug", 500, ChallengeType.PlayDaysInARow, value: 2),
            Skin("TwitterBoat", "Twitter boat", 0, ChallengeType.Twitter),
            Skin("InstagramBoat", "Instagram boat", 0, ChallengeType.Instagram),
            Skin("FacebookBoat", "Facebook boat", 0, ChallengeType.Facebook),
            Skin("BossBoat", "Boss boat", 0, ChallengeType.TotalFlips, value: 1000),
        };
        d.skins.Last().type = ShipSkin.Type.Boss;
        d.skins.Last().isSecret = true;

        d.racers = Enumerable.Range(1, 6).Select(i => Skin("Racer" + i, "Racer " + i, 0, ChallengeType.TotalFlips)).ToArray();
        d.leader = Skin("LeaderBoat", "Leader", 0, ChallengeType.TotalFlips);

        LevelData level = Level("Level1", LevelData.Type.Normal, d);
        LevelData bonus = Level("Bonus1", LevelData.Type.Normal, d);
        d.normalLevels = new[] { level, Level("Level2", LevelData.Type.Normal, d) };
        d.bonusLevels = new[] { bonus };

        var player = Prefab("Player");
        d.prefabs.player = PawnBody<PlayerControl>(player);
        d.prefabs.player.baseFastSpeed = 65f;
        // Letting go in the air soon stops the flip's spin.
        d.prefabs.player.GetComponent<Rigidbody>().angularDrag = 4f;
        d.prefabs.bot = PawnBody<BotBoat>(Prefab("BotBoat"));
        // The bot's place above it is a 3D text that faces the camera.
        Add<MeshRenderer>(d.prefabs.bot.positionText.gameObject);
        Add<Billboard>(d.prefabs.bot.positionText.gameObject).rotateOn = Billboard.RotationMethod.WillRenderObject;
        d.prefabs.boss = PawnBody<Boss>(Prefab("Boss"));

        d.easy = new[] { Mission("Easy_Flips", ChallengeType.TotalFlips, 3, 5) };
        d.medium = new[] { Mission("Medium_Finish", ChallengeType.ReachFinishXTimes, 2, 10) };
        d.hard = new[] { Mission("Hard_Win", ChallengeType.Wins, 5, 20) };
        d.offers = new[] { Offer("Gems100", 100), Offer("Gems500", 500), Offer("Gems1200", 1200) };
        d.removeAds = Offer("RemoveAds", 0);
        d.removeAds.removeAds = true; d.removeAds.consumable = false;
        d.daily = new[] { Offer("DailyRaft", 0) };
        d.daily[0].skin = d.skins[3];

        GameObject barrel = Prefab("ThrowableBarrel");
        barrel.tag = "Obstacle";
        Add<Rigidbody>(barrel);
        Add<BoxCollider>(barrel);
        var thrown = Add<ThrowableObstacle>(barrel);
        thrown.body = barrel.GetComponent<Rigidbody>();
        var boss = Asset<BossData>("Boss1");
        boss.level = Level("BossLevel", LevelData.Type.Boss, d);
        boss.skin = d.skins.First(s => s.type == ShipSkin.Type.Boss);
        boss.aiPattern = new[]
        {
            new BossData.AiPatternSegment { throwObstacle = thrown, throwCount = 2, throwGapTime = 0.5f, pause = 2f },
            new BossData.AiPatternSegment { throwItem = d.prefabs.gem, throwCount = 1, pause = 1f },
        };
        boss.extraPatterns = new[] { new BossData.AiPatternSegment { throwObstacle = thrown, throwCount = 1, pause = 1f } };
        boss.extraTrackPieces = new[] { d.jump };
        d.bosses = new[] { boss };
        return d;
    }

    static LevelData Level(string name, LevelData.Type type, SceneData d)
    {
        var level = Asset<LevelData>(name);
        level.type = type;
        level.environment = d.environment;
        level.levelTrackPieces = new[] { d.flat, d.coins, d.jump, d.ramp };
        level.length = 24;
        level.clouds = new Cloud[0];
        level.regularRacers = d.racers;
        level.bossRacer = d.leader;
        level.obstacles = new LevelData.ObstacleDataList();
        return level;
    }

    static MissionData Mission(string name, ChallengeType type, float value, int reward)
    {
        var m = Asset<MissionData>(name);
        m.misionType = type; m.challangeCompleteValue = value; m.reward = reward;
        return m;
    }

    static OfferData Offer(string name, int gems)
    {
        var o = Asset<OfferData>(name);
        o.gems = gems; o.purchaseIdAndroid = "android_" + name.ToLowerInvariant(); o.purchaseIdIos = "ios_" + name.ToLowerInvariant();
        o.consumable = true;
        return o;
    }

    static T Asset<T>(string name) where T : ScriptableObject
    {
        var a = ScriptableObject.CreateInstance<T>();
        a.name = name;
        Fill(a);
        assets.Add(a);
        return a;
    }

    /// <summary>A track piece: a water surface 28 units long at y = 0 (its collider, on the water layer),
    /// and its end point. A track piece has sides: walls tagged trackSide along its edges, that the pawns
    /// bounce off. A piece with a wave has a slope on the water layer that boats ride up and off.</summary>
    static TrackPiece Piece(string name, TrackPiece.pieceType type, bool wave = false, bool sides = true)
    {
        GameObject go = Prefab(name);
        go.layer = WaterLayer;
        var surface = Add<MeshCollider>(go);
        surface.sharedMesh = new Mesh { name = name, bounds = new Bounds(new Vector3(0f, -0.5f, Var.tileLength / 2f), new Vector3(Var.trackWidth, 1f, Var.tileLength)) };
        var piece = go.AddComponent<TrackPiece>();
        piece.meshCollider = surface;
        piece.rend = Add<MeshRenderer>(go);
        Fill(piece);
        piece.Type = type;
        piece.isWater = true;
        piece.batchMeshes = false;
        piece.endPoint.localPosition = new Vector3(0f, 0f, Var.tileLength);
        if (wave)
        {
            GameObject slope = Obj("Wave", go.transform, true);
            slope.layer = WaterLayer;
            slope.transform.localPosition = new Vector3(0f, 1.2f, 14f);
            slope.transform.localRotation = Quaternion.Euler(-20f, 0f, 0f);
            Add<BoxCollider>(slope).size = new Vector3(Var.trackWidth, 1f, 10f);
            Add<TrackPieceCollider>(slope).owner = piece;
        }
        // The sides rise far above the water, so that no jump leaves the track or lands on them.
        if (sides)
            foreach (float side in new[] { -1f, 1f })
            {
                GameObject wall = Obj(side < 0 ? "SideLeft" : "SideRight", go.transform, true);
                wall.layer = TrackLayer;
                wall.tag = "trackSide";
                wall.transform.localPosition = new Vector3(side * (Var.trackWidth / 2f + 0.5f), 49f, Var.tileLength / 2f);
                Add<BoxCollider>(wall).size = new Vector3(1f, 100f, Var.tileLength);
                Add<TrackPieceCollider>(wall).owner = piece;
            }
        return piece;
    }

    /// <summary>A jump ramp: a slope 8 units long rising to its pivot at the top, on the ground layer,
    /// with a low renderer at its top lip (half its height is the launch's push, so a flight lasts about as
    /// long as one off a wave) and a launch direction 30 degrees up.</summary>
    static JumpRamp Ramp(string name)
    {
        GameObject go = Prefab(name);
        go.layer = GroundLayer;
        go.transform.localRotation = Quaternion.Euler(-20f, 0f, 0f);
        var box = Add<BoxCollider>(go);
        box.center = new Vector3(0f, -0.5f, -4f);
        box.size = new Vector3(6f, 1f, 8f);
        Add<MeshFilter>(go).sharedMesh = new Mesh { name = name, bounds = new Bounds(new Vector3(0f, -0.1f, -0.75f), new Vector3(6f, 0.2f, 1.5f)) };
        Add<MeshRenderer>(go);
        var ramp = Add<JumpRamp>(go);
        ramp.direction.localRotation = Quaternion.Euler(-10f, 0f, 0f);
        return ramp;
    }

    /// <summary>Three decor objects of a kind under the spawner that picks among them.</summary>
    static List<GameObject> Decor(Transform spawner, string kind) =>
        Enumerable.Range(1, 3).Select(i => Obj(kind + i, spawner, true)).ToList();

    /// <summary>A copy of an item prefab laid on a piece.</summary>
    static T Place<T>(T prefab, Transform parent, Vector3 position) where T : Component
    {
        T item = UnityEngine.Object.Instantiate(prefab, parent);
        item.transform.localPosition = position;
        item.name = prefab.name;
        return item;
    }

    static CurrencyItem Currency(string name, CurrencyType type)
    {
        var item = Add<CurrencyItem>(Prefab(name));
        item.type = type;
        return item;
    }

    static ShipSkin Skin(string name, string title, int price, ChallengeType challenge, BoatPower.Type power = BoatPower.Type.None, double value = 0)
    {
        GameObject go = Prefab(name);
        var skin = Add<ShipSkin>(go);
        skin.shipTitle = title;
        skin.price = price;
        skin.challengeType = challenge;
        skin.challengeValue = value;
        skin.canTry = power != BoatPower.Type.None;
        Add<JiggleObject>(Obj("Flag", skin.graphicsCenter, true));
        if (power != BoatPower.Type.None) skin.powers.Add(new BoatPower { type = power, value = 1 });
        return skin;
    }

    static T PawnBody<T>(GameObject go) where T : Pawn
    {
        var body = Add<Rigidbody>(go);
        body.mass = 0.2f;
        body.constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        var capsule = Add<CapsuleCollider>(go);
        capsule.radius = 0.5f; capsule.height = 1.5f; capsule.direction = 2;
        Add<GameSound>(go);
        return Add<T>(go);
    }

    // ---------------------------------------------------------------- building blocks

    static GameObject Prefab(string name) => Obj(name, prefabs, true);

    static GameObject Root(string name, List<GameObject> build)
    {
        GameObject go = Obj(name, null, false);
        build.Add(go);
        return go;
    }

    static GameObject Obj(string name, Transform parent, bool active)
    {
        var go = new GameObject(name);
        if (!active) go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Instantiate(GameObject prefab, Transform parent)
    {
        // Made under an inactive holder so that the copy's Awake waits for the scene's order.
        GameObject holder = Obj("holder", null, false);
        GameObject copy = UnityEngine.Object.Instantiate(prefab, holder.transform);
        copy.SetActive(false);
        copy.transform.SetParent(parent, false);
        copy.name = prefab.name;
        UnityEngine.Object.DestroyImmediate(holder);
        return copy;
    }

    static Component AddComponentFilled(this GameObject go, Type type)
    {
        Component c = go.AddComponent(type);
        Fill(c);
        return c;
    }

    /// <summary>Adds a component and fills its null serialized references, as the editor's scene has them.</summary>
    public static T Add<T>(GameObject go) where T : Component
    {
        T c = go.GetComponent<T>();
        if (c == null || typeof(T) == typeof(Transform) || !(c is T)) c = go.AddComponent<T>();
        if (c is MonoBehaviour) Fill(c);
        return c;
    }

    static bool Serialized(FieldInfo f) =>
        !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
        && !f.IsDefined(typeof(HideInInspector), false) && !f.IsDefined(typeof(HideInNormalInspectorAttribute), false);

    /// <summary>The game's own components that a scene reference never makes by itself: the scene's
    /// singletons, menus, pawns and pieces are placed on purpose.</summary>
    static readonly Type[] NotFilled =
    {
        typeof(MenuScreen), typeof(Pawn), typeof(TrackPiece), typeof(ShipSkin), typeof(Item), typeof(JumpRamp), typeof(Obstacle),
        typeof(WaterDock), typeof(Cloud), typeof(FinishLine), typeof(GameLogic), typeof(World), typeof(GuiControl), typeof(GameCamera),
        typeof(Background), typeof(Tutorial), typeof(OfflineBonus), typeof(Challenges), typeof(RacingControl), typeof(Purchaser),
        typeof(Sunlight), typeof(Sound), typeof(ResourceManager), typeof(LocalizationManager), typeof(Rennotra.Console), typeof(SecretMenu),
    };

    static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>
    {
        { typeof(Renderer), typeof(MeshRenderer) }, { typeof(Collider), typeof(BoxCollider) },
        { typeof(Graphic), typeof(Image) }, { typeof(MaskableGraphic), typeof(Image) }, { typeof(Selectable), typeof(Button) },
        { typeof(Behaviour), typeof(Animator) }, { typeof(Component), typeof(RectTransform) },
    };

    /// <summary>Fills the null serialized fields of an object: engine objects get fresh children or blank
    /// assets, arrays and lists start empty, serializable classes new, strings empty.</summary>
    static void Fill(object target, GameObject owner = null, int depth = 0, bool prefabMode = false)
    {
        if (owner == null && target is Component comp && !prefabMode) owner = comp.gameObject;
        for (Type t = target.GetType(); t != null && t.Assembly != typeof(UnityEngine.Object).Assembly && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!Serialized(f)) continue;
                object value = f.GetValue(target);
                if (value != null && !(value is UnityEngine.Object) && f.FieldType.IsClass && f.FieldType.Assembly == typeof(GameLogic).Assembly && depth < 4)
                    Fill(value, owner, depth + 1, prefabMode);
                if (value is UnityEngine.Object o ? o != null : value != null) continue;
                object made = Make(f.FieldType, f.Name, owner, depth, prefabMode);
                if (made != null) f.SetValue(target, made);
            }
    }

    static object Make(Type type, string name, GameObject owner, int depth, bool prefabMode)
    {
        if (prefabMode && typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameLogic).Assembly)
            return Prefab(name).AddComponentFilled(type);
        if (type == typeof(AudioGroup))
        {
            var group = Asset<AudioGroup>(name);
            group.clipList = new[] { new AudioClip { name = name } };
            return group;
        }
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type == typeof(GameObject)) return owner == null ? null : Obj(name, name.EndsWith("Template") ? prefabs : owner.transform, true);
        if (typeof(Component).IsAssignableFrom(type))
        {
            bool own = type.Assembly == typeof(GameLogic).Assembly;
            if (owner == null || own && (depth >= 3 || NotFilled.Any(t => t.IsAssignableFrom(type)))) return null;
            if (concrete.TryGetValue(type, out Type real)) type = real;
            if (type.IsAbstract) return null;
            GameObject child = Obj(name, owner.transform, true);
            // What the game instantiates (effects, flying coins, templates) is a prefab, not a scene object.
            if (typeof(GameEffect).IsAssignableFrom(type) || type == typeof(CurrencyParticle) || name.EndsWith("Template"))
                child.transform.SetParent(prefabs, false);
            if (typeof(Transform).IsAssignableFrom(type)) return child.transform;
            Component c = child.AddComponent(type);
            if (c is GameSound gs) gs.source = child.AddComponent<AudioSource>();
            if (c is Selectable) child.AddComponent<Animator>();
            if (c is Image && name.IndexOf("button", StringComparison.OrdinalIgnoreCase) >= 0) child.AddComponent<Button>();
            if (c is Button) child.AddComponent<Image>();
            if (c is LocalizedText) child.AddComponent<Text>();
            if (own) Fill(c, child, depth + 1);
            return c;
        }
        if (typeof(UnityEngine.Object).IsAssignableFrom(type))
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract || type.Assembly != typeof(UnityEngine.Object).Assembly) return null;
            var blank = (UnityEngine.Object)Activator.CreateInstance(type);
            blank.name = name;
            return blank;
        }
        if (!type.IsValueType && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && depth < 4 && !typeof(Delegate).IsAssignableFrom(type))
        {
            object made = Activator.CreateInstance(type);
            Fill(made, owner, depth + 1, prefabMode);
            return made;
        }
        return null;
    }
}
