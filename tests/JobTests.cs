/*
 * Plays the game end to end through SceneTest, one test per job. Most tests call Launch, feed
 * typed commands through Type, advance time with Engine.Frame or FramesUntil, and then read
 * GameManager, the player, the UI and the saved records. Helpers such as HoldRocketsAway,
 * NearMiss, CollideTwoRockets and HitThePlane set rocket positions before a frame runs, so that
 * frame's steering and collisions see the staged layout. The SceneTest constructor deletes the
 * prefs file and seeds Random with 1, so the asserted ranges rest on that seed. A second Launch in
 * the same test keeps the prefs saved so far.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, played from the start.</summary>
public class JobTests : SceneTest
{
    [Fact]
    public void Launch_ShowsTheMenuWithTheSkyAndPlaneDrifting_AndAWrongIdentifierQuits()
    {
        Launch();
        // Baselines are taken after the first frame. A second on the menu must raise both the
        // plane and the sky offset, which shows the menu animates before any start.
        float planeY = player.transform.position.y;
        float skyY = SkyManager.instance.bg2.mainTextureOffset.y;
        Type("wait 1");
        Assert.Equal(GameStates.MainMenu, game.gameState);
        Assert.True(scene.ui.startGameButton.gameObject.activeSelf && scene.ui.leaderboardButton.gameObject.activeSelf && scene.ui.skinsButton.gameObject.activeSelf);
        Assert.True(player.transform.position.y > planeY);
        Assert.True(SkyManager.instance.bg2.mainTextureOffset.y > skyY);
        Assert.False(Application.quitting);

        // A launch under another identifier must set Application.quitting. After that, the sky
        // offset stays unchanged across a frame.
        Launch("com.example.repackaged");
        Assert.True(Application.quitting);
        skyY = SkyManager.instance.bg2.mainTextureOffset.y;
        Engine.Frame(Program.FrameLength);
        Assert.Equal(skyY, SkyManager.instance.bg2.mainTextureOffset.y);
    }

    [Fact]
    public void Start_ShowsScoreZero_HidesTheButtons_AndLogsTheSpikes()
    {
        Launch();
        Type("start");
        Assert.Equal(GameStates.InGame, game.gameState);
        Assert.True(scene.ui.inGameScoreTxt.gameObject.activeSelf);
        Assert.Equal("0", scene.ui.inGameScoreTxt.text);
        Assert.False(scene.ui.startGameButton.gameObject.activeSelf || scene.ui.leaderboardButton.gameObject.activeSelf || scene.ui.skinsButton.gameObject.activeSelf);
        // SceneTest redirects the console into log, so this header line shows that the spike
        // schedule was drawn when the round started.
        Assert.Contains("Difficult Time Points", log.ToString());
    }

    [Fact]
    public void Dragging_TurnsAndMovesThePlane_AndAPressWithNoDragKeepsTheHeading()
    {
        Launch();
        // Press at (500, 500) and drag 200 pixels right. Half a second later the plane heads near
        // 270 degrees, and the x check below shows that this angle points along +x.
        Type("start", "press 500 500", "wait 0.05", "move 700 500", "wait 0.5");
        Assert.InRange(player.ForwardAngle, 265f, 275f);
        float x = player.transform.position.x;
        // A press with no drag must keep the heading. Moving more than 0.8 units in 0.3 s means a
        // speed above about 2.7 units a second.
        Type("release", "press 100 100", "wait 0.3");
        Assert.InRange(player.ForwardAngle, 265f, 275f);
        Assert.True(player.transform.position.x > x + 0.8f);
    }

    [Fact]
    public void Rockets_SpawnNearby_HomeIn_SpeedUpBehindThePlane_AndSpikesBringMore()
    {
        Launch();
        Type("start");
        // The first rocket spawns 3 to 6 units from the plane on each axis.
        FramesUntil(() => game.rockets.Count == 1);
        Vector3 offset = game.rockets[0].transform.position - player.transform.position;
        Assert.InRange(System.Math.Abs(offset.x), 3f, 6f);
        Assert.InRange(System.Math.Abs(offset.y), 3f, 6f);

        WaitForRockets(2);
        RocketController beside = game.rockets[0], behind = game.rockets[1];
        // One rocket is placed 3 units right of the plane and one 3 units below it. Copying the
        // plane's direction into the lower one means it starts already heading the plane's way, so
        // closing from 3 to under 2.9 units shows it sped up.
        beside.transform.position = player.transform.position + new Vector3(3f, 0f);
        behind.transform.position = player.transform.position + new Vector3(0f, -3f);
        behind._direction = player.direction;
        Type("wait 1");
        // Beside the plane flying up, the rocket turns left toward it; behind it, heading its way, it gains on it.
        Assert.InRange(beside.ForwardAngle, 10f, 180f);
        Assert.True((player.transform.position - behind.transform.position).magnitude < 2.9f);

        // Rockets are cleared every frame until a spike is logged, so the count right after holds
        // only what the spike spawned: one fast rocket or three.
        FramesUntil(() => log.ToString().Contains("Generation Hard Rockets"), 15f, ClearRockets);
        if (game.rockets.Count == 1)
        {
            Vector3 before = game.rockets[0].transform.position;
            Engine.Frame(Program.FrameLength);
            // A fast rocket starts at 5 to 7, and no lower than the 1.5 times the plane's speed that it is capped at.
            Assert.True((game.rockets[0].transform.position - before).magnitude > 4.4f / 60f);
        }
        else
            Assert.Equal(3, game.rockets.Count);
    }

    [Fact]
    public void RocketsThatHitEachOther_Explode_AndScoreEight()
    {
        Launch();
        Type("start");
        CollideTwoRockets();
        // Two rockets overlapping off the plane both go and give 8 points. The score, the in-game
        // text and the saved best all read 8, and the screen lists a "+8" bonus text and an
        // explosion.
        Assert.Empty(game.rockets);
        Assert.Equal(8, game.score);
        Assert.Equal("8", scene.ui.inGameScoreTxt.text);
        Assert.Equal(8, Items.bestScore);
        Assert.Contains("BonusText", Engine.Screen());
        Assert.Contains("text \"+8\"", Engine.Screen());
        Assert.Contains("Explosion0", Engine.Screen());
    }

    [Fact]
    public void AnOnScreenRocket_BlinksInItsLastThreeSeconds_ThenGoesWithThreeOrFourPoints()
    {
        Launch();
        Type("start");
        WaitForRockets(1);
        RocketController rocket = game.rockets[0];
        SpriteRenderer sprite = rocket.GetComponent<SpriteRenderer>();
        // frame counts the frames in which the rocket is pinned 4 units right of the plane while
        // the others are held away. firstHidden records the first frame its sprite is disabled.
        int frame = 0, firstHidden = -1;
        int frames = FramesUntil(() => rocket.willDieSoon, 12f, () =>
        {
            HoldRocketsAway();
            rocket.transform.position = player.transform.position + new Vector3(4f, 0f);
            if (firstHidden < 0 && !sprite.enabled)
                firstHidden = frame;
            frame++;
        });
        // At 60 frames a second, the rocket must be flagged willDieSoon between frame 588 and
        // frame 612, about ten seconds on screen.
        Assert.InRange(frames / 60f, 9.8f, 10.2f);
        // The sprite first blinks off between 7 s and 9.8 s, inside the last three seconds.
        Assert.InRange(firstHidden / 60f, 7f, 9.8f);
        Assert.InRange(game.score, 3, 4);
        Assert.Equal("+" + game.score, rocket.bonusText.text);
    }

    [Fact]
    public void NearMisses_FillTheFeverCircle_ThenFeverShakesColoursScoresOnTheTrailAndEnds()
    {
        Launch();
        Type("start");
        WaitForRockets(1);
        // A rocket held 1 unit beside the plane every frame fills the fever circle. The test stops
        // once the fill is between 0.5 and 0.6, while the circle is still showing.
        FramesUntil(() => game.feverCircleFg.fillAmount > 0.5f && game.feverCircleFg.fillAmount < 0.6f, 2f, NearMiss);
        Assert.True(game.feverCircleFg.gameObject.activeSelf);
        // Up to two more seconds of near misses trigger the first fever of the round.
        FramesUntil(() => game.triggered_fever_count_in_game == 1, 2f, NearMiss);

        // In fever the background takes the first power colour, the plane uses its skin's power
        // sprite and the long trail shows. After one frame the camera's x tilt is no longer zero.
        Assert.Equal(SkyManager.instance.powerColors[0], Camera.main.backgroundColor);
        Assert.Equal("skin0-power", player.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(player.longTrail.gameObject.activeSelf);
        Engine.Frame(Program.FrameLength);
        Assert.NotEqual(0f, Camera.main.transform.localEulerAngles.x);

        // Half a second on, the trail is more than a unit long: a rocket flying along it dies there.
        for (int frame = 0; frame < 30; frame++)
        {
            HoldRocketsAway();
            Engine.Frame(Program.FrameLength);
        }
        RocketController onTrail = game.rockets[0];
        // A rocket 1 unit behind the plane, flying its way, lies on the trail. In one frame it is
        // marked to die and adds 5 to 7 points.
        onTrail.transform.position = player.transform.position + new Vector3(0f, -1f);
        onTrail._direction = player.direction;
        int score = game.score;
        Engine.Frame(Program.FrameLength);
        Assert.True(onTrail.willDieSoon);
        Assert.InRange(game.score - score, 5, 7);
        // The fever label reads x1, and no rocket-to-rocket collision is counted, so the points
        // came from the trail.
        Assert.Equal("x1", scene.ui.feverValue.text);
        Assert.Equal(0, game.collided_missile_count_in_game);

        // Rockets that reach the plane in fever don't end the round; after 7 s the fever ends.
        FramesUntil(() => !player.longTrail.gameObject.activeSelf, 7f);
        Assert.Equal(GameStates.InGame, game.gameState);
        // When the fever ends, no rocket is left on screen, and the colour and sprite return to
        // the normal ones.
        Assert.DoesNotContain(game.rockets, r => r.inScreen);
        Assert.Equal(SkyManager.instance.normalColors[0], Camera.main.backgroundColor);
        Assert.Equal("skin0", player.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void AHit_EndsTheRound_AndOffersASecondChanceWithAFiveSecondCountdown()
    {
        Launch();
        Type("start");
        WaitForRockets(2);
        HitThePlane();
        // A hit sets EndGame, removes every rocket, places the first explosion animation on the
        // plane and opens the second-chance panel.
        Assert.Equal(GameStates.EndGame, game.gameState);
        Assert.Empty(game.rockets);
        Assert.Equal(player.transform.position, scene.ui.expoAnimations[0].transform.position);
        Assert.True(scene.ui.secondChancePanel.activeSelf);
        Type("wait 2");
        // After 2 s of the 5 s countdown, the fill is near 3/5 = 0.4, so it runs down from full.
        // The end score stays hidden while the offer is open.
        Assert.InRange(scene.ui.secondChanceFillImage.fillAmount, 0.38f, 0.42f);
        Assert.False(scene.ui.endGameScoreText.gameObject.activeSelf);
    }

    [Fact]
    public void TheSecondChance_ContinuesTheRoundWithItsScore_OrWhenDeclinedEndsItWithAnAd()
    {
        Launch();
        Type("start");
        // Scoring 8 before the hit shows that continuing keeps the score: half a second later it
        // still reads 8.
        CollideTwoRockets();
        HitThePlane();
        Type("continue");
        Assert.Equal(GameStates.InGame, game.gameState);
        Assert.False(scene.ui.secondChancePanel.activeSelf);
        Type("wait 0.5");
        Assert.Equal(8, game.score);
        Assert.Equal("8", scene.ui.inGameScoreTxt.text);

        // In a new round, declining instead closes the panel, shows the end score and logs the
        // interstitial from adController.
        Type("start");
        HitThePlane();
        Type("decline");
        Assert.False(scene.ui.secondChancePanel.activeSelf);
        Assert.True(scene.ui.endGameScoreText.gameObject.activeSelf);
        Assert.Contains("Interstitial ad shown", log.ToString());
    }

    [Fact]
    public void TheEndScreen_ShowsTheScores_SavesTheRecords_AndUnlocksASkinWithItsPopup()
    {
        Launch();
        Type("start");
        // Two collisions take out 4 rockets for 16 points. Declining saves 16 as both the score
        // and the best, and 4 as the collision record.
        CollideTwoRockets();
        CollideTwoRockets();
        HitThePlane();
        Type("decline");
        Assert.Equal("16", scene.ui.endGameScoreText.text);
        Assert.Equal("16", scene.ui.endGameBestScoreText.text);
        Assert.Equal(16, MissionValueHolder.instance.ScoreInOneGame);
        Assert.Equal(4, MissionValueHolder.instance.Collided_Missile_Count_In_A_Game);
        // The collision record unlocks skin 3, whose id joins the underscore-separated list. Its
        // popup names the mission, and skin 1 stays locked.
        Assert.Equal("_0_3_", SkyManager.instance.unlockedSkinIds);
        Assert.False(scene.skins[3].lockSprite.activeSelf);
        Assert.True(scene.ui.unlockedPopUp.activeSelf);
        Assert.Equal("Collide 4 missiles in a row", scene.ui.unlockedMissiomTxt.text);
        Assert.True(scene.skins[1].lockSprite.activeSelf);
    }

    [Fact]
    public void Home_FromTheEndScreenOnly_BringsBackTheMenu()
    {
        Launch();
        Type("start", "wait 0.5");
        // The leaderboard button pressed during play must leave the state InGame.
        scene.ui.leaderboardButtonClicked();
        Assert.Equal(GameStates.InGame, game.gameState);

        HitThePlane();
        // Home from the end screen restores the menu buttons' sprites and hides both end-score
        // panels.
        Type("decline", "home");
        Assert.Equal(GameStates.MainMenu, game.gameState);
        Assert.Equal("leaderboard", scene.ui.leaderboardButton.sprite.name);
        Assert.Equal("play", scene.ui.startGameButton.sprite.name);
        Assert.False(scene.ui.endGameScoreText.gameObject.activeSelf || scene.ui.endGameBestScorePanel.activeSelf);
    }

    [Fact]
    public void Skins_AnUnlockedCellIsChosenAndRestored_ALockedOneShowsItsMission()
    {
        // The saved list marks skins 0 and 2 as unlocked.
        PlayerPrefs.SetString("unlockedSkinIds", "_0_2_");
        Launch();
        Type("skins", "skin 2");
        Assert.False(scene.skins[0].thick.activeSelf);
        Assert.True(scene.skins[2].thick.activeSelf);
        Assert.Equal("skin2", player.GetComponent<SpriteRenderer>().sprite.name);

        // Skin 4 is locked, so choosing it opens its mission popup with progress 0 of 1 and an
        // empty fill.
        Type("skin 4");
        Assert.True(scene.ui.missionPopUp.activeSelf);
        Assert.Equal("Trigger 1 fever(s) in a row", scene.ui.missionTxt.text);
        Assert.Equal("0/1", scene.ui.percentTxt.text);
        Assert.Equal(0f, scene.ui.percentImage.fillAmount);

        // Relaunching without clearing the prefs restores skin 2 both as the plane's sprite and as
        // the ticked cell.
        Launch();
        Assert.Equal("skin2", player.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(scene.skins[2].thick.activeSelf);
    }

    [Fact]
    public void ALaunchTheDayAfterTheLast_AddsADayToTheStreak_AndUnlocksItsSkin()
    {
        // A last launch saved as yesterday, in invariant format, makes today the second day of the
        // streak, and that unlocks skin 5.
        PlayerPrefs.SetString("LastEnteredDay", System.DateTime.Now.AddDays(-1).ToString(CultureInfo.InvariantCulture));
        Launch();
        Assert.Equal(2, MissionValueHolder.instance.Played_Consecutive_Day);
        Assert.False(scene.skins[5].lockSprite.activeSelf);
        Assert.Equal("Play 2 consecutive days", scene.ui.unlockedMissiomTxt.text);

        // The device's region changes between two launches of the same day: the streak holds.
        CultureInfo region = CultureInfo.CurrentCulture;
        try
        {
            // Two launches on the same day under regions with different date formats must neither
            // add a day nor reset the streak.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            Launch();
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            Launch();
        }
        finally
        {
            CultureInfo.CurrentCulture = region;
        }
        Assert.Equal(2, MissionValueHolder.instance.Played_Consecutive_Day);
    }

    [Fact]
    public void TheRatingPrompt_ShowsOnceASessionFromTheThirdLaunch_UntilAnswered()
    {
        // With the count preset to 2, this launch is the third, and the prompt appears at the end
        // of the round.
        PlayerPrefs.SetInt("gameOpenCount", 2);
        Launch();
        PlayRoundToTheEnd();
        Assert.True(scene.rateUs.RateUsPanel.activeSelf && scene.rateUs.androidPopUp.activeSelf);
        Assert.Equal("Like this game?", scene.rateUs.androidTitle.text);
        // Answer 0 closes the prompt for this session only: the next round shows none, but the
        // next launch shows it again.
        Type("rate 0");
        PlayRoundToTheEnd();
        Assert.False(scene.rateUs.RateUsPanel.activeSelf);

        Launch();
        PlayRoundToTheEnd();
        Assert.True(scene.rateUs.RateUsPanel.activeSelf);
        // Answer 1 opens the store page, and the launch after that shows no prompt.
        Type("rate 1");
        Assert.Contains("Open URL: https://play.google.com/store/apps/details?id=com.example.rocketgame", log.ToString());

        Launch();
        PlayRoundToTheEnd();
        Assert.False(scene.rateUs.RateUsPanel.activeSelf);
    }

    [Fact]
    public void TheBestScore_SurvivesARestart()
    {
        Launch();
        Type("start");
        CollideTwoRockets();
        HitThePlane();
        Type("decline");

        // After a relaunch, a scoreless round shows 0, while the best score of 8 from the earlier
        // launch is kept.
        Launch();
        PlayRoundToTheEnd();
        Assert.Equal("0", scene.ui.endGameScoreText.text);
        Assert.Equal("8", scene.ui.endGameBestScoreText.text);
    }

    [Fact]
    public void Benchmark03_SpawnsYellowLabels_WithTextMeshProOrWithTextMeshAndTheFont()
    {
        // BuildBenchmark(0, 5) must put five yellow "@" labels of size 96 on screen after one
        // frame. With 1 and 3, it puts three mesh texts whose font material is white with a zero
        // offset.
        Program.BuildBenchmark(0, 5);
        Engine.Frame(Program.FrameLength);
        string[] lines = Engine.Screen().Split('\n');
        Assert.Equal(5, lines.Count(l => l.EndsWith(": text \"@\" size 96 colour #FFFF00FF")));

        Program.BuildBenchmark(1, 3);
        Engine.Frame(Program.FrameLength);
        lines = Engine.Screen().Split('\n');
        Assert.Equal(3, lines.Count(l => l.EndsWith(": mesh text \"@\" size 96 colour #FFFF00FF, material font colour #FFFFFFFF offset (0.00, 0.00)")));
    }
}
