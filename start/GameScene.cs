using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as Unity would load it: the objects, their components and the
/// references between them. Blank placeholder sprites and materials stand in for the art.
/// </summary>
public class GameScene
{
    /// <summary>
    /// The default build identifier, and the value SecurityManager is always given, whatever
    /// identifier the constructor receives; passing another identifier makes the two differ.
    /// </summary>
    public const string Identifier = "com.example.rocketgame";

    public GameObject scripts;
    public UImanager ui;
    public RateUs rateUs;
    public GameObject skinsPanel;
    /// <summary>
    /// Filled by Cell in call order, so a cell's index equals its id; Program's "skin N" relies on
    /// this, and SkyManager gets this same list, not a copy.
    /// </summary>
    public List<SkinGridItem> skins = new List<SkinGridItem>();

    /// <summary>
    /// A fresh scene, run as a build that carries the given identifier; the game's own is
    /// com.example.rocketgame. Its first frame is left to the caller.
    /// </summary>
    public GameScene(string identifier = Identifier)
    {
        // Must run before any object is made, since each new GameObject registers itself with
        // Engine; without it a second scene would keep the first one's objects and behaviours.
        Engine.Reset();
        Application.identifier = identifier;

        // Made before Scripts, so on the first frame its Start runs ahead of every component on
        // Scripts.
        SecurityManager security = new GameObject("SecurityManager").AddComponent<SecurityManager>();
        new GameObject("Main Camera").AddComponent<Camera>();

        scripts = new GameObject("Scripts");
        security.scriptsGameObject = scripts;
        security.appIdentifier = Identifier;
        // The order of these AddComponent calls is the order of their Start and Update calls on
        // each frame.
        GameManager game = scripts.AddComponent<GameManager>();
        ui = scripts.AddComponent<UImanager>();
        // Added before MissionValueHolder, whose Start reads SkyManager.instance, set in SkyManager.Start.
        SkyManager sky = scripts.AddComponent<SkyManager>();
        scripts.AddComponent<MissionValueHolder>();
        rateUs = scripts.AddComponent<RateUs>();
        scripts.AddComponent<adController>().rewardedAdReady = true;

        PlayerController player = Make<PlayerController>("Player");
        player.radius = 0.25f;
        player.gameObject.AddComponent<SpriteRenderer>();
        // Created inactive, so Engine records no trail points for it until something activates it.
        player.longTrail = Make<TrailRenderer>("LongTrail", player.gameObject, false);
        player.longTrail.time = 2f;
        // GameManager and SkyManager share one player instance.
        game.player = sky.player = player;

        RocketController rocket = Make<RocketController>("Rocket");
        rocket.radius = 0.2f;
        rocket.gameObject.AddComponent<SpriteRenderer>().sprite = Art("rocket");
        rocket.bonusText = Make<TextMeshPro>("BonusText", rocket.gameObject, false);
        rocket.bonusText.fontSize = 4f;
        // The rocket, its BonusText child included, is taken out of the frames and the screen, so
        // it only serves as the template GameManager copies; its Awake already ran when it was
        // added.
        game.rocketPrefab = rocket.gameObject;
        Engine.MakeAsset(rocket.gameObject);

        // Each layer is a MeshRenderer on its own object, "Sky bg0" and so on, drawing the
        // material; SkyManager gets the material, so changes it makes to colour or offset show on
        // screen.
        sky.bg0 = Layer("bg0");
        sky.bg1 = Layer("bg1");
        sky.bg2 = Layer("bg2");
        sky.normalColors = new List<Color> { new Color(0.53f, 0.81f, 0.92f), new Color(0.9f, 0.95f, 1f), new Color(0.8f, 0.9f, 1f), new Color(1f, 1f, 1f) };
        sky.powerColors = new List<Color> { new Color(0.3f, 0.05f, 0.2f), new Color(1f, 0.4f, 0.2f), new Color(1f, 0.6f, 0.1f), new Color(1f, 0.85f, 0f) };
        sky.nowmalSprite = Art("plane");
        sky.powerSprite = Art("plane-power");

        game.feverCircleBg = Make<Image>("FeverCircleBg");
        game.feverCircleBg.sprite = Art("fever-circle-bg");
        game.feverCircleFg = Make<Image>("FeverCircleFg");
        game.feverCircleFg.sprite = Art("fever-circle");

        ui.leaderboardButton = Make<Image>("LeaderboardButton");
        ui.startGameButton = Make<Image>("StartButton");
        ui.skinsButton = Make<Image>("SkinsButton");
        ui.skinsButton.sprite = Art("skins");
        ui.homeSprite = Art("home");
        ui.leaderboardSprite = Art("leaderboard");
        // One Sprite object goes to both fields, so the start button begins by showing the play
        // sprite.
        ui.playSprite = ui.startGameButton.sprite = Art("play");
        ui.restartSprite = Art("restart");
        ui.crossIcon = Make<Image>("CrossIcon").gameObject;
        ui.crossIcon.GetComponent<Image>().sprite = Art("cross");
        ui.inGameScoreTxt = Label("InGameScore", "0");
        ui.endGameScoreTitle = Label("ScoreTitle", "SCORE");
        ui.endGameScoreText = Label("Score", "");
        ui.endGameBestScorePanel = Make<Image>("BestScorePanel").gameObject;
        ui.endGameBestScoreTitle = Label("BestScoreTitle", "BEST");
        ui.endGameBestScoreText = Label("BestScore", "");
        ui.feverText = Label("FeverText", "FEVER").gameObject;
        ui.feverValue = Label("FeverValue", "");
        ui.expoAnimations = new List<Animator>();
        ui.expoAnimationsFever = new List<Animator>();
        // Four of each, named Explosion0 to Explosion3 and FeverExplosion0 to FeverExplosion3.
        for (int i = 0; i < 4; i++)
        {
            ui.expoAnimations.Add(Make<Animator>("Explosion" + i));
            ui.expoAnimationsFever.Add(Make<Animator>("FeverExplosion" + i));
        }
        // Starts hidden; the fill image is its child, so it appears only with the panel, and
        // Program's continue and decline taps act only while the panel is shown.
        ui.secondChancePanel = Label("SecondChancePanel", "CONTINUE?", null, false).gameObject;
        ui.secondChanceFillImage = Make<Image>("SecondChanceFill", ui.secondChancePanel);
        ui.secondChanceFillImage.sprite = Art("countdown");

        // Both pop-ups start hidden and sit at the root, not under the skins panel, so they show
        // regardless of it.
        ui.missionPopUp = Make<Image>("MissionPopUp", null, false).gameObject;
        ui.planeImage = Make<Image>("MissionPlane", ui.missionPopUp);
        ui.percentImage = Make<Image>("MissionFill", ui.missionPopUp);
        ui.missionTxt = Label("MissionText", "", ui.missionPopUp);
        ui.percentTxt = Label("MissionPercent", "", ui.missionPopUp);
        ui.unlockedPopUp = Make<Image>("UnlockedPopUp", null, false).gameObject;
        ui.unlockedPlane = Make<Image>("UnlockedPlane", ui.unlockedPopUp);
        ui.unlockedMissiomTxt = Label("UnlockedMissionText", "", ui.unlockedPopUp);
        ui.unlem = Label("Unlem", "!", null, false).gameObject;

        // The panel and both pop-ups start hidden, so a pop-up is on screen only when it and the
        // panel are both activated.
        rateUs.RateUsPanel = Make<Image>("RateUsPanel", null, false).gameObject;
        // The out parameters write straight into RateUs's text fields.
        rateUs.androidPopUp = RatePopUp("Android", rateUs.RateUsPanel, out rateUs.androidTitle, out rateUs.androidBody, out rateUs.androidYes, out rateUs.androidNo, out rateUs.androidLater);
        rateUs.iosPopUp = RatePopUp("Ios", rateUs.RateUsPanel, out rateUs.iosTitle, out rateUs.iosBody, out rateUs.iosYes, out rateUs.iosNo, out rateUs.iosLater);

        // Skin 0 is free; each other cell has a mission that a round can reach.
        skinsPanel = Make<Image>("SkinsPanel", null, false).gameObject;
        // Calls run in id order, 0 to 5, which keeps each cell's list index equal to its id.
        Cell(0, MissionType.SCORE, 0);
        Cell(1, MissionType.SCORE, 30);
        Cell(2, MissionType.SURVIVE_TIME, 30);
        Cell(3, MissionType.COLLIDE_MISSILE_COUNT_IN_A_GAME, 4);
        Cell(4, MissionType.TRIGGERED_FEVER_COUNT_IN_A_GAME, 1);
        Cell(5, MissionType.PLAY_CONSECUTIVE_DAY, 2);
        sky.skins = skins;
    }

    /// <summary>The skins button: UImanager's handler, then the panel opens, as the button's scene wiring does.</summary>
    public void OpenSkins()
    {
        // The handler runs while the panel is still hidden, as the wiring does.
        ui.skinsButtonClicked();
        skinsPanel.SetActive(true);
    }

    /// <summary>The close button of the open mission, unlocked or skins panel, in that order.</summary>
    public void Close()
    {
        // Only one panel closes per call: with the mission pop-up and skins panel both open, the
        // first call hides the pop-up and a second hides the panel.
        if (ui.missionPopUp.activeSelf)
            ui.missionPopUp.SetActive(false);
        else if (ui.unlockedPopUp.activeSelf)
            ui.unlockedPopUp.SetActive(false);
        else
            skinsPanel.SetActive(false);
    }

    /// <summary>
    /// For example, Cell(3, COLLIDE_MISSILE_COUNT_IN_A_GAME, 4) makes "Skin3" under SkinsPanel with
    /// sprites "skin3" and "skin3-power", plus hidden-by-parent Lock and Thick children.
    /// </summary>
    void Cell(int id, MissionType missionType, int unlockValue)
    {
        SkinGridItem cell = Make<SkinGridItem>("Skin" + id, skinsPanel);
        cell.id = id;
        cell.missionType = missionType;
        cell.unlockValue = unlockValue;
        cell.skin = new Skin { ucak1 = Art("skin" + id), ucak2 = Art("skin" + id + "-power") };
        // The cell's own image shows ucak1, the same Sprite object the Skin holds.
        cell.gameObject.AddComponent<Image>().sprite = cell.skin.ucak1;
        cell.lockSprite = Make<Image>("Lock", cell.gameObject).gameObject;
        cell.lockSprite.GetComponent<Image>().sprite = Art("lock");
        cell.thick = Make<Image>("Thick", cell.gameObject).gameObject;
        cell.thick.GetComponent<Image>().sprite = Art("selected");
        skins.Add(cell);
    }

    /// <summary>
    /// The active flag is set before the component is added; a null parent leaves the object at the
    /// root.
    /// </summary>
    static T Make<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.SetActive(active);
        return go.AddComponent<T>();
    }

    static Text Label(string name, string text, GameObject parent = null, bool active = true)
    {
        Text label = Make<Text>(name, parent, active);
        label.text = text;
        return label;
    }

    /// <summary>
    /// For "Android" this makes AndroidPopUp, hidden, with empty texts AndroidTitle, AndroidBody,
    /// AndroidYes, AndroidNo and AndroidLater.
    /// </summary>
    static GameObject RatePopUp(string platform, GameObject panel, out Text title, out Text body, out Text yes, out Text no, out Text later)
    {
        GameObject popUp = Make<Image>(platform + "PopUp", panel, false).gameObject;
        title = Label(platform + "Title", "", popUp);
        body = Label(platform + "Body", "", popUp);
        yes = Label(platform + "Yes", "", popUp);
        no = Label(platform + "No", "", popUp);
        later = Label(platform + "Later", "", popUp);
        return popUp;
    }

    static Material Layer(string name)
    {
        var material = new Material { name = name };
        Make<MeshRenderer>("Sky " + name).sharedMaterial = material;
        return material;
    }

    /// <summary>
    /// Each call returns a new Sprite, so two calls with the same name give different objects that
    /// share only the name.
    /// </summary>
    static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }
}
