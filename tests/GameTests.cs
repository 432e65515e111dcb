/*
 * Each test launches the Host scene and checks one behaviour through its visible effects: UI
 * texts, which objects are active, positions, the saved prefs file and what Engine.Played
 * recorded. Launch seeds a best score in a fresh prefs file and rebuilds the scene. Meet is the
 * shared way to reach a score or a failure: it waits for a pair and steers the player into it at a
 * chosen offset from the pair's center.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MITETEC;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the game, through the scene that example/ builds, driven as a user
/// drives it: clicks, the horizontal axis and frames.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The Game that Launch's Build returned; Find resolves paths under it.
    /// </summary>
    private Game m_game;
    /// <summary>
    /// This test's prefs file, read back to check the saved best.
    /// </summary>
    private string m_prefs;

    private void Launch(int best = 0)
    {
        // A new GUID name for each launch keeps one test's saved best from reaching another.
        m_prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        File.WriteAllText(m_prefs, "best=" + best);
        PlayerPrefs.FilePath = m_prefs;
        m_game = Host.Build();
    }

    private void StartRun()
    {
        Click("Canvas/Splash/btn_start");
    }

    private void Click(string path)
    {
        // Comparing the whole reply makes a missing or hidden target fail the test instead of
        // being silently skipped.
        Assert.Equal("clicked " + path, Host.Click(path));
    }

    private GameObject Find(string path)
    {
        return m_game.transform.Find(path).gameObject;
    }

    private string TextOf(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    private static T[] Active<T>()
    {
        // Only active objects count, so pairs resting in the pool are not returned.
        return Engine.Objects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();
    }

    private static Transform Player
    {
        // Looked up again on each use, since the player is created by the game and not by Host.
        get { return UnityEngine.Object.FindObjectOfType<Character>().transform; }
    }

    /// <summary>
    /// Waits for the next pair, steers so that the player meets it offset from its center, and
    /// runs until they meet.
    /// </summary>
    private Monster Meet(float offset)
    {
        // Waits up to 600 frames, 10 s of game time, for a pair to leave the pool.
        for (var i = 0; i < 600 && Active<Monster>().Length == 0; i++)
        {
            Host.Run(Host.Frame);
        }
        var pair = Active<Monster>().First();
        var x = pair.transform.position.x;
        // The offset is taken toward the road's middle, so the target stays on the road: a pair at
        // x = -1 with offset 0.65 gives -0.35, and at x = 1 gives 0.35.
        var target = x < 0 ? x + offset : x - offset;
        // Math.Sign steers at full speed, and not at all when the player is already on the target.
        Input.SetAxis("Horizontal", Math.Sign(target - Player.position.x));
        // Time is distance over speed, and Run rounds it to whole frames: 0.6 units at a speed of
        // 4 takes 0.15 s, or 9 frames.
        Host.Run(Math.Abs(target - Player.position.x) / m_game.PlayerSpeed);
        Input.SetAxis("Horizontal", 0);
        // Neither the pair's root nor its first two children has a collider, so this is the center
        // box. The loop takes its being switched off as the sign of the meeting, and the assert
        // fails the test if that never happens.
        var part = pair.gameObject.GetComponentInChildren<BoxCollider>();
        for (var i = 0; i < 600 && part.enabled; i++)
        {
            Host.Run(Host.Frame);
        }
        Assert.False(part.enabled);
        return pair;
    }

    [Fact]
    public void LaunchShowsTheBestPlaysMusicPoolsPairsAndPlacesThePlayer()
    {
        Launch(7);
        Assert.Equal("7", TextOf("Canvas/Splash/best/best"));
        Assert.Contains("AudioSource back", Engine.Played);
        // The 20 hidden pairs are the ones pooled at launch.
        Assert.Equal(20, Engine.Objects().Count(g => g.GetComponent<Monster>() != null && !g.activeInHierarchy));
        Assert.Equal(new Vector3(0, 0, -2), Player.position);
    }

    [Fact]
    public void StartShrinksAndHidesTheSplashThenRestoresItsScale()
    {
        Launch();
        var splash = Find("Canvas/Splash");
        StartRun();
        // At 0.25 s after the start, the splash is still shown at about half scale. By 0.55 s it
        // is hidden, with its scale back at one.
        Host.Run(0.25f);
        Assert.True(splash.activeInHierarchy);
        Assert.InRange(splash.transform.localScale.x, 0.45f, 0.55f);
        Host.Run(0.3f);
        Assert.False(splash.activeInHierarchy);
        Assert.Equal(Vector3.one, splash.transform.localScale);
        Assert.Equal(0, m_game.CurScore);
        Assert.False(m_game.IsDone);
        Assert.Equal(m_game.ScrollSpeed, GameObject.Find("/art/ground").GetComponent<Animator>().speed);
    }

    [Fact]
    public void HelpOpensAndAClickOnThePanelClosesIt()
    {
        Launch();
        Click("Canvas/Splash/btn_help");
        Assert.True(Find("Canvas/pn_help").activeInHierarchy);
        Click("Canvas/pn_help");
        Assert.False(Find("Canvas/pn_help").activeInHierarchy);
    }

    [Fact]
    public void PairsSpawnAfterTheCurvesIntervalAndWalkTowardThePlayer()
    {
        Launch();
        StartRun();
        // No pair exists at 2.9 s, and exactly one by 3.1 s. It starts 9 to 10 units ahead, then
        // should close MonsterSpeed units per second, within 0.1.
        Host.Run(2.9f);
        Assert.Empty(Active<Monster>());
        Host.Run(0.2f);
        var pair = Assert.Single(Active<Monster>()).transform;
        Assert.InRange(pair.position.x, -1.7f, 1.7f);
        var z = pair.position.z;
        Assert.InRange(z, 9, 10);
        Host.Run(1);
        Assert.InRange(pair.position.z, z - m_game.MonsterSpeed - 0.1f, z - m_game.MonsterSpeed + 0.1f);
    }

    [Fact]
    public void SteeringMovesThePlayerOnlyInARunAndStopsItAtTheRoadsEdge()
    {
        Launch();
        // The axis is set before the start to show that it is ignored until a run begins.
        Input.SetAxis("Horizontal", 1);
        Host.Run(0.25f);
        Assert.Equal(0, Player.position.x);
        StartRun();
        Host.Run(0.25f);
        // At full axis for 0.25 s the player reaches x = 1, to two decimals. One more second stops
        // it at the 1.7 edge that Character clamps to.
        Assert.Equal(1, Player.position.x, 2);
        Host.Run(1);
        Assert.Equal(1.7f, Player.position.x);
    }

    [Fact]
    public void MeetingAPairsCenterScoresAndTheKnockedDownPairReturnsToThePool()
    {
        Launch();
        StartRun();
        // Offset 0 meets the center box, which scores.
        var pair = Meet(0);
        Assert.Equal(1, m_game.CurScore);
        Assert.Equal("1", TextOf("Canvas/Panel/btn_pause/score"));
        Assert.Equal("1", TextOf("Canvas/Panel/btn_pause/score_back"));
        Assert.Contains("Animator btn_pause", Engine.Played);
        Assert.True(pair.GetComponent<Animator>().enabled);
        Assert.All(pair.GetComponentsInChildren<SpriteAnimator>(), a => Assert.Equal(SpriteAnimator.State.hitdown0, a.CurState));
        Host.Run(0.1f);
        Assert.False(pair.gameObject.activeInHierarchy);
        Assert.False(m_game.IsDone);
    }

    /// <summary>
    /// The offsets fall inside Host's part spans: 0.65 lies in an inner side (0.3 to 0.8), and 1.2
    /// lies in an outer part (0.8 to 3.8). Each ends the run with its own reaction.
    /// </summary>
    [Theory]
    [InlineData(0.65f, SpriteAnimator.State.hit0)]
    [InlineData(1.2f, SpriteAnimator.State.idle0)]
    public void MeetingAPairOffCenterEndsTheRun(float offset, SpriteAnimator.State reaction)
    {
        Launch();
        StartRun();
        var pair = Meet(offset);
        Assert.True(m_game.IsDone);
        Assert.True(Find("Canvas/Panel/pn_fail").activeInHierarchy);
        Assert.All(pair.GetComponentsInChildren<SpriteAnimator>(), a => Assert.Equal(reaction, a.CurState));
    }

    [Fact]
    public void EveryTenPointsSpawnFasterAndTheRoadFlagPlaysOnePointBeforeTheHardLevel()
    {
        Launch();
        Engine.Played.Clear();
        // CurScore is set directly, and the asserts read what each setting triggers: 10 lowers
        // SpawnSpeed to 9.95, and the road flag plays at 29 but not at 28.
        m_game.CurScore = 0;
        Assert.Empty(Engine.Played);
        m_game.CurScore = 10;
        Assert.Equal(9.95f, m_game.SpawnSpeed, 3);
        m_game.CurScore = 28;
        Assert.DoesNotContain("Animator finishbar", Engine.Played);
        m_game.CurScore = 29;
        Assert.Contains("Animator finishbar", Engine.Played);
    }

    [Fact]
    public void GameOverSavesAndShowsANewBest()
    {
        // With a best of 3, a run that scores 5 and ends off center should save and show 5 as a
        // new record.
        Launch(3);
        StartRun();
        m_game.CurScore = 5;
        Meet(1.2f);
        Assert.Equal("5", TextOf("Canvas/Panel/pn_fail/score"));
        Assert.Equal("5", TextOf("Canvas/Panel/pn_fail/score_back"));
        Assert.Equal("5", TextOf("Canvas/Panel/pn_fail/best/best"));
        Assert.Equal("best=5", File.ReadAllText(m_prefs).Trim());
        Assert.True(Find("Canvas/Panel/pn_fail/new_record").activeInHierarchy);
        Assert.True(Find("Canvas/Panel/pn_fail/btn_showad").activeInHierarchy);
        Assert.False(Find("Canvas/Panel/btn_pause").activeInHierarchy);
        Assert.Contains("ParticleSystem ps_celibrate", Engine.Played);
        Assert.Contains("AudioSource woding", Engine.Played);
        Assert.Equal(0, GameObject.Find("/art/ground").GetComponent<Animator>().speed);
    }

    [Fact]
    public void GameOverWithAScoreEqualToTheBestIsNoNewRecord()
    {
        // A score equal to the best is no record, so neither the banner nor the celebration
        // appears.
        Launch(5);
        StartRun();
        m_game.CurScore = 5;
        Meet(1.2f);
        Assert.False(Find("Canvas/Panel/pn_fail/new_record").activeInHierarchy);
        Assert.DoesNotContain("ParticleSystem ps_celibrate", Engine.Played);
    }

    [Fact]
    public void RestartFromTheFailPanelResetsScoreDifficultyAndTheAd()
    {
        Launch();
        StartRun();
        m_game.CurScore = 10;
        Meet(1.2f);
        // The first ad continues the run. The next Meet ends it again, and restart should then
        // offer the ad once more.
        Click("Canvas/Panel/pn_fail/btn_showad");
        Meet(1.2f);
        Click("Canvas/Panel/pn_fail/btn_restart");
        Assert.False(Find("Canvas/Panel/pn_fail").activeInHierarchy);
        Assert.False(m_game.IsDone);
        Assert.Equal(0, m_game.CurScore);
        Assert.Equal(10, m_game.SpawnSpeed);
        Assert.Equal(new Vector3(0, 0, -2), Player.position);
        Meet(1.2f);
        Assert.True(Find("Canvas/Panel/pn_fail/btn_showad").activeInHierarchy);
    }

    [Fact]
    public void AFinishedAdContinuesTheRunOnceWithTheScoreKept()
    {
        Launch();
        StartRun();
        m_game.CurScore = 3;
        Meet(1.2f);
        // The player's x is kept to check that continuing after the ad does not move the player.
        var x = Player.position.x;
        Click("Canvas/Panel/pn_fail/btn_showad");
        Assert.False(Find("Canvas/Panel/pn_fail").activeInHierarchy);
        Assert.False(m_game.IsDone);
        Assert.Equal(3, m_game.CurScore);
        Assert.Equal(x, Player.position.x);
        // A second failure in the same run ends it for good, with the ad button hidden.
        Meet(1.2f);
        Assert.True(m_game.IsDone);
        Assert.False(Find("Canvas/Panel/pn_fail/btn_showad").activeInHierarchy);
    }

    [Fact]
    public void NothingMovesOrAnimatesWhilePaused()
    {
        Launch();
        StartRun();
        // 3.2 s is past the first spawn, so exactly one pair is out.
        Host.Run(3.2f);
        var pair = Assert.Single(Active<Monster>()).transform;
        var render = pair.gameObject.GetComponentInChildren<SpriteRenderer>();
        Click("Canvas/Panel/btn_pause");
        Assert.True(Find("Canvas/Panel/pn_pause").activeInHierarchy);
        var z = pair.position.z;
        var sprite = render.sprite;
        // A second of pause must change neither the pair's z nor its sprite. After resume, 0.1 s
        // changes both.
        Host.Run(1);
        Assert.Equal(z, pair.position.z);
        Assert.Same(sprite, render.sprite);
        Click("Canvas/Panel/pn_pause/btn_resume");
        Host.Run(0.1f);
        Assert.True(pair.position.z < z);
        Assert.NotSame(sprite, render.sprite);
    }

    [Fact]
    public void HomeFromThePauseOrFailPanelShowsTheSplashAndAStartThereResetsDifficultyAndTheAd()
    {
        Launch();
        StartRun();
        Host.Run(0.6f);
        Click("Canvas/Panel/btn_pause");
        Click("Canvas/Panel/pn_pause/btn_home");
        Assert.True(Find("Canvas/Splash").activeInHierarchy);
        StartRun();
        m_game.CurScore = 10;
        Meet(1.2f);
        Click("Canvas/Panel/pn_fail/btn_showad");
        Meet(1.2f);
        Click("Canvas/Panel/pn_fail/btn_home");
        Assert.True(Find("Canvas/Splash").activeInHierarchy);
        StartRun();
        // A start from the splash resets SpawnSpeed to 10 and offers the ad again.
        Assert.Equal(10, m_game.SpawnSpeed);
        Meet(1.2f);
        Assert.True(Find("Canvas/Panel/pn_fail/btn_showad").activeInHierarchy);
    }

    [Fact]
    public void SpriteAnimatorLoopsRunAndPlaysAOneShotStateOnceBackToIdle()
    {
        Launch();
        StartRun();
        var animator = Player.GetComponent<SpriteAnimator>();
        var render = animator.GetComponent<SpriteRenderer>();
        var frames = new List<string>();
        var changes = new List<string>();
        // Runs one frame at a time and records the sprite shown after each frame.
        Action<int> record = count =>
        {
            for (var i = 0; i < count; i++)
            {
                Host.Run(Host.Frame);
                frames.Add(render.sprite.name);
            }
        };
        // Five frames of run0 show 00000 to 00003, then loop back to 00000.
        record(5);
        animator.OnStateChange = (from, to) => changes.Add(from + ">" + to);
        // Setting hit0 should fire OnStateChange, show hit0's two frames, hold the last for one
        // more frame, then switch to idle0 with a second change.
        animator.CurState = SpriteAnimator.State.hit0;
        record(4);
        Assert.Equal(new[] { "M002@run0_00000", "M002@run0_00001", "M002@run0_00002", "M002@run0_00003", "M002@run0_00000",
            "M002@hit0_00000", "M002@hit0_00001", "M002@hit0_00001", "M002@idle0_00000" }, frames);
        Assert.Equal(new[] { "run0>hit0", "hit0>idle0" }, changes);
    }

    [Fact]
    public void SortDepthOrdersACanvasOrEveryChildRenderer()
    {
        Launch();
        Click("Canvas/Splash/btn_help");
        // One frame lets SortDepth give pn_help's canvas override sorting with order 10.
        Host.Run(Host.Frame);
        var canvas = Find("Canvas/pn_help").GetComponent<Canvas>();
        Assert.True(canvas.overrideSorting);
        Assert.Equal(10, canvas.sortingOrder);
        StartRun();
        Host.Run(3.1f);
        // 3.1 s brings out one pair, and every renderer under it should carry order 5.
        Assert.All(Assert.Single(Active<Monster>()).GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(5, r.sortingOrder));
    }

    [Fact]
    public void ThePoolHandsObjectsOutFirstInFirstOutAndReleasesThem()
    {
        Launch();
        // Spark lies under "fx/" and Ember does not, so LoadPrefab("fx/") counts one prefab.
        Resources.Add("Prefab/fx/Spark", new GameObject("Spark"));
        Resources.Add("Prefab/Ember", new GameObject("Ember"));
        Assert.Equal(1, m_game.LoadPrefab("fx/"));
        var a = m_game.Spawn("fx/Spark");
        var b = m_game.Spawn("fx/Spark");
        m_game.UnSpawn(a);
        m_game.UnSpawn(b);
        // Objects come back out in the order they were returned: a, then b.
        Assert.Same(a, m_game.Spawn("fx/Spark"));
        Assert.Same(b, m_game.Spawn("fx/Spark"));
        // PreSpawn returns false for Spark, which has already been spawned. It returns true for
        // Ember and makes two copies.
        Assert.False(m_game.PreSpawn("fx/Spark"));

        Assert.True(m_game.PreSpawn("Ember", 2));
        var embers = Engine.Objects().Where(g => g.name == "Ember").ToList();
        Assert.Equal(2, embers.Count);
        Assert.Contains(m_game.Spawn("Ember"), embers);

        var stray = new GameObject("stray");
        // An object the pool never handed out is refused and destroyed, and Unity's == reports a
        // destroyed object as null.
        Assert.False(m_game.UnSpawn(stray));
        Assert.True(stray == null);
        m_game.UnSpawn(a);
        // ReleaseObjects destroys a, which was returned to the pool just before.
        m_game.ReleaseObjects("fx/Spark");
        Assert.True(a == null);
    }
}
