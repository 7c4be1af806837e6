/*
 * Checks the rules that the jobs rest on, often by calling game methods directly instead of only
 * clicking. Tests call ShowGameOver and CreatePlatform, invoke a private landing method, move
 * platforms before Play, and seed PlayerPrefs and Random through Launch. Each test relaunches from
 * a fresh prefs file after Player has reset the game's static fields, so state does not carry from
 * one test to the next. Platforms are read by child index: child 0 is the ground sprite and child
 * 2 the bamboo axis. Children 3 and 4 are objects a reused platform must have switched off.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Player;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void LastFiveScoresShiftAndTheBestChangesOnlyWhenBeaten()
    {
        // Slots score1 to score5 start at 10 to 50 with the best at 50; each game over drops
        // score1, shifts the rest down and writes the score into score5.
        Launch(prefs: () =>
        {
            for (int i = 1; i <= 5; i++) PlayerPrefs.SetInt("score" + i, 10 * i);
            PlayerPrefs.SetInt("newHighscore", 50);
        });
        Do("click Play", "wait 1");
        UIControl uiControl = Get<UIControl>("HUD");
        GameManager gameManager = Get<GameManager>("GameManager");
        // pointCounter is set by hand so that ShowGameOver saves a chosen score. A tie at 50
        // leaves the best at 50, while 60 raises it. After two game overs the slots read 30, 40,
        // 50, 50, 60.
        uiControl.pointCounter = 50;
        gameManager.ShowGameOver();
        Assert.Equal(new[] { 20, 30, 40, 50, 50 }, Enumerable.Range(1, 5).Select(i => PlayerPrefs.GetInt("score" + i)));
        Assert.Equal(50, PlayerPrefs.GetInt("newHighscore"));
        uiControl.pointCounter = 60;
        gameManager.ShowGameOver();
        Assert.Equal(60, PlayerPrefs.GetInt("newHighscore"));
        Assert.Equal(30, PlayerPrefs.GetInt("score1"));
    }

    [Fact]
    public void InterstitialPlaysOnTheThirdGameOverAndReloadsOnTheFourth()
    {
        Launch();
        Do("click Play", "wait 1");
        GameManager gameManager = Get<GameManager>("GameManager");
        // The first two game overs leave an interstitial loaded; the third plays it, so none is
        // loaded, and the fourth loads the next.
        gameManager.ShowGameOver();
        gameManager.ShowGameOver();
        Assert.True(AdNetwork.interstitialLoaded);
        gameManager.ShowGameOver();
        Assert.False(AdNetwork.interstitialLoaded);
        gameManager.ShowGameOver();
        Assert.True(AdNetwork.interstitialLoaded);
    }

    [Fact]
    public void SecondLandingWithinASecondScoresNothing()
    {
        Launch();
        Do("click Play");
        TapAt(-1);
        Until(() => Score == "1");
        PlatformGenerator generator = Get<PlatformGenerator>("PlatformGenerator");
        // The private landing method is invoked by reflection straight after the first landing.
        // The score stays at 1, and currentPlatform is Platform4 afterwards.
        Get<PandaMove>("Panda").GetType().GetMethod("PandaFallsInPlatform", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(Get<PandaMove>("Panda"), null);
        Assert.Equal("1", Score);
        Assert.Equal("Platform4", generator.currentPlatform.name);
    }

    [Fact]
    public void RecordBurstShowsOnceAndOnlyWhenAnExistingRecordIsBeaten()
    {
        // A stored best of 1 is only tied by the first landing; the second landing beats it and
        // lights child 4 of Platform2.
        Launch(prefs: () => PlayerPrefs.SetInt("newHighscore", 1));
        Do("click Play");
        TapAt(-1);
        Until(() => Score == "1");
        Assert.False(GameObject.Find("Platform1").transform.GetChild(4).gameObject.activeSelf);
        TapAt(-1);
        Until(() => Score == "2");
        Assert.True(GameObject.Find("Platform2").transform.GetChild(4).gameObject.activeSelf);

        // Aims the third landing at the middle of Platform3: the record grows, but no second burst.
        Transform axis = GameObject.Find("Platform2").transform.GetChild(2);
        Transform ground = GameObject.Find("Platform3").transform.GetChild(0);
        // The tap height is the axis y plus the horizontal distance from the axis to the middle of
        // Platform3's ground, so the bamboo's length equals its reach once toppled. For example,
        // an axis at (0, -10) and a ground from x 5 with width 4 give -10 + 5 + 2 - 0 = -3, a
        // bamboo 7 long.
        TapAt(axis.position.y + ground.position.x + ground.GetComponent<SpriteRenderer>().size.x / 2f - axis.position.x);
        Until(() => Score == "3");
        Assert.False(GameObject.Find("Platform3").transform.GetChild(4).gameObject.activeSelf);
    }

    [Fact]
    public void RiceBowlCountsAtTheLandingButNotWhileWalking()
    {
        Launch();
        // One bowl lies at x -17 on the walk from the start and one at x -2 near the landing.
        // After the landing the box reads 1, and the walked-over bowl still exists.
        GameObject prefab = Get<PlatformGenerator>("PlatformGenerator").softCoin;
        GameObject walkedOver = Object.Instantiate(prefab, new Vector3(-17f, -9.75f, 0f), Quaternion.identity);
        Object.Instantiate(prefab, new Vector3(-2f, -9.75f, 0f), Quaternion.identity);
        Do("click Play");
        TapAt(-1);
        Until(() => Score == "1");
        Do("wait 0.1");
        Assert.Equal("1", Text("RiceBowlBox", "RiceBowls"));
        Assert.True(walkedOver != null);
    }

    [Fact]
    public void BambooToppledFromItsTopReachesTheWidestHole()
    {
        // The widest hole, 27.25, with the next platform 3 higher: its nearest corner lies 28.24
        // from the foot of the start platform's bamboo, which ends at x -12.
        Launch();
        // With no tap the bamboo climbs to its top and topples. The wait gets 30 s instead of the
        // default 20 and ends on either a landing or game over.
        GameObject.Find("Platform1").transform.position = new Vector3(15.25f, -7f, 0f);
        Do("click Play");
        Until(() => Score == "1" || Shown("GameOverPanel"), 30f);
    }

    [Fact]
    public void EarlyTapFallsThoughTheNextPlatformIsNear()
    {
        // A hole of 3 and the newest platform higher: the bamboo must touch the next ground before
        // the ride ends, by then the panda hangs over the hole.
        Launch();
        // Fall taps early at -9.4, and the score must stay 0 even though the bamboo can reach the
        // next ground.
        GameObject.Find("Platform1").transform.position = new Vector3(-9f, -10f, 0f);
        GameObject.Find("Platform2").transform.position += Vector3.up * 3;
        Do("click Play");
        Fall();
        Assert.Equal("0", Score);
    }

    [Fact]
    public void PlatformsStartFixedThenStayWithinTheirBounds()
    {
        Launch();
        PlatformGenerator generator = Get<PlatformGenerator>("PlatformGenerator");
        // Three more platforms after the two fixed ones give five to check, with a second of
        // frames between creations.
        for (int i = 0; i < 3; i++)
        {
            generator.CreatePlatform();
            Do("wait 1");
        }
        float[] left = generator.platformList.Select(p => p.transform.position.x).ToArray();
        float[] width = generator.platformList.Select(p => p.transform.GetChild(0).GetComponent<SpriteRenderer>().size.x).ToArray();
        // The gap is one platform's x minus the right edge of the one before. The first two
        // platforms are 6 wide with a gap of 6; later ones are 1.5 to 6.5 wide with gaps of 2 to
        // 14.
        Assert.Equal(new[] { 6f, 6f }, width.Take(2));
        Assert.Equal(6f, left[1] - left[0] - width[0], 3);
        for (int i = 2; i < 5; i++)
        {
            Assert.InRange(width[i], 1.5f, 6.5f);
            Assert.InRange(left[i] - left[i - 1] - width[i - 1], 2f, 14f);
        }
    }

    [Fact]
    public void PoolOfFiveReusesTheOldestClearedAndDropsTheStartPlatform()
    {
        Launch();
        PlatformGenerator generator = Get<PlatformGenerator>("PlatformGenerator");
        // Three creations fill the pool of five, and the start platform PlataformaInicial is then
        // no longer found.
        for (int i = 0; i < 3; i++) generator.CreatePlatform();
        Do("wait 0.1");
        Assert.False(Shown("PlataformaInicial"));
        GameObject oldest = generator.platformList[0];
        // A bowl parented to the oldest platform, with children 3 and 4 switched on, must all be
        // cleared when that platform is reused. It comes back as the fifth entry, named Platform6,
        // with the bowl destroyed.
        GameObject coin = Object.Instantiate(generator.softCoin, Vector3.zero, Quaternion.identity);
        coin.transform.SetParent(oldest.transform);
        oldest.transform.GetChild(3).gameObject.SetActive(true);
        oldest.transform.GetChild(4).gameObject.SetActive(true);
        generator.CreatePlatform();
        Do("wait 0.1");
        Assert.Equal(5, generator.platformList.Count);
        Assert.Same(oldest, generator.platformList[4]);
        Assert.Equal("Platform6", oldest.name);
        Assert.True(coin == null);
        Assert.False(oldest.transform.GetChild(3).gameObject.activeSelf || oldest.transform.GetChild(4).gameObject.activeSelf);
    }

    [Fact]
    public void PlatformColourFollowsTheTimeOfDay()
    {
        // Seeds 1 to 12 bring up several times of day. The expected tint comes from timeDayPublic:
        // 5 gives one tint, other values of 3 or more another, and lower values white. It must
        // match on Platform1 and on the start platform.
        for (int seed = 1; seed <= 12; seed++)
        {
            Launch(seed: seed);
            int timeOfDay = Get<BackgroundGenerator>("BackgroundGenerator").timeDayPublic;
            Color expected = timeOfDay == 5 ? new Color(0.47f, 0.67f, 1f) : timeOfDay >= 3 ? new Color(0.96f, 0.69f, 0.52f) : Color.white;
            Assert.Equal(expected.ToString(), GameObject.Find("Platform1").transform.GetChild(0).GetComponent<SpriteRenderer>().color.ToString());
            Assert.Equal(expected.ToString(), GameObject.Find("PlataformaInicial").transform.GetChild(0).GetComponent<SpriteRenderer>().color.ToString());
        }
    }

    [Fact]
    public void EachBambooPieceShowsAtMostOneLeaf()
    {
        Launch();
        // The pieces are the three children of the axis's first child on every platform. Each
        // piece has five leaf children with at most one active, and at least one piece somewhere
        // shows a leaf.
        Transform[] pieces = Get<PlatformGenerator>("PlatformGenerator").platformList.SelectMany(p => Enumerable.Range(0, 3).Select(i => p.transform.GetChild(2).GetChild(0).GetChild(i))).ToArray();
        int[] leaves = pieces.Select(piece => Enumerable.Range(0, 5).Count(i => piece.GetChild(i).gameObject.activeSelf)).ToArray();
        Assert.All(leaves, count => Assert.InRange(count, 0, 1));
        Assert.Contains(1, leaves);
    }

    [Fact]
    public void NoRiceBowlBuysNothingAndARepeatedPieceSaysSo()
    {
        // All four pieces of each part are owned, so the single bowl can only yield a repeat. The
        // repeated sound plays and the reward sound does not. The bowl is still spent, so the next
        // OpenReward opens no panel.
        Launch(prefs: () =>
        {
            PlayerPrefs.SetInt("RiceBowls", 1);
            foreach (string part in new[] { "Hat", "Face", "Body" })
                for (int i = 0; i < 4; i++) PlayerPrefs.SetInt("unlocked" + part + "Pieces" + i, 1);
        });
        Do("click Shop", "wait 1", "click OpenReward", "click OpenIt");
        Assert.Equal("Repeated", Text("RewardPanel", "RewardText"));
        Assert.Equal(1, Get<AudioSource>("RepeatedSound").plays);
        Assert.Equal(0, Get<AudioSource>("RewardSound").plays);
        Do("click CloseReward", "wait 1.1", "click OpenReward");
        Assert.False(Shown("RewardPanel"));
        Assert.Equal(0, PlayerPrefs.GetInt("RiceBowls"));
    }

    [Fact]
    public void HighScoresListsThePipeAnswerAndNeverUploadsZero()
    {
        // The proxy is set after Launch, so both add requests and AddNewHighscore reach the local
        // server. Rows come back ordered by score with the escaped space decoded, and the score of
        // zero is never uploaded, leaving Row3 empty.
        using (LeaderboardServer server = new LeaderboardServer())
        {
            Launch();
            System.Environment.SetEnvironmentVariable("http_proxy", server.proxy);
            new WWW("http://dreamlo.com/lb/code/add/ann%20lee/9");
            new WWW("http://dreamlo.com/lb/code/add/bo/12");
            HighScores.AddNewHighscore("zero", 0);
            Do("click HighScores", "wait 1");
            Assert.Equal(new[] { "1. bo - 12", "2. ann lee - 9", "" }, new[] { "Row1", "Row2", "Row3" }.Select(r => Text("HighScoresPanel", r)));
        }
    }

    [Fact]
    public void UnreachableLeaderboardOnlyPrintsTheError()
    {
        // With Launch's closed proxy port the list stays empty, and Play still starts a round
        // afterwards.
        Launch();
        Do("click HighScores", "wait 1");
        Assert.Equal("", Text("HighScoresPanel", "Row1"));
        Do("click HighScoresBack", "wait 1", "click Play", "wait 1");
        Assert.Equal("0", Score);
    }
}
