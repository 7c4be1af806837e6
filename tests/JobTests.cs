/*
 * Plays each job of the game from a player's side. Each test launches from a fresh PlayerPrefs
 * file and drives the scene with text commands such as click, type, wait and tap. It then checks
 * which named objects can be found, what texts read and what PlayerPrefs holds. Restart quits and
 * relaunches on the same prefs file, so a test can check what a new session keeps. Tests that talk
 * to the leaderboard start a local server process and point http_proxy at it after Launch, because
 * Launch sets the proxy to a closed port.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Player;

/// <summary>One test for each job of the game, played from the start program's scene.</summary>
public class JobTests
{
    [Fact]
    public void NameIsAskedOnFirstLaunchAndKept()
    {
        // newPlayer leaves nickname and tutorialShown unset, so the name panel is the first thing
        // the scene shows.
        Launch(newPlayer: true);
        Assert.True(Shown("NamePanel"));
        // Typing goes through the InputField text setter, which fires onValueChanged; the short
        // wait lets the scene react before the OK image's colour is read.
        Do("type NameField Bob", "wait 0.1");
        // Both colours go through ToString, so the check compares their formatted text instead of
        // raw floats.
        Assert.Equal(new Color(0.29f, 0.79f, 0.29f).ToString(), Get<Image>("OKImage").color.ToString());
        // A blank name is refused: after OK and a wait the name panel is still found.
        Do("type NameField   ", "click OK", "wait 2");
        Assert.True(Shown("NamePanel"));
        Do("type NameField Bob", "click OK", "wait 2");
        // The name is stored in lower case, so Bob is saved as bob.
        Assert.Equal("bob", PlayerPrefs.GetString("nickname"));
        Assert.False(Shown("NamePanel"));
        Assert.True(Shown("Play"));

        // The restart reads the same prefs file, so the name panel is skipped.
        Restart();
        Assert.True(Shown("Play"));
        Do("click Name");
        // Opening the name panel again puts the stored name back into the field.
        Assert.Equal("bob", Text("NameField", "Text"));
    }

    [Fact]
    public void MenusReplaceEachOtherAndNoneOpensOnceTheRoundStarted()
    {
        Launch();
        // Both clicks come before any wait, and only the Shop panel ends up shown, so the second
        // menu does not take over while the first opens.
        Do("click Shop", "click HighScores", "wait 1");
        Assert.True(Shown("ShopPanel"));
        Assert.False(Shown("HighScoresPanel") || Shown("StartPanel"));
        Assert.Equal("IntroTienda", Get<Animator>("ShopPanel").playedState);
        Do("click ShopBack", "wait 1");
        Assert.True(Shown("StartPanel"));
        Assert.False(Shown("ShopPanel"));
        Do("click HighScores", "wait 1");
        Assert.True(Shown("HighScoresPanel"));
        // Once Play is clicked the round has begun, so Shop opens nothing and the start panel is
        // gone too.
        Do("click HighScoresBack", "wait 1", "click Play", "click Shop", "wait 1");
        Assert.False(Shown("ShopPanel") || Shown("StartPanel"));
    }

    [Fact]
    public void PlayStartsTheRound()
    {
        Launch();
        // At 0.4 s after Play the start panel is still up and the HUD absent; by 0.6 s the start
        // panel has gone, the score reads 0 and the banner is shown.
        Do("click Play", "wait 0.4");
        Assert.True(Shown("StartPanel"));
        Assert.False(Shown("HUD"));
        Do("wait 0.2");
        Assert.False(Shown("StartPanel"));
        Assert.Equal("0", Score);
        Assert.True(AdNetwork.bannerShown);
        float x = Panda.position.x;
        Do("wait 0.2");
        Assert.True(Panda.position.x > x);
    }

    [Fact]
    public void LandingScoresAndMissingEndsTheRound()
    {
        Launch();
        // offset is the camera's lead over the panda before the round; the camera must get back to
        // it after a landing.
        CameraControl cameraControl = Get<CameraControl>("Main Camera");
        float offset = Camera.main.transform.position.x - Panda.position.x;
        Do("click Play");
        // Tapping at height -1 lands on the next platform. The first landing gives a score of 1,
        // three platforms in the list, a timeScale above 1 and one burst of hit particles. It does
        // not light child 4 of Platform1.
        TapAt(-1);
        Until(() => Score == "1");
        Assert.Equal(3, Get<PlatformGenerator>("PlatformGenerator").platformList.Count);
        Assert.True(Time.timeScale > 1f);
        Assert.Equal(1, Get<ParticleSystem>("HitParticles").plays);
        Assert.False(GameObject.Find("Platform1").transform.GetChild(4).gameObject.activeSelf);

        // The panda stands while the camera catches up, then walks on.
        float x = Panda.position.x;
        // While the camera is not yet synched the panda's x must not change; afterwards the lead
        // matches offset to two decimals.
        Until(() => cameraControl.cameraSynched);
        Assert.Equal(x, Panda.position.x);
        Assert.Equal(offset, Camera.main.transform.position.x - Panda.position.x, 2);

        // A tap at -9.4 is early and the panda falls; the game over panel appears between 1.9 and
        // 2.1 s after fallen turns true.
        TapAt(-9.4f);
        Until(() => Get<PandaMove>("Panda").fallen);
        Do("wait 1.9");
        Assert.False(Shown("GameOverPanel"));
        Do("wait 0.2");
        Assert.True(Shown("GameOverPanel"));
    }

    [Fact]
    public void TutorialStopsTheFirstClimbUntilATap()
    {
        Launch(newPlayer: true);
        Do("type NameField Bob", "click OK", "wait 1", "click Play");
        // The tutorial message is not there at the tap; it shows up later in the climb, while the
        // panda stands still with its y between -1 and 0.
        TapAt(-5);
        Assert.False(Shown("TutorialMessage"));
        Until(() => Shown("TutorialMessage"));
        float y = Panda.position.y;
        Do("wait 1");
        Assert.Equal(y, Panda.position.y);
        Assert.InRange(y, -1f, 0f);
        Do("tap");
        Until(() => Score == "1");
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialShown"));

        // After the restart tutorialShown is 1, so a tap brings no tutorial message and the
        // FirstRiceBowl hint is not found.
        Restart();
        Assert.False(Shown("FirstRiceBowl"));
        Do("click Play");
        TapAt(0);
        Assert.False(Shown("TutorialMessage"));
    }

    [Fact]
    public void RiceBowlTouchedWhileClimbingCountsAndIsSaved()
    {
        Launch(newPlayer: true);
        Do("type NameField Bob", "click OK", "wait 1", "click Play");
        Until(() => Shown("TutorialMessage"));
        // In a new player's first climb the rice bowl box already reads 1 while the tutorial
        // waits; PlayerPrefs holds the bowl once the round has ended.
        Assert.Equal("1", Text("RiceBowlBox", "RiceBowls"));
        Assert.False(Shown("FirstRiceBowl"));
        Do("tap");
        Until(() => Score == "1");
        Fall();
        Assert.Equal(1, PlayerPrefs.GetInt("RiceBowls"));
    }

    [Fact]
    public void GameOverShowsAndKeepsTheScores()
    {
        // A stored best of 5 outlasts a round of 1, and that 1 goes into score5, the newest of the
        // last-five slots.
        Launch(prefs: () => PlayerPrefs.SetInt("newHighscore", 5));
        Do("click Play");
        TapAt(-1);
        Until(() => Score == "1");
        Fall();
        Assert.Equal("1", Text("GameOverPanel", "YourScore"));
        Assert.Equal("5", Text("GameOverPanel", "HighScore"));
        Assert.Equal(1, PlayerPrefs.GetInt("score5"));

        // After the restart the start panel reads the best and the last score back from
        // PlayerPrefs.
        Restart();
        Assert.Equal("5", Text("StartPanel", "Best"));
        Assert.Equal("Last score: 1", Text("StartPanel", "LastScore"));
        Assert.Equal("1", Text("GameOverPanel", "YourScore"));
    }

    [Fact]
    public void RecordRoundIsUploadedAndListed()
    {
        using (LeaderboardServer server = new LeaderboardServer())
        {
            Launch(prefs: () => PlayerPrefs.SetInt("newHighscore", 1));
            System.Environment.SetEnvironmentVariable("http_proxy", server.proxy);
            Do("click Play");
            TapAt(-1);
            Until(() => Score == "1");
            TapAt(-1);
            Until(() => Score == "2");
            // A round of 2 beats the stored best of 1, so it is uploaded under the nickname tester
            // and comes back as the first row.
            Fall();
            Do("click Home", "wait 1", "click HighScores", "wait 1");
            Assert.Equal("YOU - 2", Text("HighScoresPanel", "You"));
            Assert.Equal("1. tester - 2", Text("HighScoresPanel", "Row1"));
        }
    }

    [Fact]
    public void ReplayStartsAtOnceAndHomeShowsTheMenu()
    {
        Launch();
        Do("click Play");
        Fall();
        // The banner is hidden once the round has ended.
        Assert.False(AdNetwork.bannerShown);
        // The start program's look works in the frame between the reload and its Start.
        Do("click Home", "wait 0.0167", "look", "wait 1");
        Assert.True(Shown("Play"));
        Do("click Play");
        Fall();
        // Replay sets directStart, so the reloaded scene skips the start panel, shows the banner
        // and has the panda walking within half a second; Quit clears directStart.
        Do("click Replay", "wait 0.1");
        Assert.False(Shown("StartPanel"));
        Assert.True(AdController.INSTANCE.directStart);
        Assert.True(AdNetwork.bannerShown);
        Do("wait 0.5");
        Assert.True(Panda.position.x > -20f);
        Engine.Quit();
        Assert.False(AdController.INSTANCE.directStart);
    }

    [Fact]
    public void RewardSpendsARiceBowlAndWearsANewPiece()
    {
        // One rice bowl buys one reward, and it is spent as soon as the reward opens, before the
        // piece is shown.
        Launch(prefs: () => PlayerPrefs.SetInt("RiceBowls", 1));
        Do("click Shop", "wait 1", "click OpenReward");
        Assert.Equal(0, PlayerPrefs.GetInt("RiceBowls"));
        Assert.Equal("x 0", Text("ShopPanel", "RiceBowls"));
        Do("click OpenIt");
        Assert.Equal(1, Get<AudioSource>("RewardSound").plays);
        Sprite piece = Get<Image>("RewardImage").sprite;
        Assert.Equal(piece.name.Substring(3), Text("RewardPanel", "RewardText"));
        Do("click CloseReward", "wait 1.1");
        Assert.False(Shown("RewardPanel"));
        // After closing, the piece is worn on one of the panda's first three parts.
        Assert.Contains(piece.name, new[] { Worn(0), Worn(1), Worn(2) });
        // The counters are sorted before the compare, so the check holds whichever part the piece
        // belongs to.
        Assert.Equal(new[] { "0/3", "0/3", "1/3" }, new[] { "OwnedHats", "OwnedFaces", "OwnedBodies" }.Select(t => Text("ShopPanel", t)).OrderBy(t => t));
    }

    [Fact]
    public void WardrobeStepsThroughOwnedPiecesAndKeepsTheChoice()
    {
        // Owning hat piece 2 adds hatCrown: HatNext steps to it, then on to hatBasic, HatPrev
        // steps back, and the choice survives a restart.
        Launch(prefs: () => PlayerPrefs.SetInt("unlockedHatPieces2", 1));
        Do("click Shop", "wait 1", "click HatNext");
        Assert.Equal("hatCrown", Worn(0));
        Do("click HatNext");
        Assert.Equal("hatBasic", Worn(0));
        Do("click HatPrev");
        Assert.Equal("hatCrown", Worn(0));
        Restart();
        Assert.Equal("hatCrown", Worn(0));
    }

    [Fact]
    public void UnlockAllSkinsOwnsEveryPieceFromTheNextLoad()
    {
        Launch();
        Do("click Shop", "wait 1");
        ShopControl.INSTANCE.UnlockAllSkins();
        // Stepping in the same session must find the owned pieces and not spin for ever.
        Assert.True(System.Threading.Tasks.Task.Run(() => Do("click HatNext")).Wait(5000));
        // The click runs as a task and must finish within 5000 ms, so a stepping loop that never
        // ends fails the test instead of hanging it; the first step then wears hatStraw.
        Assert.Equal("hatStraw", Worn(0));
        Restart();
        Do("click Shop", "wait 1");
        Assert.Equal("3/3", Text("ShopPanel", "OwnedFaces"));
        Do("click FaceNext", "click FaceNext");
        Assert.Equal("facMask", Worn(1));
    }
}
