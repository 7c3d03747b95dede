/*
 * Checks the rules for scoring, time, unlocking, choosing checkpoints, volumes and image fades by
 * calling MainScreen, Destinations, game and FadeImage members directly. Attack starts a Score
 * Attack game, then clears the queued messages and the score, so each trick's text and points can
 * be read alone. Course replaces the checkpoint arrays with a small hand-built layout.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests
{
  /// <summary>
  /// Clearing the queued texts and the score after the start lets each test read only its own
  /// message and points.
  /// </summary>
  static MainScreen Attack(Play p)
  {
    MainScreen ms = p.Start().Mode("buttonAttack");
    ms.EmptyTextRequests();
    ms.score = 0;
    return ms;
  }

  /// <summary>
  /// Lands after forwards, backwards and upside-down (forwards) seconds in the air; the trick's message.
  /// </summary>
  static string Jump(MainScreen ms, float forwards, float backwards, float inverted, int wheels = 4)
  {
    // The air phases run in order: forwards, then upside down, then backwards. Each is one
    // UpdateAirTime call of that many seconds, and a landing with zero time follows.
    CarValues car = GameControlManager.carValues;
    car.offGround = true;
    car.totalSpeed = 10;
    car.forwardsSpeed = 1;
    ms.UpdateAirTime(forwards);
    car.uprightLevel = -1;
    ms.UpdateAirTime(inverted);
    car.uprightLevel = 1;
    car.forwardsSpeed = -1;
    ms.UpdateAirTime(backwards);
    car.offGround = false;
    car.wheelsOnGround = wheels;
    // The zero-second call after touching down is what scores the jump and queues its text.
    ms.UpdateAirTime(0);
    return ms.PopTextRequest().text;
  }

  /// <summary>
  /// Plain air fits (10·s)²: 1 s → 100, 2.5 s → 625, 3.5 s → 1225. At 4.5 s and 5.5 s the value is
  /// 350 per second. Against the 400 for 2 s of plain air, spins give 2.5×, crazy 3×, twisting and
  /// backwards 2×, and no wheels down 0.7×.
  /// </summary>
  [Theory]
  [InlineData(1f, 0f, 0f, 4, 0, "Air +100")]
  [InlineData(1.5f, 0f, 0f, 4, 0, "Big Air +225")]
  [InlineData(2.5f, 0f, 0f, 4, 0, "Super Air +625")]
  [InlineData(3.5f, 0f, 0f, 4, 0, "Giant Air +1225")]
  [InlineData(4.5f, 0f, 0f, 4, 0, "Massive Air +1575")]
  [InlineData(5.5f, 0f, 0f, 4, 0, "Awesome Air +1925")]
  [InlineData(1f, 1f, 0f, 4, 0, "Big Spinning Air +1000")]
  [InlineData(0f, 1f, 1f, 4, 0, "Big Crazy Air +1200")]
  [InlineData(0f, 0f, 2f, 4, 0, "Big Twisting Air +800")]
  [InlineData(0f, 2f, 0f, 4, 0, "Big Backwards Air +800")]
  [InlineData(2f, 0f, 0f, 0, 0, "Big Air Smash +280")]
  [InlineData(2f, 0f, 0f, 4, 2, "Big Air Chain +400")]
  public void AirTimeIsScoredAndNamedByItsLengthAndTrick(float forwards, float backwards, float inverted, int wheels, int chain, string expected)
  {
    using Play p = new Play();
    MainScreen ms = Attack(p);
    ms.chain = chain;
    // The explosion timer takes the chain value, so the two chain cases land with a live timer and
    // the others with none.
    ms.explosionTimer = chain;
    // Any "Explosion" in the message is removed before the comparison.
    Assert.Equal(expected, Jump(ms, forwards, backwards, inverted, wheels).Replace("Explosion", ""));
    Assert.Equal(int.Parse(expected.Split('+')[1]), ms.score);
    // Landing must end the chain.
    Assert.Equal(0, ms.chain);
  }

  [Fact]
  public void AnExplosionBoostedJumpScoresLessUnderABlastName()
  {
    using Play p = new Play();
    MainScreen ms = Attack(p);
    ms.explosionTimer = 0.5f;
    string text = Jump(ms, 2, 0, 0);
    Assert.Contains(text, new[] { "Big Air Boom +160", "Big Air Bang +160", "Big Air Rocket +160", "Big Air Expolosion +160" });
    // The blast name varies among the four above, so up to 40 boosted 0.8 s jumps are tried until
    // one reads Bomb; First fails if none does.
    Assert.Equal("Air Bomb +25", Enumerable.Range(0, 40).Select(i => { ms.explosionTimer = 0.5f; return Jump(ms, 0.8f, 0, 0); }).First(t => t.Contains("Bomb")));
    // Best_Air is kept in tenths of a second, so the 2 s jumps give 20-something here.
    Assert.Equal(2, PlayerPrefs.GetInt("Best_Air") / 10);
  }

  [Fact]
  public void ShortHopsScoreNothing()
  {
    using Play p = new Play();
    MainScreen ms = Attack(p);
    GameControlManager.carValues.offGround = true;
    // Half a second in the air, then 3 s at zero speed, must both score nothing, and so must a
    // skid update with no skid.
    ms.UpdateAirTime(0.5f);
    GameControlManager.carValues.totalSpeed = 0;
    ms.UpdateAirTime(3);
    GameControlManager.carValues.offGround = false;
    ms.UpdateAirTime(0);
    ms.UpdateSkid(0);
    Assert.Equal(0, ms.score);
  }

  [Theory]
  [InlineData(1f, "Skid +100")]
  [InlineData(1.5f, "Big Skid +225")]
  [InlineData(1.6f, "Super Skid +256")]
  [InlineData(2.1f, "Awesome Skid +441")]
  public void SkidsAreScoredAndNamedByTheirLength(float seconds, string expected)
  {
    using Play p = new Play();
    MainScreen ms = Attack(p);
    GameControlManager.carValues.skidding = true;
    ms.UpdateSkid(seconds);
    GameControlManager.carValues.skidding = false;
    ms.UpdateSkid(0);
    Assert.Equal(expected, ms.PopTextRequest().text);
    // The save folder is fresh, so any skid is also a best, and that message comes second.
    Assert.Equal("Best Ever Skid!", ms.PopTextRequest().text);
    Assert.Equal(int.Parse(expected.Split('+')[1]), ms.score);
  }

  [Fact]
  public void ScoreBuysTimeUpToTheStartTimeAndTheBonusShrinksEachSecond()
  {
    using Play p = new Play();
    MainScreen ms = Attack(p);
    ms.time = 50;
    ms.AddTimeForScore(400);
    // 400 points buy 8 s here (0.02 s a point): 50 + 8 = 58.
    Assert.Equal(58, ms.time, 3);
    // A large score can only lift the clock back up to the 90 s start time.
    ms.AddTimeForScore(10000);
    Assert.Equal(90, ms.time);
    ms.timeAddMultiplier = 0.02f;
    ms.multTimer = 0.5f;
    // Over 2 s the multiplier timer, at 0.5, fires at about 0.5 s and 1.5 s, so the multiplier
    // shrinks by 1% twice.
    p.Run("wait 2");
    Assert.Equal(0.02f * 0.99f * 0.99f, ms.timeAddMultiplier, 6);
  }

  [Fact]
  public void GameOverWaitsForTheLandingAndTheMessages()
  {
    using Play p = new Play();
    MainScreen ms = Attack(p);
    p.Run("car totalSpeed 10", "car offGround true");
    ms.time = 0.5f;
    // The clock runs out while the car is in the air; game over must wait.
    p.Run("wait 2");
    Assert.Null(ms.mainPopup);
    p.Run("car offGround false", "wait 0.1");
    Assert.Null(ms.mainPopup);
    // The best-air message must be shown before the game-over popup appears.
    Assert.Contains("Best Ever AirTime!", p.Messages(15));
    Assert.IsType<GameOverPop>(ms.mainPopup);
  }

  [Fact]
  public void ModesUnlockAtTheirGoalsAndStayUnlocked()
  {
    using Play p = new Play();
    MainScreen ms = Attack(p);
    Assert.False(ms.IsChallengeUnlocked());
    PlayerPrefs.SetInt("BestRaceCheckPoints", 39);
    Assert.False(ms.IsFreerideUnlocked());
    PlayerPrefs.SetInt("BestRaceCheckPoints", 40);
    Assert.True(ms.IsFreerideUnlocked());
    ms.score = 7999;
    p.Run("wait 0.1");
    // One point under 8000 must not unlock the challenge.
    Assert.False(ms.IsChallengeUnlocked());
    ms.score = 8000;
    Assert.Equal(new[] { "New Gamemode Unlocked!", "Try Checkpoint Challenge" }, p.Messages(6).TakeLast(2));
    Assert.Contains("buttonRace: Checkpoint Challenge", p.Run("key Escape", "wait 1", "click buttonExit", "wait 1", "show"));
    // Dropping the saved checkpoints afterwards must not lock freeride again.
    PlayerPrefs.SetInt("BestRaceCheckPoints", 0);
    Assert.True(ms.IsFreerideUnlocked());
  }

  [Fact]
  public void FreerideKeepsOnlyAHigherScore()
  {
    using Play p = new Play();
    MainScreen ms = p.Start().Mode("buttonAttack");
    ms.gameType = MainScreen.GAMETYPE_FREERIDE;
    ms.score = 500;
    // In freeride, setting a lower score must leave the higher one, and the higher one stays
    // saved.
    ms.score = 300;
    Assert.Equal(500, ms.score);
    Assert.Equal(500, PlayerPrefs.GetInt("Freeride_Score"));
  }

  static Destinations Course(params Vector3[] points)
  {
    // The course replaces all three arrays with the same length and all-zero flags and rotations,
    // and gets a fresh checkpoint marker.
    Destinations d = game.dest;
    d.destPositions = points;
    d.destEuler = new Vector3[points.Length];
    d.destFlags = new int[points.Length];
    d.checkEntity = new EntityObject("primitives/hexa.gengon");
    return d;
  }

  [Fact]
  public void CheckpointsAreRankedByDistanceAndHeadingThenCut()
  {
    using Play p = new Play();
    p.Start();
    Destinations d = Course(new Vector3(0, 0, 0), new Vector3(0, 0, 10), new Vector3(0, 0, 20), new Vector3(0, 0, -10), new Vector3(30, 0, 0));
    d.checkPointIdx = 0;
    // From the origin facing +z, with point 0 the current one: the points ahead at 10 and 20 come
    // first, then the one 30 to the side, then the one 10 behind. The fifth slot is -1.
    Assert.Equal(new[] { 1, 2, 4, 3, -1 }, d.GetBestIdxs(5, Vector3.zero, new Vector3(0, 0, 1)));
    // With the extra 1.3 argument only point 1 is kept; the other slots are -1.
    Assert.Equal(new[] { 1, -1, -1 }, d.GetBestIdxs(3, Vector3.zero, new Vector3(0, 0, 1), 1.3f));
  }

  [Fact]
  public void APathOfStoredPointsIsFollowedInOrder()
  {
    using Play p = new Play();
    p.Start();
    Destinations d = Course(new Vector3(0, 0, 0), new Vector3(0, 0, 50), new Vector3(0, 0, 100), new Vector3(0, 0, 5));
    d.previousPointIdx = 2;
    d.checkPointIdx = 1;
    // Coming from point 2 to point 1, the next is point 0 and not point 3, though 3 is nearer (45
    // against 50).
    d.ChooseNextCheckPoint(d.destPositions[1]);
    Assert.Equal(0, d.checkPointIdx);
    Assert.Equal(1, d.previousPointIdx);
  }

  [Fact]
  public void AChoicePointPrefersUnvisitedCheckpoints()
  {
    using Play p = new Play();
    p.Start();
    Destinations d = Course(new Vector3(0, 0, 0), new Vector3(10, 0, 10), new Vector3(-10, 0, 10));
    GameControlManager.carValues.eulerRotation = Vector3.zero;
    // Points 1 and 2 lie at mirrored spots, so only the visited flag tells them apart; 20 repeats,
    // with the flags reset each time, keep a chance pick from passing.
    for (int i = 0; i < 20; i++)
    {
      d.destFlags = new[] { Destinations.FLAG_CHOICE, Destinations.FLAG_VISITED, 0 };
      d.previousPointIdx = -1;
      d.checkPointIdx = 0;
      d.ChooseNextCheckPoint(Vector3.zero);
      Assert.Equal(2, d.checkPointIdx);
    }
  }

  [Fact]
  public void VolumesStayInTheirRangeAndTheMusicFollows()
  {
    using Play p = new Play();
    p.Start().Run("wait 1", "click buttonAttack", "wait 1");
    game.MusicVolume = 99;
    game.EngineVolume = -3;
    // Volumes are clamped: 99 becomes MAX_VOLUME and -3 becomes 0.
    Assert.Equal(game.MAX_VOLUME, game.MusicVolume);
    Assert.Equal(0, game.EngineVolume);
    game.MusicVolume = 4;
    // The played list is joined before Run adds the retry screen; either part must show music
    // volume 4 as 0.4.
    Assert.Contains("Background1 at 0.4", string.Join(" ", AudioSource.played) + p.Run("wait 95", "click buttonRetry", "wait 1", "show"));
  }

  [Fact]
  public void FadeImageStepsTowardsItsTargetAtItsRate()
  {
    FadeImage image = new FadeImage { path = "LeftArrow", currentAlpha = 0 };
    image.AddControl();
    image.Update(0.1f);
    // 0.1 s moves the alpha by 0.2, a rate of 2 a second, and 0.2·255 = 51 in the sprite color.
    Assert.Equal(0.2f, image.currentAlpha, 5);
    Assert.Equal("255,255,255,51", image.spriteDraw.color);
    // A full second would overshoot, so the alpha stops at the target 1.
    image.Update(1);
    Assert.Equal(1, image.currentAlpha);
    image.targetAlpha = 0;
    image.Update(0.1f);
    Assert.Equal(0.8f, image.currentAlpha, 5);
    // The sprite list is static and this test does not go through Play.Start, so the image removes
    // its own sprite.
    image.RemoveSprite();
  }
}
