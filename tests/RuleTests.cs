/*
 * Checks the single rules that the jobs rest on: turn rate, the spike schedule read back from log,
 * spawn distance, fever charge and drain, the segment-distance helper, best-only records, the day
 * streak, whole-id skin matching, the rating-prompt count and the limits on the second chance.
 * Most tests launch through SceneTest, so they start from a deleted prefs file with Random seeded
 * to 1.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : SceneTest
{
    [Fact]
    public void Turning_TakesTheShortWayRound_AtMostTurnRateDegreesASecond()
    {
        Launch();
        Type("start");
        // The target lies past 180 degrees, so the short turn goes down through 360. One frame at
        // 750 degrees a second turns 12.5 degrees, giving 347.5.
        player._direction = new Vector3(1f, -0.2f).normalized;
        Engine.Frame(Program.FrameLength);
        Assert.Equal(360f - 750f / 60f, player.ForwardAngle, 2);
    }

    /// <summary>
    /// Reads the index-th "Difficult Time Points" line in log and returns its space-separated
    /// second marks as integers.
    /// </summary>
    int[] Schedule(int index)
    {
        Match match = Regex.Matches(log.ToString(), "Difficult Time Points : ([0-9 ]+)")[index];
        return match.Groups[1].Value.Trim().Split(' ').Select(int.Parse).ToArray();
    }

    [Fact]
    public void Spikes_Start10To14SecondsIn_Come7To21SecondsApart_AndAreRenewedWhenUsedUp()
    {
        Launch();
        Type("start");
        // The first spike comes 10 to 14 s in, and each later one 7 to 21 s after the one before.
        int[] first = Schedule(0);
        Assert.InRange(first[0], 10, 14);
        for (int i = 1; i < first.Length; i++)
            Assert.InRange(first[i] - first[i - 1], 7, 21);

        // Frames run until a second schedule is logged, for up to first[9] + 1 seconds, with
        // rockets cleared each frame so that no hit ends the round. first[9], the tenth mark, is
        // taken as the last.
        FramesUntil(() => Regex.Matches(log.ToString(), "Difficult Time Points").Count == 2, first[9] + 1, ClearRockets);
        var spikes = Regex.Matches(log.ToString(), "Generation Hard Rockets at Time : ([0-9]+)").Select(m => int.Parse(m.Groups[1].Value));
        // Every logged spike time must equal the first schedule, and the renewed schedule must
        // start 10 to 14 s after its last mark.
        Assert.Equal(first, spikes);
        Assert.InRange(Schedule(1)[0] - first[9], 10, 14);
    }

    [Fact]
    public void Rockets_SpawnFartherWithMoreThanThree_ButNearAgainInFever()
    {
        Launch();
        Type("start");
        WaitForRockets(4);
        // With four rockets already alive, the fifth spawns 6 to 12 units off on each axis.
        FramesUntil(() => game.rockets.Count == 5, 2f, HoldRocketsAway);
        Vector3 offset = game.rockets[4].transform.position - player.transform.position;
        Assert.InRange(System.Math.Abs(offset.x), 6f, 12f);
        Assert.InRange(System.Math.Abs(offset.y), 6f, 12f);

        // Once a fever starts, the next rocket spawns 3 to 6 units off again.
        FramesUntil(() => game.triggered_fever_count_in_game == 1, 4f, NearMiss);
        int count = game.rockets.Count;
        FramesUntil(() => game.rockets.Count > count, 1f, NearMiss);
        offset = game.rockets[count].transform.position - player.transform.position;
        Assert.InRange(System.Math.Abs(offset.x), 3f, 6f);
        Assert.InRange(System.Math.Abs(offset.y), 3f, 6f);
    }

    [Fact]
    public void TheFeverCharge_CountsOneNearRocketAFrame_AndDrainsAtTheSameRate()
    {
        Launch();
        Type("start");
        WaitForRockets(2);
        // For 60 frames, two rockets sit 1 unit on either side of the plane.
        for (int frame = 0; frame < 60; frame++)
        {
            NearMiss();
            game.rockets[1].transform.position = player.transform.position + new Vector3(-1f, 0f);
            Engine.Frame(Program.FrameLength);
        }
        // A fill of 0.5/1.2 ≈ 0.42, the value the test's name gives for one near rocket a frame,
        // shows that the second rocket adds nothing.
        Assert.Equal(0.5f / 1.2f, game.feverCircleFg.fillAmount, 2);
        // With the rockets held away, the circle hides after 58 to 62 frames, which is the same
        // rate as the charge.
        int frames = FramesUntil(() => !game.feverCircleFg.gameObject.activeSelf, 2f, HoldRocketsAway);
        Assert.InRange(frames, 58, 62);
    }

    [Fact]
    public void DistanceToFiniteLine_IsTheDistanceToTheSegment_ClampedToItsEnds()
    {
        Vector3 start = new Vector3(0f, 0f), end = new Vector3(2f, 0f);
        // On the segment from (0,0) to (2,0), (1,1) projects inside it, at distance 1. (5,4) lies
        // past the end, with legs 3 and 4, giving 5. (-3,4) lies before the start, also giving 5.
        Assert.Equal(1f, GameManager.DistanceToFiniteLine(start, end, new Vector3(1f, 1f)), 4);
        Assert.Equal(5f, GameManager.DistanceToFiniteLine(start, end, new Vector3(5f, 4f)), 4);
        Assert.Equal(5f, GameManager.DistanceToFiniteLine(start, end, new Vector3(-3f, 4f)), 4);
    }

    [Fact]
    public void TheMissionRecords_KeepOnlyPersonalBests()
    {
        Launch();
        MissionValueHolder records = MissionValueHolder.instance;
        // Each record is set high and then lower, and all four keep the higher value.
        records.ScoreInOneGame = 30;
        records.ScoreInOneGame = 10;
        records.Survive_Time = 30;
        records.Survive_Time = 10;
        records.Collided_Missile_Count_In_A_Game = 6;
        records.Collided_Missile_Count_In_A_Game = 2;
        records.Triggered_Fever_Count_In_A_Game = 3;
        records.Triggered_Fever_Count_In_A_Game = 1;
        Assert.Equal((30, 30, 6, 3), (records.ScoreInOneGame, records.Survive_Time, records.Collided_Missile_Count_In_A_Game, records.Triggered_Fever_Count_In_A_Game));
    }

    [Theory]
    [InlineData(0, 3)]   // the same day: unchanged
    [InlineData(-3, 1)]  // after a gap
    [InlineData(2, 1)]   // the clock set back
    public void TheDayStreak_StaysOnTheSameDay_AndRestartsAfterAGapOrAClockSetBack(int lastLaunchInDays, int streak)
    {
        // A streak of 3, with the last launch shifted by the given days: the same day keeps 3,
        // while three days back or two days ahead resets the streak to 1.
        PlayerPrefs.SetInt("Played_Consecutive_Day", 3);
        PlayerPrefs.SetString("LastEnteredDay", System.DateTime.Now.AddDays(lastLaunchInDays).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Launch();
        Assert.Equal(streak, MissionValueHolder.instance.Played_Consecutive_Day);
    }

    [Fact]
    public void TheUnlockedSkins_MatchWholeIds()
    {
        // The list holds ids 0 and 11. Skin 1 must stay locked even though "1" occurs inside "11".
        PlayerPrefs.SetString("unlockedSkinIds", "_0_11_");
        Launch();
        Assert.False(scene.skins[0].lockSprite.activeSelf);
        Assert.True(scene.skins[1].lockSprite.activeSelf);
    }

    [Fact]
    public void TheRatingPrompt_WaitsForTheThirdLaunch_AndANoEndsIt()
    {
        // Across four launches from fresh prefs, only the third shows the prompt. Answering -1
        // there ends it, so the fourth shows none and no URL is opened.
        for (int launch = 1; launch <= 4; launch++)
        {
            Launch();
            PlayRoundToTheEnd();
            Assert.Equal(launch == 3, scene.rateUs.RateUsPanel.activeSelf);
            if (launch == 3)
                Type("rate -1");
        }
        Assert.DoesNotContain("Open URL", log.ToString());
    }

    [Fact]
    public void TheSecondChance_IsOfferedOnceARound_TimesOutToTheEndScreen_AndNeedsARewardedAd()
    {
        Launch();
        Type("start");
        HitThePlane();
        Type("continue");
        // After one continue, a second hit in the same round goes straight to the end screen.
        HitThePlane();
        Assert.False(scene.ui.secondChancePanel.activeSelf);
        Assert.True(scene.ui.endGameScoreText.gameObject.activeSelf);

        Type("start");
        HitThePlane();
        Assert.True(scene.ui.secondChancePanel.activeSelf);
        // In a new round, 5.1 s with no answer times the offer out to the end screen. By then, two
        // interstitials have been logged.
        Type("wait 5.1");
        Assert.False(scene.ui.secondChancePanel.activeSelf);
        Assert.True(scene.ui.endGameScoreText.gameObject.activeSelf);
        Assert.Equal(2, Regex.Matches(log.ToString(), "Interstitial ad shown").Count);

        // With no rewarded ad ready, isIncentivizedAvailable returns false, so a hit ends the
        // round with no offer.
        adController.current.rewardedAdReady = false;
        Type("start");
        HitThePlane();
        Assert.False(scene.ui.secondChancePanel.activeSelf);
        Assert.True(scene.ui.endGameScoreText.gameObject.activeSelf);
    }
}
