/*
 * Plays whole game scenarios through the Play host: each test starts in a fresh data folder,
 * clicks buttons, presses keys, sets car values and waits by command, then checks the drawn screen
 * text, saved preferences and game objects. Play.Start resets the static world but leaves the
 * saved files in place, so calling it a second time shows what survives a restart. A few tests
 * drive a screen, an effect or the checkpoint data directly instead of going through the menus.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class JobTests
{
  [Fact]
  public void FrontMenuOffersTheModesKeepsLockedOnesAndQuitsOnEscape()
  {
    using Play p = new Play();
    // The one-second wait before reading the screen or clicking recurs after every fresh start and
    // menu change in these tests.
    string screen = p.Start().Run("wait 1", "show");
    Assert.Contains("buttonAttack: Score Attack", screen);
    // The locked labels carry the unlock goals that ModesUnlockAtTheirGoalsAndStayUnlocked checks:
    // 8000 points and 40 checkpoints.
    Assert.Contains("buttonRace: Locked (8000 points)", screen);
    Assert.Contains("buttonFree: Locked (40 checkpoints)", screen);
    // Clicking the two locked buttons must leave the game on the main menu.
    p.Run("click buttonRace", "wait 0.1", "click buttonFree", "wait 1");
    Assert.Equal(MainScreen.GAMETYPE_MAINMENU, game.mainScreen.gameType);
    // Run returns the host's output for its commands joined together, so the whole string is the
    // quit notice.
    Assert.Equal("the game quit\n", p.Run("key Escape", "wait 0.1"));
  }

  [Fact]
  public void ScoreAttackScoresAJumpAndEndsInGameOverWithTheBest()
  {
    using Play p = new Play();
    MainScreen ms = p.Start().Mode("buttonAttack");
    Assert.InRange(ms.time, 89, 90);
    // About 2.55 s in the air at speed 30 is expected to score as a 2.5 s Super Air: 625 = 25².
    p.Run("car totalSpeed 30", "car forwardsSpeed 30", "car offGround true", "wait 2.55", "car offGround false");
    // Reading 100 s of messages lets the 90 s clock run out, so the game-over screen follows.
    var seen = p.Messages(100);
    Assert.Contains("Super Air +625", seen);
    Assert.Contains("Time Low!", seen);
    string screen = p.Run("show");
    Assert.Contains("overLine1: 625 Points", screen);
    Assert.Contains("overLine2: Best Ever Score!!", screen);
    // With a fresh data folder, any landed score is a best, and it is kept under this key.
    Assert.Equal(625, PlayerPrefs.GetInt("BestAttackScore"));
  }

  [Fact]
  public void ChallengeMarksTheNextCheckpointPointsArrowsAndCountsIt()
  {
    using Play p = new Play();
    PlayerPrefs.SetInt("Challenge_Unlocked", 1);
    MainScreen ms = p.Start().Mode("buttonRace");
    Destinations d = game.dest;
    // The point the car starts from must carry the start flag.
    Assert.NotEqual(0, d.destFlags[d.previousPointIdx] & Destinations.FLAG_START);
    Vector3 next = d.destPositions[d.checkPointIdx];
    Assert.Contains("object hexa.gengon at " + next, p.Run("show"));
    Vector3 to = next - GameControlManager.carValues.position;
    // Atan2(x, z) turns the offset to the checkpoint into a yaw in degrees, where 0 faces +z.
    float heading = (float)(Math.Atan2(to.x, to.z) * 180 / Math.PI);
    // Yawing 90° less than that heading leaves the checkpoint on the car's right, so the right
    // arrow must show at 0.70 alpha.
    p.Run("car eulerRotation 0," + (heading - 90) + ",0", "wait 1");
    Assert.Contains("sprite RightArrow alpha 0.70", p.Run("show"));
    p.Run("car eulerRotation 0," + (heading + 90) + ",0", "wait 1");
    Assert.Contains("sprite LeftArrow alpha 0.70", p.Run("show"));
    float time = ms.time;
    // Driving to a spot offset by (10, 0, 10), about 14 units from the checkpoint, must still
    // count it and add time.
    p.Run("car position " + Play.At(next + new Vector3(10, 0, 10)), "wait 0.1");
    Assert.True(ms.time > time);
    string screen = p.Run("show");
    Assert.Contains("heightText: Check: 1", screen);
    Assert.Contains("sound SFX1 at 0.3", screen);
    // Running 80 s of frames lets the clock run out, so the game-over lines show the bests.
    p.Messages(80);
    screen = p.Run("show");
    Assert.Contains("overLine1: Best Score: 200", screen);
    Assert.Contains("overLine2: Best Checkpoints: 1", screen);
    // The file format is a point count, then for each point an "Index : n" line, a position, an
    // euler rotation and a flag number.
    File.WriteAllText(p.dir + "/Destinations.txt", "1\nIndex : 0\n0,20,0\n0,0,0\n3\n");
    // A course of one point must still start; the task's 10 s limit fails the test instead of
    // letting it hang.
    Assert.True(Task.Run(() => p.Start("LOCAL_DESTINATIONS").Mode("buttonRace")).Wait(10000));
  }

  [Fact]
  public void FreerideHasNoClockAndKeepsTheBestScore()
  {
    using Play p = new Play();
    PlayerPrefs.SetInt("Freeride_Unlocked", 1);
    MainScreen ms = p.Start().Mode("buttonFree");
    float time = ms.time;
    // 1.55 s in the air is expected to score as a 1.5 s Big Air, 225 = 15², while the freeride
    // clock stays still.
    p.Run("car totalSpeed 30", "car forwardsSpeed 30", "car offGround true", "wait 1.55", "car offGround false", "wait 0.1");
    Assert.Equal(time, ms.time);
    Assert.Equal(225, PlayerPrefs.GetInt("Freeride_Score"));
    Assert.Contains("timeText: 225", p.Run("show"));
  }

  [Fact]
  public void HudShowsTheCarAndQueuesMessagesAndHints()
  {
    using Play p = new Play();
    p.Start().Mode("buttonAttack");
    // Speed 40 shows as 100, and height 33.5 shows as 33. About two seconds after the 90 s start,
    // the clock reads 1:28.
    string screen = p.Run("car totalSpeed 40", "car forwardsSpeed 40", "car position 1,33.5,2", "car offGround true", "wait 1", "show");
    Assert.Contains("scoreText: Score: 0", screen);
    Assert.Contains("timeText: Time: 1:28", screen);
    Assert.Contains("speedText: Speed: 100", screen);
    Assert.Contains("heightText: Height: 33", screen);
    Assert.Contains("infoText: Air Time: 1\n", screen);
    // The start hints slide in one after another; Messages keeps each text only once, in the order
    // it first appears.
    var seen = p.Messages(55);
    Assert.Equal(new[] { "Do Crazy Stunts", "To Score Points", "And Get More Time", "Tilt The Screen To Steer", "Press The Screen To Brake", "Press Screen To Brake/Reverse" }, seen);
  }

  [Fact]
  public void BarrelsSmashOnceCountInTheAirAndStayFound()
  {
    using Play p = new Play();
    MainScreen ms = p.Start().Mode("buttonAttack");
    Vector3 barrel = game.collect.collectPositions[0];
    // Moving the airborne car to within about 6.4 units of the first barrel must smash it and
    // start a chain of 1.
    p.Run("car totalSpeed 10", "car offGround true", "wait 1", "car position " + Play.At(barrel + new Vector3(5, 0, 4)), "wait 0.1");
    Assert.Equal(1, ms.chain);
    Assert.Contains("object Medium at " + barrel, p.Run("show"));
    Assert.Contains("Barrels Found: 1/5", p.Messages(8));
    // A second start, with the saves left in place, must remember the barrel as found and draw it
    // in yellow.
    p.Start();
    Assert.Equal(1, game.collect.collectablesFound);
    Assert.Contains("object BarrelYellow at " + barrel, p.Run("show"));
  }

  [Fact]
  public void FlipPutsTheCarOnTheLastCheckpointFacingTheCurrentOne()
  {
    using Play p = new Play();
    PlayerPrefs.SetInt("Challenge_Unlocked", 1);
    // Three points: point 0 carries flag 1 and is the car's last checkpoint; point 2, straight
    // ahead along +z, is the current one.
    File.WriteAllText(p.dir + "/Destinations.txt", "3\nIndex : 0\n0,20,0\n0,0,0\n1\nIndex : 1\n100,20,100\n0,0,0\n0\nIndex : 2\n0,20,60\n0,0,0\n0\n");
    p.Start("LOCAL_DESTINATIONS").Mode("buttonRace");
    Destinations d = game.dest;
    Assert.Equal(2, d.checkPointIdx);
    // The car is upside down (z 180) between the points; flipping must put it on point 0 with zero
    // rotation, which faces point 2.
    p.Run("car position 50,20,50", "car eulerRotation 0,0,180", "click buttonFlip", "wait 0.1");
    Assert.Equal(new Vector3(0, 20, 0), GameControlManager.carValues.position);
    Assert.Equal(Vector3.zero, GameControlManager.carValues.eulerRotation);
    Assert.True(GameControlManager.Reset);
    // Reaching point 2 while facing backwards must make point 1 the next checkpoint.
    p.Run("car eulerRotation 0,180,0", "car position 0,20,60", "wait 0.1");
    Assert.Equal(1, d.checkPointIdx);
  }

  [Fact]
  public void PauseStopsTheGameResumesOpensHelpAndExitsToTheMenu()
  {
    using Play p = new Play();
    MainScreen ms = p.Start().Mode("buttonAttack");
    p.Run("click buttonPause", "wait 1");
    Assert.IsType<PausePop>(ms.mainPopup);
    // The clock is read while the game is paused; it must then drop once the game resumes for a
    // second.
    float time = ms.time;
    Assert.True(GameControlManager.Paused);
    p.Run("click buttonResume", "wait 1");
    Assert.Null(ms.mainPopup);
    Assert.True(ms.time < time);
    // Escape must open the pause menu again, and its Help button must open the help popup.
    p.Run("key Escape", "wait 1", "click buttonHelp", "wait 1");
    Assert.IsType<HelpPopup>(ms.mainPopup);
    p.Run("click buttonBack", "wait 1");
    Assert.IsType<PausePop>(ms.mainPopup);
    p.Run("click buttonExit", "wait 1");
    Assert.IsType<FrontMenuPop>(ms.mainPopup);
  }

  [Fact]
  public void OptionsChangeTheVolumesAndKeepThem()
  {
    using Play p = new Play();
    // Two minus clicks on the first option and one on option_1 must show 8 and 9; the restart
    // below expects these as music and engine volumes.
    p.Start().Run("wait 1", "click buttonOptions", "wait 1", "click opt_minus_button", "wait 0.1", "click opt_minus_button", "wait 0.1", "click option_1/opt_minus_button", "wait 0.1");
    string screen = p.Run("show");
    Assert.Contains("option_value: 8", screen);
    Assert.Contains("option_value: 9", screen);
    p.Run("click buttonBack", "wait 1");
    Assert.IsType<FrontMenuPop>(game.mainScreen.mainPopup);
    // A second start must load the volumes set in the options.
    p.Start();
    Assert.Equal(8, game.MusicVolume);
    Assert.Equal(9, game.EngineVolume);
  }

  [Fact]
  public void HelpTellsHowToPlayAndGoesBack()
  {
    using Play p = new Play();
    Assert.Contains("How To Play", p.Start().Run("wait 1", "click buttonHelp", "wait 1", "show"));
    p.Run("click buttonBack", "wait 1");
    Assert.IsType<FrontMenuPop>(game.mainScreen.mainPopup);
  }

  [Fact]
  public void StatsShowTheSavedBestsAndReturnToThePause()
  {
    using Play p = new Play();
    PlayerPrefs.SetInt("Best_Air", 25);
    PlayerPrefs.SetInt("BestRaceCheckPoints", 12);
    MainScreen ms = p.Start().Mode("buttonAttack");
    string screen = p.Run("click buttonPause", "wait 1", "click buttonStats", "wait 1", "show");
    // Best_Air is kept in tenths of a second, so the saved 25 shows as 2.5s.
    Assert.Contains("statAir: Best Air: 2.5s", screen);
    Assert.Contains("statCheckpoints: Challenge Checkpoints: 12", screen);
    screen = p.Run("click buttonBack", "wait 1", "show");
    Assert.IsType<PausePop>(ms.mainPopup);
    Assert.Contains("button buttonResume", screen);
  }

  [Fact]
  public void GameOverRetriesTheSameModeOrExitsToTheMenu()
  {
    using Play p = new Play();
    MainScreen ms = p.Start().Mode("buttonAttack");
    // Waiting 95 s runs the 90 s clock out, so the game-over popup with Retry is up.
    p.Run("wait 95", "click buttonRetry", "wait 1");
    Assert.Null(ms.mainPopup);
    Assert.Equal(MainScreen.GAMETYPE_SCOREATTACK, ms.gameType);
    Assert.InRange(ms.time, 89, 90);
    p.Run("wait 95", "click buttonExit", "wait 1");
    Assert.IsType<FrontMenuPop>(ms.mainPopup);
  }

  /// <summary>
  /// Keeps the last choice and parameter that a popup reports.
  /// </summary>
  class Listener : Messenger
  {
    public int choice, param;

    public override void ChoiceMade(int choice, int param)
    {
      this.choice = choice;
      this.param = param;
    }
  }

  [Fact]
  public void ChoicePopReportsThePressedButtonAndTheParameter()
  {
    using Play p = new Play();
    Listener listener = new Listener();
    p.Start().Run("wait 1");
    // The popup is installed by hand on the running main screen; it must hand back its parameter,
    // 7, together with the button number.
    game.mainScreen.mainPopup = new ChoicePop(listener, "Sure?", "Yes", "No", 7);
    string screen = p.Run("wait 1.5", "show");
    Assert.Contains("message_text: Sure?", screen);
    Assert.Contains("button button2: No", screen);
    p.Run("click button2", "wait 1");
    Assert.Equal(2, listener.choice);
    Assert.Equal(7, listener.param);
  }

  [Fact]
  public void CheckpointEditorAddsEachKindDrawsThemAndDeletesTheNearest()
  {
    using Play p = new Play();
    p.Start("LOCAL_DESTINATIONS", "DEBUG_DESTINATIONS");
    // Key D on a course with no points must not print the "cannot do" notice.
    Assert.DoesNotContain("cannot do", p.Run("key D", "wait 2.1"));
    // Each editor button is held for 0.1 s and then released, with 2 s between adds. Jump, Fire2
    // and Fire3 must add points with flags 1, 2 and 0, drawn as yellow, red and blue barrels.
    p.Run("car position 10.5,1.25,-3", "axis Jump 1", "wait 0.1", "axis Jump 0", "wait 2",
          "car position 20,0,0", "axis Fire2 1", "wait 0.1", "axis Fire2 0", "wait 2",
          "car position 30,0,0", "axis Fire3 1", "wait 0.1", "axis Fire3 0", "wait 2");
    Assert.Equal(new[] { 1, 2, 0 }, game.dest.destFlags);
    string screen = p.Run("show");
    Assert.Contains("object BarrelYellow at (10.5, 1.25, -3)", screen);
    Assert.Contains("object BarrelRed at (20, 0, 0)", screen);
    Assert.Contains("object BarrelBlue at (30, 0, 0)", screen);
    // At x = 22 the nearest point is the red one at x = 20, so D deletes it, and a restart loads
    // only the other two.
    p.Run("car position 22,0,0", "key D", "wait 0.1");
    p.Start("LOCAL_DESTINATIONS");
    Assert.Equal(new[] { new Vector3(10.5f, 1.25f, -3), new Vector3(30, 0, 0) }, game.dest.destPositions);
  }

  [Fact]
  public void BarrelEditorAddsAtTheCarAndDeletesTheNearest()
  {
    using Play p = new Play();
    Assert.DoesNotContain("cannot do", p.Start("LOCAL_COLLECABLES").Run("key D", "wait 2.1"));
    // With B adding at (5,0,5) and (50,0,0), D at (45,0,0) removes the nearer (50,0,0), and the
    // remainder is saved to Collectables.txt.
    p.Run("car position 5,0,5", "key B", "wait 2.1", "car position 50,0,0", "key B", "wait 2.1", "car position 45,0,0", "key D", "wait 0.1");
    Assert.True(File.Exists(Path.Combine(p.dir, "Collectables.txt")));
    p.Start("LOCAL_COLLECABLES");
    Assert.Equal(new[] { new Vector3(5, 0, 5) }, game.collect.collectPositions);
  }

  /// <summary>
  /// Counts the fade-out callbacks; each one returns false.
  /// </summary>
  class Fader : GameScreen
  {
    public int fadedOut;

    public override bool OnFadedOut(int option)
    {
      fadedOut++;
      return false;
    }
  }

  /// <summary>
  /// Runs a screen at 30 frames a second and returns the alpha of the first thing drawn in the last
  /// frame, or 0 if nothing was drawn.
  /// </summary>
  static float Frame(GameScreen screen, int frames)
  {
    for (int i = 0; i < frames; i++)
    {
      screen.Update(1f / 30);
      GUI.drawn.Clear();
      screen.OnGUI();
    }
    // The drawn line reads "<name> alpha <a> at ...", so word 2 is the alpha even when the name is
    // empty.
    return GUI.drawn.Count == 0 ? 0 : float.Parse(GUI.drawn[0].Split(' ')[2], System.Globalization.CultureInfo.InvariantCulture);
  }

  [Fact]
  public void ScreenFadesOutToBlackCallingBackOnceAndFadesIn()
  {
    Fader fader = new Fader();
    fader.Init();
    fader.FadeOut(1);
    // 16 frames make about 0.53 s of a 1 s fade, which rounds to 0.5 at one decimal.
    Assert.Equal(0.5f, Frame(fader, 16), 1);
    Assert.Equal(1, Frame(fader, 60));
    Assert.Equal(1, fader.fadedOut);
    // After the first frame the 2 s fade-in still draws full black; 30 more frames, about 1 s in,
    // give 0.5, and after 40 more frames nothing is drawn.
    fader.FadeIn(2);
    Assert.Equal(1, Frame(fader, 1));
    Assert.Equal(0.5f, Frame(fader, 30), 1);
    Assert.Equal(0, Frame(fader, 40));
  }

  [Fact]
  public void ParticleSystemCreatorGivesANewInstanceOfTheEffect()
  {
    GameObject first = ParticleSystemCreator.Create(ParticleSystemType.ShipSideBoosterLeft);
    Assert.Equal("NewLeftBooster", first.name);
    // Each call must give a separate object, and each one is added to the shared world list.
    Assert.NotSame(first, ParticleSystemCreator.Create(ParticleSystemType.ShipSideBoosterLeft));
    Assert.Contains(first, GameObject.world);
  }

  [Fact]
  public void ExplosionMovesAtItsVelocity()
  {
    using Play p = new Play();
    p.Start();
    GameObject explosion = Explosion.Create(new Vector3(1, 2, 3), new Vector3(3, 0, 0), Explosion.Type.Medium);
    p.Run("wait 1");
    // Starting at x = 1 and moving at 3 a second for 1 s, the explosion should be at x ≈ 4.
    Assert.Equal(4, explosion.transform.position.x, 2);
  }

  [Fact]
  public void GridCheckpointsFillFiftyByFifty()
  {
    using Play p = new Play();
    p.Start();
    game.dest.SetupGridDests();
    Assert.Equal(2500, game.dest.destPositions.Length);
    // 103 = 2·50 + 3, and the expected (200, 50, 300) fits x = 100·2 and z = 100·3 at height 50.
    Assert.Equal(new Vector3(200, 50, 300), game.dest.destPositions[103]);
  }
}
