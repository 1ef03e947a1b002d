// Each test types commands into the host from a fresh Menu; the engine's state is static, so the
// tests stay in one class, which xunit runs one test at a time.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class GameTests
{
    /// <summary>
    /// One writer serves every test, and its "\n" line ending keeps the expected strings the same
    /// on every platform.
    /// </summary>
    static readonly StringWriter screen = new StringWriter { NewLine = "\n" };
    /// <summary>
    /// This is the offset into the writer's text that Run has already returned.
    /// </summary>
    static int seen;

    static string Play(params string[] lines)
    {
        Console.SetOut(screen);
        // Clearing the buffer before Start means the returned text begins with the "Scene 0: Menu"
        // line.
        screen.GetStringBuilder().Clear();
        seen = 0;
        Program.Start();
        return Run(lines);
    }

    // Returns what was printed since the last call.
    static string Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            Program.Run(line);
        }
        var text = screen.ToString().Substring(seen);
        seen += text.Length;
        return text;
    }

    static GameObject Find(string name) => Program.Find(name);

    static T Get<T>(string name) => Find(name).GetComponent<T>();

    /// <summary>
    /// Escaping makes the line count as literal text, so characters such as "?" or "." in it match
    /// only themselves.
    /// </summary>
    static int Count(string text, string line) => Regex.Matches(text, Regex.Escape(line)).Count;

    [Fact]
    public void AnyKeyInTheMenuStartsLevel1()
    {
        // The key is seen in the Menu's Update, and the load is applied and printed at the end of
        // that same frame.
        Assert.Contains("Scene 1: Level1", Play("press A"));
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void OneMusicPlaysEachLevelSoundThroughTheCreditsAndBackToTheMenu()
    {
        // The first press D loads Level1, and each of the four rounds of a short wait, reaching
        // the Goal and a two-second wait moves one scene on: Level2, Level3, Level4, then Credits.
        var output = Play(new[] { "press D" }.Concat(Enumerable.Repeat(new[] { "wait 0.1", "enter Friend Goal", "wait 2" }, 4).SelectMany(l => l)).ToArray());
        Assert.DoesNotContain("Music plays", output.Split("Scene 2")[0]);
        Assert.Matches(@"Music plays level0\s+Scene 3: Level3(?s:.*)Music plays level1\s+Scene 4: Level4(?s:.*)Music plays level2\s+Scene 5: Credits", output);
        // Playing a sound straight after the Credits checks that the call prints nothing once the
        // Menu is back.
        Get<DontDestroy>("Music").PlayLevelSound();
        output = Run("click Restart", "wait 0.1");
        Assert.DoesNotContain("plays", output);
        Assert.Contains("Scene 0: Menu", output);
        // The Menu builder makes a fresh Music object on this return, yet only one active
        // Music-tagged object may remain.
        Assert.Single(GameObject.FindGameObjectsWithTag("Music"));
    }

    [Fact]
    public void EscapeQuits()
    {
        Assert.EndsWith("Quit\n", Play("press D", "press Escape"));
        Assert.True(Application.hasQuit);
    }

    [Fact]
    public void TheFriendWalksAndTurnsAtAWall()
    {
        Play("press D", "wait 1");
        // After one second of walking, the Friend is 1.5 to the right, which equals the host's
        // walkForce.
        Assert.Equal(1.5f, Find("Friend").transform.position.x, 0.01f);
        Run("touch Friend Wall", "wait 1");
        Assert.Equal(-0.025f, Find("Friend").transform.position.x, 0.01f);
        Assert.True(Get<SpriteRenderer>("Friend").flipX);
    }

    [Fact]
    public void LandingPlaysTheLandClipAndLeavingTheFloorTheFallClip()
    {
        // Under gravity alone, "wait 1.2" is 72 frames, giving a vertical velocity of 72 × 9.81 /
        // 60 ≈ -11.77, above the host's velocityLimit of -12, so this landing does not count as a
        // hit.
        Assert.EndsWith("Friend plays land\n", Play("press D", "wait 1.2", "touch Friend Floor"));
        Assert.False(Find("HitCard").activeInHierarchy);
        Assert.Equal("Friend plays fall\n", Run("leave Friend Floor"));
    }

    [Theory]
    [InlineData("wait 1.25", "touch Friend Floor")]
    [InlineData("wait 0.1", "enter Friend Spikes")]
    [InlineData("wait 1.2", "enter Friend Spring")]
    public void AHardFallTheSpikesOrTooHighALaunchRagdollsTheFriend(string wait, string contact)
    {
        // In the first case, "wait 1.25" is 75 frames, giving a vertical velocity of about -12.26,
        // below -12, which turns the same Floor contact from the landing test into a hit.
        var output = Play("press D", wait, contact, "wait 0.1");
        Assert.Contains("HitCard shown\nFriend plays hit", output);
        Assert.True(Find("RagDoll(Clone)"));
        Assert.False(Get<SpriteRenderer>("Friend").enabled);
        output = Run("wait 1");
        Assert.Matches(@"RetryCard shown\s+Friend plays lose\d\s+RetryText: ", output);
        Assert.False(Find("Friend"));
        // The loss lowers the pitch of the first Music source into this range; the restart test
        // checks that it returns to 1.
        Assert.InRange(Get<AudioSource>("Music").pitch, 0.6f, 0.8f);
    }

    [Fact]
    public void TheGoalWinsAndLoadsTheNextLevel()
    {
        Assert.Matches(@"WinCard shown\s+Friend plays win\d\s+WinText: ", Play("press D", "wait 0.1", "enter Friend Goal"));
        // From the frame after the Goal is reached, 1.9 seconds is 114 frames, which is too soon;
        // 6 more frames reach two seconds, and the next level loads.
        Assert.DoesNotContain("Next level!", Run("wait 1.9"));
        Assert.Matches(@"Next level!\s+Scene 2: Level2", Run("wait 0.1"));
    }

    [Fact]
    public void ASpringLaunchesTheFriendOnceUntilItsEffectHides()
    {
        Assert.EndsWith("SpringEffect shown\nFriend plays jump\n", Play("press D", "wait 0.5", "enter Friend Spring"));
        var velocity = Get<Rigidbody2D>("Friend").velocity;
        Assert.True(velocity.x > 0 && velocity.y > 0);
        // A second spring entry and a body contact while the effect is shown must print nothing.
        Assert.Equal("", Run("enter Friend Spring", "touch Friend Spring"));
        Run("wait 1");
        Assert.False(Find("SpringEffect").activeInHierarchy);
    }

    [Theory]
    [InlineData("D", 1)]
    [InlineData("RightArrow", 1)]
    [InlineData("A", -1)]
    [InlineData("LeftArrow", -1)]
    [InlineData("W", 0)]
    [InlineData("UpArrow", 0)]
    [InlineData("Space", 0)]
    public void TheSpringJumpsFromTheGroundAfterItsWindup(string key, int direction)
    {
        Play("press D", "touch Spring Ground", "press " + key);
        // The "wait 0.23" command runs 14 frames with no jump, and "wait 0.02" rounds to one
        // frame, so the jump comes on exactly the next frame.
        Assert.DoesNotContain("Spring plays jump", Run("wait 0.23"));
        Assert.Equal("Spring plays jump\nSpringCollider shown\n", Run("wait 0.02"));
        Assert.Equal(direction, Math.Sign(Get<Rigidbody2D>("Spring").velocity.x));
        // Leaving the ground hides the collider, and touching it again plays the land clip.
        Assert.Equal("SpringCollider hidden\nSpring plays land\n", Run("leave Spring Ground", "touch Spring Ground"));
    }

    [Theory]
    [InlineData(0, "touch Spring Ground", "leave Spring Ground", "press D")]
    [InlineData(1, "touch Spring Ground", "press D", "press A", "wait 0.1", "leave Spring Ground", "press W")]
    public void ASpringKeyInTheAirOrDuringTheWindupDoesNothing(int jumps, params string[] lines)
    {
        Play("press D");
        // A closing half-second wait, 30 frames, gives any accepted key time to finish its windup
        // before the jump lines are counted.
        Assert.Equal(jumps, Count(Run(lines.Append("wait 0.5").ToArray()), "Spring plays jump"));
    }

    [Fact]
    public void RestartingTheLevelPutsTheMusicPitchBack()
    {
        Play("press D", "wait 0.1", "enter Friend Spikes", "wait 0.5");
        Assert.True(Get<AudioSource>("Music").pitch < 1);
        Assert.Contains("Scene 1: Level1", Run("press R", "wait 0.1"));
        Assert.Equal(1, Get<AudioSource>("Music").pitch);
    }

    [Fact]
    public void TheRagdollPlaysItsClipOnAnythingButTheFriend()
    {
        Play("press D", "wait 0.1", "enter Friend Spikes");
        Assert.DoesNotContain("thud", Run("touch RagDoll(Clone) Friend"));
        Assert.Equal("RagDoll(Clone) plays thud\n", Run("touch RagDoll(Clone) Floor"));
    }

    [Fact]
    public void TheMarkerHidesOncePlayStarts()
    {
        Play("press D", "wait 0.1");
        Assert.False(Get<SpriteRenderer>("Marker").enabled);
    }

    [Fact]
    public void OnlyTheFirstOfGoalAndFailureTakesEffect()
    {
        var output = Play("press D", "wait 0.1", "enter Friend Spikes", "enter Friend Goal", "wait 2.5");
        Assert.DoesNotContain("Win", output);
        Assert.DoesNotContain("Next level!", output);
        // Play restarts from a fresh Menu, so this second run is not affected by the first.
        output = Play("press D", "wait 0.1", "enter Friend Goal", "enter Friend Spikes", "wait 1.5");
        Assert.DoesNotContain("Hit", output);
        Assert.DoesNotContain("Retry", output);
    }

    [Fact]
    public void EachCaptionIsTheOneForTheClipThatPlayed()
    {
        // The captions are listed by clip number, so the digit printed in "loseN" or "winN" picks
        // the caption that must be shown.
        string[] lose = { "Foghorn.wav", "HAHAHAHAHAHAHAHA!", "Oops!", "Uh-uh!", "Bro?", "Oh dear!", "Oh-oh no!", "Oh dear...", "You alright?" };
        string[] win = { "Outstanding work!", "Nice job" };
        Play("press D");
        // The clips are picked at random, so 40 rounds give each index many chances to be checked.
        for (int i = 0; i < 40; i++)
        {
            var clip = Regex.Match(Run("wait 0.1", "enter Friend Spikes", "wait 1"), @"lose(\d)").Groups[1].Value;
            Assert.Equal(lose[int.Parse(clip)], Get<TMP_Text>("RetryText").text);
            clip = Regex.Match(Run("press R", "wait 0.1", "enter Friend Goal"), @"win(\d)").Groups[1].Value;
            Assert.Equal(win[int.Parse(clip)], Get<TMP_Text>("WinText").text);
            // Pressing R after a win reloads the level, so the next round starts from a fresh
            // Friend.
            Run("press R");
        }
    }
}
