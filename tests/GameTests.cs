using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Controls = PlayerController.Controls;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test drives the example's own scenes with its typed commands, from an empty save.
/// </summary>
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test begins from an empty save and the
    /// same random sequence (seed 0).
    /// </summary>
    public GameTests() {
        PlayerPrefs.DeleteAll();
        UnityEngine.Random.InitState(0);
        Scenes.Register(false);
    }

    /// <summary>
    /// LoadScene only records a pending scene, which takes effect at the end of a frame, so one
    /// frame must pass before Find sees the new scene's objects.
    /// </summary>
    static void Load(string scene) {
        SceneManager.LoadScene(scene);
        Program.Frames(1);
    }

    /// <summary>
    /// Commands run one after another, so each one sees the state the previous one left behind.
    /// </summary>
    static void Run(params string[] commands) => Array.ForEach(commands, Program.Execute);

    static GameObject Find(string name) => GameObject.Find(name);
    static T Get<T>(string name) => Find(name).GetComponent<T>();
    static PlayerController Ship => Get<PlayerController>("Ship");
    static Transform ShipAt(float x, float y) {
        Find("Ship").transform.position = new Vector3(x, y);
        return Find("Ship").transform;
    }
    /// <summary>
    /// Only active objects with exactly this name are counted, so spawned copies must be looked up
    /// with their "(Clone)" suffix.
    /// </summary>
    static int Count(string name) => Engine.objects.Count(go => go.name == name && go.activeInHierarchy);
    static string Scene => SceneManager.GetActiveScene().name;

    // 1. Main menu
    [Fact]
    public void MenuShowsTheSavedState() {
        PlayerPrefs.SetInt("level-1", 2);
        PlayerPrefs.SetFloat("time-1", 12.5f);
        PlayerPrefs.SetInt("level-2", 1);
        PlayerPrefs.SetFloat("sound", 0.7f);
        // Console output is captured only while the menu loads, and it is restored before any
        // assertion can throw and leave it redirected.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Load("MainMenu");
        Console.SetOut(console);

        Assert.Equal(240, Application.targetFrameRate);
        Assert.Equal(0.7f, Get<Slider>("Sound").value);
        // Levels with no saved value log as 0, as the level-10 line shows.
        Assert.Contains("level-2: 1", log.ToString());
        Assert.Contains("level-10: 0", log.ToString());
        // The saved values map to the icons: 2 is done and shows the time with two decimals (12.5
        // reads "12.50"), 1 is unlocked with an empty time, and 0 is locked.
        LevelBox first = Get<LevelBox>("Level-1"), second = Get<LevelBox>("Level-2");
        Assert.Equal("Level 1", first.uiLevel.text);
        Assert.True(first.uiIconDone.activeSelf && !first.uiIconUnlocked.activeSelf && !first.uiIconLocked.activeSelf);
        Assert.Equal("12.50", first.uiTime.text);
        Assert.True(second.uiIconUnlocked.activeSelf && !second.uiIconDone.activeSelf && !second.uiIconLocked.activeSelf);
        Assert.Equal("", second.uiTime.text);
    }

    // 2. Clear the save; level 1 is playable with no save
    [Fact]
    public void ClearingTheSaveStartsWithoutProgress() {
        PlayerPrefs.SetInt("level-2", 2);
        PlayerPrefs.SetFloat("sound", 0.9f);
        // After registering with true, the values saved above no longer count: level-2 reads 0,
        // the volume is back at 0.4, and level 1 is still unlocked.
        Scenes.Register(true);
        Load("MainMenu");

        Assert.Equal(0, PlayerPrefs.GetInt("level-2"));
        Assert.Equal(0.4f, Get<Slider>("Sound").value);
        Assert.True(Get<LevelBox>("Level-1").uiIconUnlocked.activeSelf);
        Assert.True(Get<LevelBox>("Level-2").uiIconLocked.activeSelf);
    }

    // 3. Volume
    [Fact]
    public void VolumeIsSavedAndScalesTheShipsAudio() {
        Load("MainMenu");
        Run("sound 0.5");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("sound"));
        Assert.Equal(0.5f, GlobalSettings.VolumeMultiplier);

        Run("click Play");
        // With a multiplier of 0.5, the ship's two sources read 0.5 and 0.25.
        Assert.Equal(new[] { 0.5f, 0.25f }, Find("Ship").GetComponentsInChildren<AudioSource>().Select(source => source.volume));
    }

    // 4. Start
    [Fact]
    public void MenuButtonsStartLevelsAndQuit() {
        Load("MainMenu");
        Run("click Play");
        Assert.Equal("Level-1", Scene);
        Load("MainMenu");
        Run("click Level-2");
        Assert.Equal("Level-2", Scene);

        // The scene must still be MainMenu afterwards, not Level-1, so the Play line after Quit
        // has to have no effect.
        Program.Run(new StringReader("click Quit\nclick Play"));
        Assert.Equal("MainMenu", Scene);
    }

    // 5. Fly
    [Fact]
    public void ArrowsThrustAndTurnOnlyWithTheirParts() {
        Load("Level-1");
        Run("hold UpArrow 30");
        Assert.True(Get<Rigidbody2D>("Ship").velocity.y > 2.5f);
        Assert.True(Get<ParticleSystem>("PsForward").isPlaying);
        Run("hold DownArrow 10");
        Assert.True(Get<Rigidbody2D>("Ship").velocity.y < 2.7f);
        Assert.True(Get<ParticleSystem>("PsBack1").isPlaying && !Get<ParticleSystem>("PsForward").isPlaying);

        // 25 frames of left turn reach 90 degrees; with the right-turn part damaged, the right
        // arrow must leave that angle unchanged.
        Run("hold LeftArrow 25");
        Ship.DamagePart(Controls.TurnRight);
        Run("hold RightArrow 25");
        Assert.Equal(90f, Find("Ship").transform.rotation.eulerAngles.z, 3);
    }

    // 6. Shoot
    [Fact]
    public void SpaceFiresEveryCooldownWithRecoilAndShotsDamage() {
        Load("Level-1");
        Run("hold LeftArrow 25", "hold Space 20");
        // Turned to face left, the shots' recoil pushes the ship to +2 on x, one shot hits the
        // scrap, and only one shot clone is left alive at the end.
        Assert.Equal(2f, Get<Rigidbody2D>("Ship").velocity.x, 3);
        Assert.Equal("scrap-1", Get<SpriteRenderer>("Scrap").sprite.name);
        Assert.Equal(1, Count("Shot(Clone)"));
    }

    [Fact]
    public void NoRecoilWhileBracedAgainstSomethingBehind() {
        Load("Level-1");
        // At this spot firing still spawns a shot, but the ship's velocity must stay at zero.
        ShipAt(-10f, 1.4f);
        Run("hold Space 2");
        Assert.Equal(0f, Get<Rigidbody2D>("Ship").velocity.y);
        Assert.Equal(1, Count("Shot(Clone)"));
    }

    // 7. Bomb
    [Fact]
    public void BombExplodesAfterThreeSecondsSparingButPushingThePlayer() {
        Load("Level-1");
        Run("hold LeftArrow 50", "hold B 1");
        GameObject bomb = Find("Bomb(Clone)");
        // At 50 frames a second (the timer reads 1.0 after 50 frames), 155 frames is 3.1 s, just
        // past the fuse; the next 110 frames (2.2 s) clear the explosion and the bomb.
        Run("hold 155");

        Assert.False(bomb.GetComponent<Collider2D>().isTrigger);
        Assert.Equal(1, Count("Explosion(Clone)"));
        Assert.Equal("scrap-2", Get<SpriteRenderer>("Scrap").sprite.name);
        Assert.Equal(Vector2.zero, (Vector2)Find("Main Camera").transform.position);
        Assert.True(Get<Rigidbody2D>("Ship").velocity.y > 1.5f);
        Run("hold 110");
        Assert.Equal(0, Count("Explosion(Clone)"));
        Assert.DoesNotContain(bomb, Engine.objects);
    }

    // 8. Scrap
    [Fact]
    public void ScrapBreaksInStagesUntilItIsDestroyed() {
        Load("Level-1");
        Collider2D outline = Get<Collider2D>("Scrap");
        // The point (-4, 0) lies inside the intact scrap's collider but not inside the collider of
        // the first broken stage, so each damage stage changes the shape as well as the sprite.
        Assert.Contains(outline, Physics2D.OverlapCircleAll(new Vector2(-4f, 0f), 0.01f));
        Get<Scrap>("Scrap").ReceiveDamage(1);
        Assert.Equal("scrap-1", Get<SpriteRenderer>("Scrap").sprite.name);
        Assert.DoesNotContain(outline, Physics2D.OverlapCircleAll(new Vector2(-4f, 0f), 0.01f));

        // Three points of damage in total destroy the scrap, and it is gone after one more frame.
        Get<Scrap>("Scrap").ReceiveDamage(2);
        Run("hold 1");
        Assert.Null(Find("Scrap"));
    }

    // 9. Ship damage
    [Fact]
    public void RammingScrapDestroysItAndShakesTheCamera() {
        Load("Level-1");
        Run("hold LeftArrow 25", "hold UpArrow 70");
        Assert.Null(Find("Scrap"));
        Assert.NotEqual(0f, Find("Main Camera").transform.position.x);
    }

    [Fact]
    public void HitsEjectPartsAndTheDeadlyTriggerRestartsTheLevel() {
        Load("Level-1");
        Run("hold DownArrow 100");
        // 100 frames of reverse thrust cost the ship one part: five remain, with one ejection
        // effect and one pickup spawned.
        Assert.Equal(5, Enum.GetValues<Controls>().Count(part => (Ship.availableControls & part) != 0));
        Assert.Equal(1, Count("Ejection(Clone)"));
        Assert.Single(Engine.objects, go => go.name.StartsWith("Pickup-"));

        Load("Level-2");
        PlayerController ship = Ship;
        // In Level-2 this spot touches the deadly trigger: the old ship is left with no parts, and
        // a new Ship replaces it when the level restarts.
        ShipAt(0f, -3.95f);
        Run("hold 1");
        Assert.Equal((Controls)0, ship.availableControls);
        Assert.NotSame(ship, Ship);
    }

    [Fact]
    public void LosingTheLastPartRestartsTheLevelWhicheverPartItIs() {
        Load("Level-1");
        PlayerController ship = Ship;
        ship.availableControls = Controls.Bomb;
        // The loop stops as soon as the level restarts, and gives up after 50 rounds so the test
        // cannot hang.
        for (int i = 0; i < 50 && Ship == ship; i++) {
            ship.ReceiveDamage(5);
            Run("hold 1");
        }
        Assert.NotSame(ship, Ship);
    }

    // 10. Regain
    [Fact]
    public void PickupIsCollectedOnlyAfterHalfASecond() {
        Load("Level-1");
        Ship.DamagePart(Controls.Back);
        // 15 frames is 0.3 s, too early for the pickup to be collected even when the ship sits on
        // it.
        Run("hold 15");
        Vector3 pickup = Find("Pickup-Back(Clone)").transform.position;
        ShipAt(pickup.x, pickup.y);
        Run("hold 1");
        Assert.Equal((Controls)0, Ship.availableControls & Controls.Back);

        ShipAt(0f, 0f);
        Run("hold UpArrow 80");
        Assert.Equal(Controls.Back, Ship.availableControls & Controls.Back);
        Assert.Null(Find("Pickup-Back(Clone)"));
    }

    // 11. Hazards
    [Fact]
    public void BlackholeDestroysAllButThePlayer() {
        Load("Level-1");
        Find("Scrap").transform.position = new Vector3(-10f, 1.5f);
        ShipAt(-10f, -1.4f);
        Run("hold 2");
        Assert.Null(Find("Scrap"));
        Assert.NotNull(Find("Ship"));
    }

    [Fact]
    public void GravityFieldPullsWhatIsInsideAndShowsIt() {
        Load("Level-1");
        // A ship at y = 6 is inside the field, which pulls it upward and sets the animator flag;
        // back at the origin, the flag clears.
        ShipAt(0f, 6f);
        Run("hold 10");
        Assert.True(Get<Rigidbody2D>("Ship").velocity.y > 0f);
        Assert.True(Get<Animator>("GravityField").GetBool("gravityActive"));
        ShipAt(0f, 0f);
        Run("hold 2");
        Assert.False(Get<Animator>("GravityField").GetBool("gravityActive"));
    }

    [Fact]
    public void WormholeMovesAndLaunchesTheShip() {
        Load("Level-1");
        ShipAt(4f, 0f);
        Run("hold 1");
        // Entering the wormhole at (4, 0) moves the ship to y = 16 and launches it at 5 on x.
        Assert.Equal(16f, Find("Ship").transform.position.y, 3);
        Assert.Equal(5f, Get<Rigidbody2D>("Ship").velocity.x);
        Assert.True(Get<Animation>("WormholeExit").isPlaying);
    }

    // 12. Finish a level
    [Fact]
    public void ReachingTheGoalSavesTheLevelAndUnlocksTheNext() {
        Load("Level-1");
        Run("hold 50");
        Assert.Equal("1.0", Get<Text>("Timer").text);
        Run("hold RightArrow 25", "hold UpArrow 80");

        Assert.NotNull(Find("PostGameScreen"));
        Assert.Equal(2, PlayerPrefs.GetInt("level-1"));
        // 50 + 25 + 80 frames is 155 frames, about 3.1 s, which falls within this range.
        Assert.InRange(PlayerPrefs.GetFloat("time-1"), 2.5f, 3.5f);
        Assert.Equal(1, PlayerPrefs.GetInt("level-2"));
        Run("click Next");
        Assert.Equal("Level-2", Scene);
    }

    [Fact]
    public void BestTimeIsKeptAndTheLastLevelLeadsToTheMenu() {
        PlayerPrefs.SetFloat("time-2", 0.1f);
        Load("Level-2");
        Run("hold 10");
        ShipAt(0f, 16f);
        // Ten frames (0.2 s) is slower than the saved 0.1 s, so the best time must stay, and Retry
        // must close the post-game screen.
        Run("hold 1", "click Retry");
        Assert.Equal(0.1f, PlayerPrefs.GetFloat("time-2"));
        Assert.Null(Find("PostGameScreen"));

        ShipAt(0f, 16f);
        // Next from the last level leads back to the menu, and Escape in a level does the same.
        Run("hold 1", "click Next");
        Assert.Equal("MainMenu", Scene);
        Load("Level-1");
        Run("hold Escape 1");
        Assert.Equal("MainMenu", Scene);
    }

    // 13. HUD
    [Fact]
    public void HudShowsTheShipsPartsAndTheFrameRate() {
        Load("Level-1");
        Ship.DamagePart(Controls.Shot);
        Run("hold 1");
        // A damaged part's icon is greyed to 0.3, and an intact part's icon stays white.
        Assert.Equal(new Color(0.3f, 0.3f, 0.3f), Get<Image>("Icon-Shot").color);
        Assert.Equal(new Color(1f, 1f, 1f), Get<Image>("Icon-Bomb").color);
        Assert.Equal("FPS: 50", Get<Text>("FPS").text);
    }
}
