/*
 * Plays whole scenes through text commands given to Program and checks the positions, texts,
 * sounds, meters and scene names that result. Play opens a scene, raises the difficulty, starts
 * the game and parks every character far away, so each test brings in only the guests it needs
 * with Place. The helper properties read live state from Gameplay.Instance and ScManager.Instance,
 * so they only work once a scene is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The jobs played through the host's scenes and commands.
/// </summary>
public class JobTests
{
    static Transform player => Gameplay.Instance.thePlayer.transform;
    static ScoreManager score => Gameplay.Instance.GetComponent<ScoreManager>();
    static NPC[] characters => Object.FindObjectsOfType<NPC>();
    static int level => ScManager.Instance.GetDifficultyLevel();

    /// <summary>
    /// The commands run in the given order, so presses, releases and waits can be interleaved to
    /// time the input.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Program.Run(command);
        }
    }

    /// <summary>
    /// Starts the scene at the level and plays, with every character far out of reach.
    /// </summary>
    static NPC[] Play(string scene, int level = 1)
    {
        Program.Open(scene);
        // A scene loads at the end of the frame, so each NextLevel is followed by a short wait;
        // for level 3 the loop runs twice.
        for (int i = 1; i < level; i++)
        {
            ScManager.Instance.NextLevel();
            Run("wait 0.1");
        }
        // At level one the explanation screen comes up first, so StartIntro is clicked; at higher
        // levels the intro screen is already open, as the Bar test checks.
        Run(level == 1 ? "click StartIntro" : "show", "click BeginGame");
        foreach (var npc in characters)
        {
            // Each guest gets its own spot 10 apart along z: id 0 goes to (300, 0, 300) and id 3
            // to (300, 0, 330), so none overlap.
            Place(npc, new Vector3(300, 0, 300 + npc.configuration.id * 10));
        }
        return characters;
    }

    static void Place(NPC npc, Vector3 position)
    {
        var agent = npc.GetComponent<NavMeshAgent>();
        npc.canFreelyMove = false;
        // The height matches what NavMeshAgent.Update writes, floor plus baseOffset, so the next
        // frame does not move the guest up or down.
        npc.transform.position = position + Vector3.up * agent.baseOffset;
        // The destination is the guest's own floor point, so remainingDistance is 0 and the step
        // is min(speed × deltaTime, −stoppingDistance), which is never positive. With
        // stoppingDistance 0, speed 3.5 and a 0.02 s frame, that is min(0.07, 0) = 0, so the guest
        // stays put.
        agent.SetDestination(position);
    }

    static float Distance(Component a, Component b) => (a.transform.position - b.transform.position).magnitude;

    /// <summary>
    /// An emission red channel above 1 means the arrow is lit brighter than plain white.
    /// </summary>
    static bool Lit(string spawnPoint) => GameObject.Find(spawnPoint).GetComponent<MeshRenderer>().material.GetColor("_EmissionColor").r > 1;

    static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;

    [Fact]
    public void EscapeGoesBackToTheMenuAtLevelOneWhichOpensTheTutorialOrQuits()
    {
        var quit = false;
        Action onQuit = () => quit = true;
        // Application.quitting is a static event, and in this engine Quit only raises it, so the
        // process keeps running and the handler records the call.
        Application.quitting += onQuit;
        Program.Open("Bar");
        // The level is raised to 2 first, so the check below shows that escape sets it back to 1.
        ScManager.Instance.NextLevel();
        Run("wait 0.1", "key escape");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1, level);

        Run("click OpenTutorial");
        Assert.Equal("tutorial", SceneManager.GetActiveScene().name);
        Run("key escape");
        Assert.False(quit);
        Run("key escape");
        // The handler is removed before the assertion, so a failure cannot leave it attached to
        // the static event for later tests.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void TutorialStartsFrozenOnTheExplanationThenShowsItsTarget()
    {
        Program.Open("tutorial");
        var target = characters[0];
        Assert.Equal(2, characters.Length);
        Assert.Equal(1, score.TargetsRemaining);
        Assert.NotNull(GameObject.Find("ExplanationScreen"));

        Run("click StartIntro", "wait 1");
        Assert.Equal(new Vector3(-39, 4.25f, 21), target.transform.position);
        Assert.Equal(new Vector3(35, 4.25f, 0), characters[1].transform.position);
        Assert.Null(GameObject.Find("ExplanationScreen"));
        Assert.Same(target.configuration.skin, GameObject.Find("Body").GetComponent<Image>().sprite);
        Assert.Equal(target.configuration.hairColor, GameObject.Find("Hair").GetComponent<Image>().color);
        Assert.Null(GameObject.Find("Target2"));
        Assert.False(Gameplay.Instance.isPlaying);

        Run("click BeginGame");
        Assert.True(Gameplay.Instance.isPlaying);
    }

    [Fact]
    public void BarStartsAtASpawnPointAmongADistinctCrowdThatGrowsAboveLevelThree()
    {
        Program.Open("Bar");
        // No SpawnPoint1 arrow is found while the player stands on that spot; the walking test
        // checks the same for other points.
        Assert.Equal(new Vector3(0, 0, -35), player.position);
        Assert.Null(GameObject.Find("SpawnPoint1"));
        Assert.NotNull(GameObject.Find("ExplanationScreen"));
        Assert.Equal(10, characters.Select(c => c.configuration).Select(c => (c.skin, c.eyes, c.mouth, c.hair, c.clothes, c.nose, c.skinColor, c.hairColor, c.clothesColor)).Distinct().Count());
        Assert.Equal(1, score.TargetsRemaining);

        for (int i = 0; i < 3; i++)
        {
            ScManager.Instance.NextLevel();
            Run("wait 0.1");
        }
        Assert.Equal(4, level);
        Assert.NotNull(GameObject.Find("IntroScreen"));
        Assert.NotNull(GameObject.Find("Target3"));
        Assert.Equal(15, characters.Length);
        // After three reloads the first character still has id 0, so ids start again with each
        // load.
        Assert.Equal(0, characters[0].configuration.id);
        Assert.Equal(3, score.TargetsRemaining);
    }

    [Fact]
    public void PointerAtAnEdgeTurnsTheViewUnlessWaving()
    {
        Play("Bar");
        Run("mouse 960 540", "wait 1");
        // The screen is 1920 by 1080, so (960, 540) is its centre and no turning happens.
        Assert.Equal(0, player.eulerAngles.y, 0);
        Run("mouse 10 540", "wait 1");
        // One second at the left edge turns the view to 330, that is −30: 30 degrees a second. Two
        // seconds at the right edge then go from 330 to 30, which is 60 degrees at the same rate.
        Assert.Equal(330, player.eulerAngles.y, 0);
        Run("mouse 1910 540", "wait 2");
        Assert.Equal(30, player.eulerAngles.y, 0);

        Run("down 0", "wait 1");
        // With the left button held, the same second at the right edge adds only one degree.
        Assert.Equal(31, player.eulerAngles.y, 0);
    }

    [Fact]
    public void ClickingAnArrowOrMoveToWalksThePlayerThereInASecond()
    {
        Play("Bar");
        var third = GameObject.Find("SpawnPoint3").transform.position;
        var second = GameObject.Find("SpawnPoint2").transform.position;
        // The wait gives the hover a frame to light the arrow under the pointer.
        Run("aim SpawnPoint3", "wait 0.1");
        Assert.True(Lit("SpawnPoint3"));
        Assert.False(Lit("SpawnPoint2"));

        // A press or release lasts one frame, so each is followed by a wait. Half a second after
        // the release the player has not arrived, and by 1.1 s he has.
        Run("down 0", "wait 0.1", "up 0", "wait 0.5");
        Assert.NotEqual(third, player.position);
        Run("wait 0.6");
        Assert.Equal(third, player.position);
        Assert.Null(GameObject.Find("SpawnPoint3"));
        Assert.NotNull(GameObject.Find("SpawnPoint1"));

        Run("click MoveTo 1", "wait 1.1");
        Assert.Equal(second, player.position);
        Assert.Null(GameObject.Find("SpawnPoint2"));
        Assert.NotNull(GameObject.Find("SpawnPoint3"));
    }

    [Fact]
    public void HoveringLightsAGuestAndShakingWithTheButtonHeldWavesHerOver()
    {
        var guest = Play("Bar")[1];
        // Twenty units ahead of the player's start at z −35.
        Place(guest, new Vector3(0, 0, -15));
        Run("aim " + guest.gameObject.name, "wait 0.2");
        Assert.True(guest.highlight.gameObject.activeSelf);

        var distance = Distance(guest, player);
        Run("down 0", "shake -1 0", "wait 0.5");
        // Shaking the other way leaves the distance unchanged to three decimals. The next shake
        // pulls her 3 to 4 units closer in one second.
        Assert.Equal(distance, Distance(guest, player), 3);
        Run("shake 0.2 0", "wait 1");
        Assert.True(guest.highlight2.gameObject.activeSelf);
        Assert.InRange(Distance(guest, player), distance - 4, distance - 3);
    }

    [Fact]
    public void BlockingReleasesTheWavedGuestAndSendsThoseNearByToTheCentre()
    {
        var guests = Play("Bar");
        Place(guests[1], new Vector3(0, 0, -25));
        Place(guests[2], new Vector3(10, 0, -20));
        Run("aim " + guests[1].gameObject.name, "down 0", "shake 1 0", "wait 0.2", "up 0", "down 1", "wait 2");
        Assert.False(guests[1].highlight2.gameObject.activeSelf);
        Assert.Equal(new Vector3(10, 4.25f, -20), guests[2].transform.position);
        // After the right button is held for two seconds, the waved guest has moved more than 12
        // units from the player and is within 60 of the centre point.
        Assert.True(Distance(guests[1], player) > 12);
        Assert.True(Distance(guests[1], Gameplay.Instance.centerPoint.transform) < 60);
    }

    [Fact]
    public void AGuestTooCloseRaisesAnxietyToTheLostScreenThenResetGameStartsAgain()
    {
        var guest = Play("Bar", 2).Last();
        // Three units in front of the player. After one second anxiety is 10, and one second far
        // away brings it down to 9.
        Place(guest, new Vector3(0, 0, -32));
        Run("wait 1");
        Assert.Equal(10, score.Anxiety, 0);
        Assert.Equal("negative1", guest.GetComponent<AudioSource>().clip.name);
        Place(guest, new Vector3(0, 0, 30));
        Run("wait 1");
        Assert.Equal(9, score.Anxiety, 0);

        Place(guest, new Vector3(0, 0, -32));
        // Ten more seconds close by fill the meter to 100 and bring up the lost screen.
        Run("wait 10");
        Assert.NotNull(GameObject.Find("DeadScreen"));
        Assert.Equal(100, score.anxietyMeter.value);
        Assert.Equal("death1", Gameplay.Instance.GetComponent<AudioSource>().clip.name);

        Run("click ResetGame");
        Assert.Equal(1, level);
        Assert.Equal(0, score.Anxiety);
        Assert.Null(GameObject.Find("DeadScreen"));
    }

    [Fact]
    public void WavingEveryTargetInWinsTheLevelAndNextLevelStartsTheNext()
    {
        // At level 2 the first two characters are the ones treated as targets.
        var targets = Play("Bar", 2).Take(2).ToArray();
        for (int i = 0; i < targets.Length; i++)
        {
            Place(targets[i], new Vector3(0, 0, -15));
            // Each target is held and shaken for 1.5 s and then released; the points meter counts
            // one up for each.
            Run("aim " + targets[i].gameObject.name, "down 0", "shake 1 0", "wait 1.5", "up 0", "shake 0 0");
            Assert.Equal("positive1", targets[i].GetComponent<AudioSource>().clip.name);
            Assert.Equal(i + 1, score.pointsMeter.value);
            Run("wait 1.5");
        }
        Run("wait 1.5");
        // Uses == rather than Assert.Null, which would test only the raw reference.
        Assert.All(targets, t => Assert.True(t == null));
        // The win screen names the level that comes next.
        Assert.Equal("LEVEL 3", Text("NextLevelText"));
        Assert.Equal("win1", Gameplay.Instance.GetComponent<AudioSource>().clip.name);

        Run("click NextLevel");
        Assert.Equal(3, level);
        Assert.NotNull(GameObject.Find("IntroScreen"));
    }

    [Fact]
    public void TargetNearByIsNeitherCollectedNorWorryingWithoutTheButton()
    {
        var target = Play("Bar")[0];
        Place(target, new Vector3(0, 0, -32));
        Run("wait 1");
        Assert.Equal(0, score.Anxiety);
        Assert.Equal(1, score.TargetsRemaining);
        Assert.True(target.gameObject.activeSelf);
    }

    [Fact]
    public void TutorialStepsThroughToTheBar()
    {
        Program.Open("tutorial");
        Run("click StartIntro", "click BeginGame");
        Assert.Equal("Look around the club with your mouse", Text("TutorialText"));
        Run("mouse 1900 540", "wait 2", "mouse 960 540");
        Assert.Equal("Click on the arrow to move", Text("TutorialText"));
        Run("aim SpawnPoint2", "wait 0.1", "down 0", "wait 0.1", "up 0", "wait 1.5");
        Assert.StartsWith("Left click the girl", Text("TutorialText"));

        Run("aim Character 1", "down 0", "shake 1 0", "wait 3", "up 0", "shake 0 0");
        Assert.StartsWith("Awkward!", Text("TutorialText"));
        // The tutorial stops time while the "Awkward!" message is shown, until OnClick is clicked.
        Assert.Equal(0, Time.timeScale);
        Run("click OnClick");
        Assert.StartsWith("Hurry!", Text("TutorialText"));
        Assert.Null(GameObject.Find("SpawnPoint3"));
        Run("down 1", "wait 3", "up 1");
        Assert.Equal("Look for the correct girl and wave her over", Text("TutorialText"));

        Run("aim SpawnPoint3", "wait 0.1", "down 0", "wait 0.1", "up 0", "wait 1.5");
        Run("aim Character 0", "down 0", "shake 1 0", "wait 3", "up 0", "shake 0 0");
        Assert.StartsWith("Your night is a step closer", Text("TutorialText"));
        Run("click OnClick", "wait 2.5");
        Assert.Equal("Start Playing", Text("NextLevelText"));
        Run("click FinishedTutorial");
        Assert.Equal("Bar", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TutorialLightsPulseAndXColoursTheTargetGreen()
    {
        var characters = Play("tutorial");
        var seen = new HashSet<float>();
        // Twenty samples 0.034 s apart cover about 0.68 s. Only the two intensities 0.9 and 1 may
        // show up, listed in ascending order.
        for (int i = 0; i < 20; i++)
        {
            Run("wait 0.034");
            seen.Add(Object.FindObjectsOfType<Light>()[0].intensity);
        }
        Assert.Equal(new[] { 0.9f, 1f }, seen.Order());

        // A key press lasts a single frame, and the colour is checked right after it.
        Run("key x");
        Assert.All(characters[0].GetComponentsInChildren<SpriteRenderer>(), r => Assert.Equal(Color.green, r.color));
        Assert.DoesNotContain(characters[1].GetComponentsInChildren<SpriteRenderer>(), r => r.color == Color.green);
    }
}
