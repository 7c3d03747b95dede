/*
 * Runs the in-game screen for a driving game. Each frame, if a popup is open the car is paused and
 * only the popup updates. Otherwise the screen checks checkpoints, scores jumps and skids,
 * refreshes the HUD labels, reads buttons and counts down the timer until game over. Scores, best
 * values, hint progress and unlocked modes persist in PlayerPrefs. Messages are queued in a
 * TextRequest linked list and shown one at a time through SlideText. Popups swap through mainPopup
 * and returnPop, which allows one level of back navigation. AddStartControls must run before
 * NewGame, because NewGame writes to timeText without a null check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Priralin;

/// <summary>
/// A node in the first-in, first-out queue of messages waiting to slide on screen. The tail node's
/// next is null.
/// </summary>
public class TextRequest
{
	//variables
	public string text;
	
	public TextRequest next = null;
}

public class MainScreen : GameScreen
{
	//================================================================
	//variables
	
	public const int GAMETYPE_MAINMENU = -1;
	/// <summary>
	/// A negative gameType means the main menu: Update opens a FrontMenuPop whenever gameType is
	/// below zero and no popup is showing.
	/// </summary>
	public const int GAMETYPE_NONE = 0;
	public const int GAMETYPE_SCOREATTACK = 1;
	public const int GAMETYPE_RACE = 2;
	public const int GAMETYPE_FREERIDE = 3;
	
	public int gameType = GAMETYPE_MAINMENU;
	
	/// <summary>
	/// These are starting times in seconds, which NewGame also uses as maxTime, the cap on any time
	/// bonus.
	/// </summary>
	public const float START_TIME_RACE = 60;
	public const float START_TIME_SCORE = 90;
	
	public UIControl drivingHud = null;
	public UIControl_Label infoText = null;
	public UIControl_Label scoreText = null;
	public UIControl_Label timeText = null;
	public UIControl_Label speedText = null;
	public UIControl_Label heightText = null;
	public UIControl_Button buttonPause = null;
	public UIControl_Button buttonFlip = null;
		
	public FadeImage leftArrow = null;
	public FadeImage rightArrow = null;

	/// <summary>
	/// Points and checkpoints turn into seconds through timeAddMultiplier. Each full second of
	/// play, counted in multTimer, multiplies it by timeReducer, so bonuses shrink as a run goes
	/// on.
	/// </summary>
	public float maxTime = 0;
	public float timeAddMultiplier = 0;
	public float timeReducer = 0;
	public float multTimer = 0;
	
	public SlideOn mainPopup = null; //current pause, pause over end popup
	/// <summary>
	/// This holds the popup to slide back in when a sub popup closes. Each switch overwrites it, so
	/// only one level is remembered.
	/// </summary>
	public SlideOn returnPop = null;
	/// <summary>
	/// This is the message currently sliding, or null. When it is null, UpdateText pops the next
	/// queued message.
	/// </summary>
	public SlideText slideInfo = null;
	
	private int _score = 0;
	public float airTime;
	public float skidTime;
	public float explosionTimer;
	public int chain;
	
	private float timeForwards;
	private float timeBackwards;
	private float timeInverted;
	
	/// <summary>
	/// These cache the last values written to each label, so text is only rebuilt on a change.
	/// Setting them to -1, or lastInfo to a string GetInfo never returns, forces a rewrite on the
	/// next frame.
	/// </summary>
	private int lastScore = -1;
	private int lastTime = -1;
	private int lastSpeed = -1;
	private int lastHeight = -1;
	private string lastInfo = "----";
		
	public float time;
	public float hintsTimer = -1;
	
	/// <summary>
	/// This counts checkpoints reached in the current run. It is shown on the height label in race
	/// mode and checked for the freeride unlock.
	/// </summary>
	int checkPointsDone = 0;

	//TextRequest head and tail - to queue a list of text to display
	private TextRequest textRequestHead = null;
	private TextRequest textRequestTail = null;

	//first lot are generic
	public const int NUM_HINTS = 3;
	/// <summary>
	/// hintsDone is persisted under "HintsDone", so hints already seen in earlier runs are not
	/// repeated.
	/// </summary>
	public int hintsDone = 0;
	
	public const int CHECKPOINT_SCORE = 200;
	
	public const int UNLOCK_CHALLENGE_POINTS = 8000;
	public const int UNLOCK_FREERIDE_CHECKPOINTS = 40;
	
	/// <summary>
	/// At the race start, a checkpoint gives 1200 × 0.005 = 6 seconds. In score attack, 100 points
	/// give 100 × 0.02 = 2 seconds.
	/// </summary>
	public const float TIME_ATTACK_STARTMULTIPLIER = 0.02f;
	public const float RACE_STARTMULTIPLIER = 0.005f;
	public const float RACE_STARTCHECKTIME = 20.0f*60;
	
	/// <summary>
	/// These factors are applied once per second. After 60 seconds, the race multiplier is about
	/// 0.005 × 0.997^60 ≈ 0.0042, and the score attack multiplier is about 0.02 × 0.99^60 ≈ 0.011.
	/// </summary>
	public const float TIME_ATTACK_REDUCER = 0.99f;
	public const float RACE_REDUCER = 0.997f;
	
	public const float LOW_TIME = 20.0f;
	
	/// <summary>
	/// checkUnlock is set by NewGame only when the mode's unlock is still pending; CheckUnLock
	/// clears it after announcing. checkLowtime makes the low-time warning fire once per run.
	/// bAgain decides whether OnFadedOut starts a new game.
	/// </summary>
	public bool checkUnlock = false;
	
	public bool checkLowtime = false;
	public bool bAgain = true;
	//================================================================
	//constructor
	public MainScreen()
	{
	}

	//getter and setters
	public int score
	{
		// In freeride, the score is a running total kept in PlayerPrefs across sessions. Reads
		// return the stored value, and "score += n" adds to that stored total.
		get {
			//if freeride, always return saved score
			if (gameType == GAMETYPE_FREERIDE) {
				return PlayerPrefs.GetInt("Freeride_Score", 0);
			}
			return _score;
		}
		// In freeride the setter writes to PlayerPrefs only when the new value is larger. _score
		// is always updated too.
		set {
			//if freeride, then save if new best
			if (gameType == GAMETYPE_FREERIDE) {
				if (value > PlayerPrefs.GetInt("Freeride_Score", 0)) {
					PlayerPrefs.SetInt("Freeride_Score", value);
				}
			}
			_score = value;
		}
	}
	
	public override void OnActivate ()
	{
		AddStartControls();
	}
	
	public override void OnDeactivate()
	{
		Cleanup ();
	}
	
	/// <summary>
	/// This builds the HUD and caches its labels and buttons. NewGame, UpdateText and
	/// CheckButtonPresses read these references, so this must run first; OnActivate does that.
	/// </summary>
	public void AddStartControls()
	{
		drivingHud = UISystem.CreateControl<UIControl>("drivingHud");
		
		game.The.ui.Add<UIControl>(drivingHud,true, -1);
		
		infoText = game.The.ui.FindControl<UIControl_Label>("infoText",true);
		scoreText = game.The.ui.FindControl<UIControl_Label>("scoreText",true);
		timeText = game.The.ui.FindControl<UIControl_Label>("timeText",true);
		speedText = game.The.ui.FindControl<UIControl_Label>("speedText",true);
		heightText = game.The.ui.FindControl<UIControl_Label>("heightText",true);
		
		infoText.MakeInfoUnique ();
		scoreText.MakeInfoUnique ();
		timeText.MakeInfoUnique ();
		speedText.MakeInfoUnique ();
		heightText.MakeInfoUnique ();
		
		buttonPause = game.The.ui.FindControl<UIControl_Button>("buttonPause",true);
		buttonFlip = game.The.ui.FindControl<UIControl_Button>("buttonFlip",true);
	}	
	
	/// <summary>
	/// The start position is chosen uniformly among the destinations flagged FLAG_START. The first
	/// loop counts them, and the second walks to the chosen one. For example, if indices 2, 5 and 9
	/// are flagged and choice is 1, index 2 is skipped and index 5 is used. With no flagged points,
	/// the car keeps the fixed fallback pose set at the top.
	/// </summary>
	public void ChooseStartPosition()
	{
		
		GameControlManager.carValues.eulerRotation= new Vector3(0,0,0);
		GameControlManager.carValues.position = new Vector3(108,22.6f,-151);
			
		int numDestPoints = game.dest.destPositions.Length;
		
		//first count number of potential start points;
		int numStartChoice = 0;
		for (int i=0;i<numDestPoints;i++) {
			int flagVal = game.dest.destFlags[i];
			if ((flagVal&Destinations.FLAG_START) >0) numStartChoice++;								
		}
		
		if (numStartChoice<1) {
			return;
		}
		
		int choice = UnityEngine.Random.Range (0,numStartChoice);
		int startIdx = 0;
		for (int i=0;i<numDestPoints;i++) {
			int flagVal = game.dest.destFlags[i];
			if ((flagVal&Destinations.FLAG_START) >0) {
				if (choice==0) {
					startIdx = i;
					break;
				}
				else {
					choice --;
				}
			}
		}
		
		GameControlManager.carValues.eulerRotation= game.dest.destEuler [startIdx];
		// The car is placed 2 units above the destination point.
		GameControlManager.carValues.position = game.dest.destPositions[startIdx] + new Vector3(0,2,0);

		// In race mode, the start point becomes the current checkpoint index, and the first real
		// checkpoint is picked relative to it. gameType must be set before NewGame calls this.
		if (gameType == GAMETYPE_RACE) {
			game.dest.checkPointIdx = startIdx;
			game.dest.previousPointIdx = -1;
			game.dest.ChooseNextCheckPoint	(game.dest.destPositions[startIdx]);
		} else {
			game.dest.StopRenderCheckPoint();
		}
	}
	
	//================================================================
	//Start
	public void DoHint (int idx)
	{
		// Valid hint numbers are 1 to 3. Any other value queues nothing and leaves hintsTimer
		// unchanged. hintsTimer sets the wait before the following hint.
		switch (idx) 
		{
		case 1:
			AddTextRequest ("Tilt The Screen To Steer");
			hintsTimer = 10;
			break;
		case 2:
			AddTextRequest ("Press The Screen To Brake");
			hintsTimer = 30;
			break;
		case 3:
			AddTextRequest ("Press Screen To Brake/Reverse");
			hintsTimer = 30;
			break;
		}
	}
	
	/// <summary>
	/// Starting with hintsDone at 0, hint 1 appears after NewGame's 10 second delay. Hint 2 follows
	/// 10 seconds later, and hint 3 after another 30. Once hintsDone reaches NUM_HINTS, the method
	/// does nothing. Progress is saved after each hint.
	/// </summary>
	public void UpdateHints (float elapsed)
	{
		if (hintsDone>=NUM_HINTS) {
			return;
		}
		
		if (hintsTimer>0) {
			hintsTimer-= elapsed;
		} else {
			hintsDone++;
			DoHint (hintsDone);
			PlayerPrefs.SetInt ("HintsDone",hintsDone);
		}
	}
	
	/// <summary>
	/// A checkpoint counts as reached within 16 units on the horizontal plane, ignoring height. A
	/// negative index means no checkpoint is active. Each hit plays a sound, picks the next
	/// checkpoint, adds capped time and 200 points, and bumps the counter.
	/// </summary>
	public void CheckCheckPoints ()
	{
		int cp = game.dest.checkPointIdx;
		if (cp<0) return;
		
		Vector3 dp = game.dest.destPositions [cp];
		Vector3 r = dp - GameControlManager.carValues.position;
		r.y = 0;
		float dist = r.magnitude;
		if (dist<16) {
			SoundManager.The().PlaySFX(1,0.3f,true);
			game.dest.ChooseNextCheckPoint (dp);
			time+= RACE_STARTCHECKTIME*timeAddMultiplier;
			if (time>maxTime) time = maxTime;
			score+=CHECKPOINT_SCORE;
			checkPointsDone++;
		}
	}
	
	/// <summary>
	/// This resets the run for the current gameType. The message queue is emptied first, so old
	/// messages are dropped before the mode's intro lines are queued. GameControlManager.Restart is
	/// raised, and the car is unpaused at the end.
	/// </summary>
	public void NewGame()
	{
		EmptyTextRequests ();

		checkUnlock = false;
		// The colour string is written as red, green, blue and alpha. This undoes the red colour
		// set by the low-time warning in Update.
		timeText.info.color = "219,180,81,255";
		checkLowtime = true;
		
		if (gameType == GAMETYPE_SCOREATTACK) {
			if (!IsChallengeUnlocked()) {
				checkUnlock = true;
			}
		}
		
		if (gameType == GAMETYPE_RACE) {
			if (!IsFreerideUnlocked()) {
				checkUnlock = true;
			}
		}
		
		if (gameType == GAMETYPE_RACE) {
			GameControlManager.carValues.isChallenge = true;
		} 
		else {
			GameControlManager.carValues.isChallenge = false;
		}
		
		game.The.PlayNextBackground();
		
		hintsDone = PlayerPrefs.GetInt("HintsDone");
		hintsTimer = 10;
		
		GameControlManager.Restart = true;

		//choose start position
		ChooseStartPosition();
		
		
		//-------- then initailise variable
		ClearAirTimes ();
		skidTime = 0;
		GameControlManager.carValues.totalSpeed = 0;
		GameControlManager.carValues.forwardsSpeed = 0;
		lastScore = -1;
		lastTime = -1;
		lastSpeed = -1;
		lastHeight = -1;
		
		// Writing the backing field does not touch the persisted freeride total, which the score
		// property keeps returning in that mode.
		_score = 0;
		
		checkPointsDone = 0;
			
		if (gameType == GAMETYPE_RACE) {
			time = START_TIME_RACE;
			timeAddMultiplier = RACE_STARTMULTIPLIER;
			timeReducer = RACE_REDUCER;
			maxTime = START_TIME_RACE;

			AddTextRequest("Checkpoints Give Time");
			AddTextRequest(".. And Points");
			
		} else if (gameType == GAMETYPE_SCOREATTACK) {
			time = START_TIME_SCORE;
			timeAddMultiplier = TIME_ATTACK_STARTMULTIPLIER;
			timeReducer = TIME_ATTACK_REDUCER;
			maxTime = START_TIME_SCORE;
			
			AddTextRequest ("Do Crazy Stunts");
			AddTextRequest ("To Score Points");
			AddTextRequest ("And Get More Time");
			
		} else if (gameType == GAMETYPE_FREERIDE) {
			time = START_TIME_SCORE;
			timeAddMultiplier = TIME_ATTACK_STARTMULTIPLIER;
			timeReducer = TIME_ATTACK_REDUCER;
			maxTime = START_TIME_SCORE;
			
			AddTextRequest ("Run Free!");
			
		}
		
		

		multTimer = 0;
		
		GameControlManager.Paused = false;
		
		game.collect.StartRenderAll();
	}
	
	
	/// <summary>
	/// Once the best score attack result reaches 8000, the unlock flag is saved, and later calls
	/// return true from the flag alone.
	/// </summary>
	public bool IsChallengeUnlocked ()
	{
		//first check if we're already unlocked

		if (PlayerPrefs.GetInt("Challenge_Unlocked")>0) {
			return true;
		}
		
		//otherwise check if we've done the unlock goal
		
		int best = PlayerPrefs.GetInt("BestAttackScore",0);
		if (best >= UNLOCK_CHALLENGE_POINTS) {
			PlayerPrefs.SetInt("Challenge_Unlocked",1);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// This works like the challenge unlock, using the best checkpoint count in a race against
	/// UNLOCK_FREERIDE_CHECKPOINTS.
	/// </summary>
	public bool IsFreerideUnlocked ()
	{
		//first check if we're already unlocked
		if (PlayerPrefs.GetInt("Freeride_Unlocked")>0) {
			return true;
		}
		
		//otherwise check if we've done the unlock goal
		
		int best = PlayerPrefs.GetInt("BestRaceCheckPoints",0);
		if (best >= UNLOCK_FREERIDE_CHECKPOINTS) {
			PlayerPrefs.SetInt("Freeride_Unlocked",1);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Times are truncated to tenths of a second, and a label appears only at 0.6 seconds or more.
	/// Air time takes priority over skid time. For example, airTime 1.27 gives at = 12 and the text
	/// "Air Time: 1.2". Below the threshold, the result is an empty string.
	/// </summary>
	public string GetInfo ()
	{
		string res = string.Empty;
		
		int at = (int)(airTime*10);
		int st = (int)(skidTime*10);
		
		if (at>5) {
			res = "Air Time: " + (at/10.0f);
		} else if (st>5) {

			res = "Skid Time: " + (st/10.0f);
		}

		
		return res;
	}
	
	public void AddTextRequest (string tex)
	{
		TextRequest tr = new TextRequest();
		tr.text = tex;
		
		if (textRequestTail==null) {
			textRequestHead = tr;
			textRequestTail = tr;
		} else {
			textRequestTail.next = tr;
			textRequestTail = tr;
		}
	}
	
	/// <summary>
	/// The queue must not be empty: with a null head, trRes is null and the write to trRes.next
	/// throws. When head equals tail, popping the single node clears both ends.
	/// </summary>
	public TextRequest PopTextRequest ()
	{
		TextRequest trRes = textRequestHead;
		if (textRequestHead == textRequestTail) {
			textRequestHead = null;
			textRequestTail = null;
		} else {
			textRequestHead = trRes.next;
		}

		trRes.next = null;
		return trRes;
	}
	
	public void EmptyTextRequests ()
	{
		while (textRequestHead!=null) {
			PopTextRequest ();
		}
	}
	
	//popup options
	public override void SlideFinished ()
	{
		// Clearing slideInfo lets UpdateText start the next queued message on its next call.
		slideInfo = null;
	}
	
	/// <summary>
	/// The current popup's controls are removed but the popup itself is kept in returnPop.
	/// ReturnToLastPopup can then slide it back in when the options panel finishes sliding out.
	/// </summary>
	public void SwitchToOptions()
	{
		if (mainPopup!=null) {
			mainPopup.RemoveControls();
			returnPop = mainPopup;
		}
		mainPopup = new OptionsPop ();
	}
	
	public void SwitchToStats()
	{
		if (mainPopup!=null) {
			mainPopup.RemoveControls();
			returnPop = mainPopup;
		}
		mainPopup = new StatsPopup ();
	}
	
	public void SwitchToHelp()
	{
		if (mainPopup!=null) {
			mainPopup.RemoveControls();
			returnPop = mainPopup;
		}
		mainPopup = new HelpPopup ();
	}
	
	/// <summary>
	/// Sub popups call this from FinishedSlideOut. returnPop is not cleared, so it still refers to
	/// the restored popup afterwards.
	/// </summary>
	public void ReturnToLastPopup()
	{
		if (mainPopup!=null) mainPopup.Cleanup();
		mainPopup = returnPop;
		if (mainPopup!=null) mainPopup.StartSlideIn ();
	}
	
	/// <summary>
	/// In freeride, scoreText shows a fixed caption and timeText shows the score. lastTime is
	/// reused there with the value 999, so the caption is written only once. In other modes, the
	/// score label is clamped to 999999 for display, but change detection uses the raw score. Speed
	/// is shown as 2.5 × totalSpeed, truncated. In race, the height label shows the checkpoint
	/// count instead. The message queue advances at the end: the active slide is updated, or the
	/// next request starts sliding.
	/// </summary>
	public void UpdateText (float elapsed)
	{
		
		//score
		if (gameType == GAMETYPE_FREERIDE) {
			int displayScore = 999;
			if (scoreText != null) {
				if (lastTime != displayScore) 
				{
					scoreText.text = "   Total Score";
					lastTime = displayScore;
				}
			}
			if (timeText != null) {
				displayScore = score;
				if (lastScore != displayScore) 
				{
					timeText.text = "" + displayScore;
					lastScore = displayScore;
				}
			}
		} else {
			if (scoreText != null) {
				int displayScore = score;
				if (displayScore>999999) displayScore = 999999;
				if (lastScore != score) 
				{
					scoreText.text = "Score: " + displayScore;
					lastScore = score;
				}
			}
			
			if (timeText != null) {
				int displayTime = (int)time;
				if (lastTime != displayTime) 
				{
					timeText.text = "Time: " + game.FormatTime (displayTime);
					lastTime = displayTime;
				}
			}
		}
		
		if (infoText != null) {
			string tempInfo = GetInfo ();
			if (lastInfo != tempInfo) {
				infoText.text = tempInfo;
				lastInfo = tempInfo;
			}

		}
		
		if (speedText != null) {
			int tempSpeed = (int)(2.5f * GameControlManager.carValues.totalSpeed);
			if (lastSpeed != tempSpeed) {
				speedText.text = "Speed: " + tempSpeed;
				lastSpeed = tempSpeed;
			}
		}
		
		if (heightText != null) {
			if (gameType != GAMETYPE_RACE) {
				int tempHeight = (int)(GameControlManager.carValues.position.y);
				if (lastHeight != tempHeight) {
					heightText.text = "Height: " + tempHeight;
					lastHeight = tempHeight;
				}
			} else {
				int tempHeight = checkPointsDone;
				if (lastHeight != tempHeight) {
					heightText.text = "Check: " + tempHeight;
					lastHeight = tempHeight;
				}
			}

		}
		
		if (slideInfo!=null) {
			slideInfo.Update (elapsed);
		}
		else if (textRequestHead!=null) {
			TextRequest tr = PopTextRequest();
			slideInfo = new SlideText(this,tr.text);
		}
	}
	
	public void UnPause()
	{
		if (mainPopup!=null) mainPopup.Cleanup ();
		mainPopup = null;
	}
	
	public void Restart()
	{
		UnPause ();
		NewGame();
	}
	
	/// <summary>
	/// This stops the checkpoint, zeroes the timer and compares results with the saved bests,
	/// writing any new best. Score attack uses one best, and race tracks score and checkpoints
	/// separately. For example, a score of 12000 against a best of 15000 gives "Great Score
	/// Attack". In other modes, both lines stay empty. Setting mainPopup pauses play on the next
	/// Update.
	/// </summary>
	public void GameOver()
	{
		game.dest.StopRenderCheckPoint();
		time = 0;
		string top = string.Empty;
		string bottom = string.Empty;
		if (gameType == GAMETYPE_SCOREATTACK) {
					
				
			int best = PlayerPrefs.GetInt("BestAttackScore",0);
			
			top = "" + score + " Points";
			if (score > best) {
				bottom = "Best Ever Score!!";
				
				
				PlayerPrefs.SetInt("BestAttackScore",score);
				
				
			} else if (score>10000) {
				bottom = "Great Score Attack";
				
			} else {
				bottom = "Score Attack";
				
			}
			
		} else if (gameType == GAMETYPE_RACE){
			int best = PlayerPrefs.GetInt("BestRaceScore",0);
			int bestCheck = PlayerPrefs.GetInt("BestRaceCheckPoints", 0);
			top = "Score: " + score;
			if (score>best) {
				top = "Best Score: " + score;
				PlayerPrefs.SetInt ("BestRaceScore",score);
			}
			
		
			bottom = "Checkpoints: " + checkPointsDone;
			if (checkPointsDone>bestCheck) {
				bottom = "Best Checkpoints: "  + checkPointsDone;
				PlayerPrefs.SetInt ("BestRaceCheckPoints", checkPointsDone);
			}
		}
		mainPopup = new GameOverPop(top,bottom);
		
	}
	
	public void ClearAirTimes()
	{
		airTime = 0;
		
		timeBackwards = 0;
		timeForwards = 0;
		
		timeInverted = 0;
	}
	
	
	/// <summary>
	/// The pause button is checked first; Escape opens the same PausePop.
	/// </summary>
	public void CheckButtonPresses ()
	{
		if (buttonPause != null && buttonPause.ClickedOnce()) {
			mainPopup = new PausePop();
		} else if (Input.GetKeyDown (KeyCode.Escape)) {
			mainPopup = new PausePop();
		}
		
		// The flip button puts the car back at the last checkpoint position when one exists. It is
		// turned to face the current checkpoint on the horizontal plane, and FromToRotation from
		// +Z gives that heading. Without a previous point, the car pose is not changed. Either
		// way, Reset is raised and the air timers are cleared, so the move is not scored as a
		// jump.
		if (buttonFlip != null && buttonFlip.ClickedOnce()) {
			//reset to previous pos with new orientation
			//check we have a good pos
			if (game.dest.previousPointIdx>=0) {
				
				Vector3 newDir = game.dest.destPositions[game.dest.checkPointIdx] - game.dest.lastCheckPos;
				newDir.y = 0;
				newDir.Normalize ();
				Quaternion newRot = Quaternion.FromToRotation (new Vector3(0,0,1), newDir);
				Vector3 eulerAng = newRot.eulerAngles;
				GameControlManager.carValues.eulerRotation = eulerAng;
				GameControlManager.carValues.position = game.dest.lastCheckPos;
			}
			
			GameControlManager.Reset = true;
			ClearAirTimes ();
		}
	}
	
	/// <summary>
	/// For example, 100 points at a multiplier of 0.02 add 2 seconds, and the total is capped at
	/// maxTime.
	/// </summary>
	public void AddTimeForScore (int score)
	{
		time += score * timeAddMultiplier;
		if (time > maxTime) time = maxTime;
	}
	
	/// <summary>
	/// While airborne above speed 1, this builds total, forward, backward and inverted air time. On
	/// the first grounded frame, a jump of 0.6 seconds or more is scored. Air time in tenths is
	/// squared, up to 35 tenths; anything longer raises baseM instead. For example, 42 tenths gives
	/// 35² = 1225 with baseM 42/35 = 1.2 and the adjective "Massive". Spinning both ways adds ×2.5,
	/// making the total (int)(3.0 × 1225) = 3675. Landing with no wheels down multiplies by 0.7.
	/// With no chain, a live explosionTimer multiplies by 0.4.
	/// </summary>
	public void UpdateAirTime (float elapsed)
	{
		if (GameControlManager.carValues.offGround) {
			if (GameControlManager.carValues.totalSpeed>1) {
				//no flying till we've got some momentum
				
				airTime+= elapsed;
				
				if (GameControlManager.carValues.forwardsSpeed>0) {
					timeForwards += elapsed;
				} else {
					timeBackwards += elapsed;
				}
				
				if (GameControlManager.carValues.uprightLevel<0) {
					timeInverted+= elapsed;
				}
			}
		} else {
			//not off the ground all the tests to see what we've done
			int displayAirTime = (int)(airTime*10);
			
			if (displayAirTime>5)
			{		
				
				int baseScore = 1; //if just big air
				int airM = 35; //max time to count to
				
				float baseM = 1.0f;
				int scoretime = displayAirTime;
				
				
				if (scoretime>airM) {
					//over 3.5 already getting big, so modify multiplier and new score.
					baseM = (float)displayAirTime/airM;
					scoretime = airM;
				}
			
				baseScore = scoretime*scoretime;	
				string adjective = string.Empty;
				bool considerBiggerAir=false;
				//adjectives
				if (displayAirTime>50) {
					adjective = "Awesome ";
				} 
				else if (displayAirTime>40) {
					adjective = "Massive ";
				} else if (displayAirTime>30) {
					adjective = "Giant ";
				} else if (displayAirTime>20) {
					adjective = "Super ";
				} else if (displayAirTime>10){
					adjective = "Big ";
					considerBiggerAir = true;
				} 
				
				string trick = "Air ";
				string noun = string.Empty;
				
				if ((timeBackwards>0.3f)&&(timeForwards>0.3f)) {
				
					if (timeInverted>0.3f) {
					 	trick = "Crazy ";
						considerBiggerAir = true;
						baseM*=3;
					}
					else {
						trick = "Spinning ";
						baseM*=2.5f;
					}
					
					noun = "Air ";
					
				} else if (timeInverted>0.3f) {
					 trick = "Twisting ";
					 noun = "Air ";
					baseM*=2.0f;
				}
				else if (timeBackwards>timeForwards) {
					trick = "Backwards ";
					noun = "Air ";
					baseM*=2.0f;
				}
				
				if (GameControlManager.carValues.wheelsOnGround<1) {
					noun = "Smash ";
					baseM*=0.7f;
				}
				
				// A chain jump replaces the noun and skips the explosion penalty. Each grounded
				// frame resets chain to 0.
				if (chain > 0) {
					//overwrite so we can do big chain jumps
					noun = "Chain ";
				} else {
					
					if (explosionTimer>0) {	
						baseM*=0.4f;
						int choice = UnityEngine.Random.Range (0,4);
						if (choice ==0) noun = "Boom ";
						 else if (choice ==1) noun = "Bang ";
						 else if (choice ==2) noun = "Rocket ";
						 else if (considerBiggerAir) noun = "Expolosion ";
						 else noun = "Bomb ";
					} 
				}
				baseScore = (int)(baseM*baseScore);
				
				string stText = string.Concat (adjective,trick,noun);
				AddTextRequest (stText + "+" + baseScore);
				
				
				
				// "Best_Air" stores tenths of a second. The trick's name and score are saved
				// whenever the score beats the stored best.
				int best = PlayerPrefs.GetInt("Best_Air");
				score += baseScore;
				
				AddTimeForScore(baseScore);						
				if (displayAirTime > best) {
					AddTextRequest ("Best Ever AirTime!");
					PlayerPrefs.SetInt ("Best_Air", displayAirTime);
				}
				
				int bestTrickScore = PlayerPrefs.GetInt("Best_Trick_Score",0);
				if (baseScore>bestTrickScore) {
					PlayerPrefs.SetString("Best_Trick_Name",stText);
					PlayerPrefs.SetInt("Best_Trick_Score",baseScore);
				}
			}			
			
			ClearAirTimes ();
			
			// explosionTimer only counts down while the car is on the ground.
			if (explosionTimer>0) explosionTimer -= elapsed;
			
			chain = 0;
		}
	}
	
	/// <summary>
	/// Skid time accumulates while skidding and is scored on the first frame without a skid. Tenths
	/// are squared: 1.8 seconds gives 18 tenths, 324 points and "Super Skid +324". Skids under 0.6
	/// seconds are discarded.
	/// </summary>
	public void UpdateSkid (float elapsed)
	{
		if (GameControlManager.carValues.skidding) {
			skidTime+= elapsed;
		} else {
			int displaySkidTime = (int)(skidTime*10);
			if (displaySkidTime>5) {		
				int baseScore =  displaySkidTime*displaySkidTime;
				AddTimeForScore(baseScore);
				score += baseScore;
				
				string stText = string.Empty;
				if (displaySkidTime > 20) {
					stText = "Awesome ";
				} else if (displaySkidTime>15) {
					stText = "Super ";
				} else if (displaySkidTime > 10) {
					stText = "Big ";
				}
				
				AddTextRequest (stText + "Skid " + "+" + baseScore);
				
				int best = PlayerPrefs.GetInt("Best_Skid");
				if (displaySkidTime > best) {
					AddTextRequest ("Best Ever Skid!");
					PlayerPrefs.SetInt ("Best_Skid", displaySkidTime);
				}
			}			
			
			skidTime = 0;
		}
	}
	
	/// <summary>
	/// Outside race mode, the arrow images are removed and dropped. In race mode, they are created
	/// on first use, hidden. One fades to 0.7 when the direction to the checkpoint is more than
	/// about 45 degrees from the car's heading, since the dot product is below 0.7. The cross
	/// product's y sign picks the side. A target on the car's left gives a positive y and shows the
	/// left arrow.
	/// </summary>
	public void UpdateArrows (float elapsed)
	{

		if (gameType != GAMETYPE_RACE) {
			if (leftArrow!=null) {
				leftArrow.RemoveSprite();
				leftArrow =null;
			}
			
			if (rightArrow!=null) {
				rightArrow.RemoveSprite();
				rightArrow =null;
			}
			return;
		}
		
		if (leftArrow==null) {
			leftArrow = new FadeImage();
			leftArrow.path = "LeftArrow";
			leftArrow.currentAlpha = 0;
			leftArrow.targetAlpha = 0;
			leftArrow.position = new Vector2(0.02f,0.5f);
			leftArrow.AddControl();			
		}
		
		if (rightArrow==null) {
			rightArrow = new FadeImage();
			rightArrow.path = "RightArrow";
			rightArrow.currentAlpha = 0;
			rightArrow.targetAlpha = 0;
			rightArrow.position = new Vector2(0.88f,0.5f);
			rightArrow.AddControl ();
		}
		
		int cp = game.dest.checkPointIdx;
		if (cp<0) return;
		
		Vector3 dp = game.dest.destPositions [cp];
		Vector3 r = dp - GameControlManager.carValues.position;
		r.y = 0;
		r.Normalize ();
		
		Vector3 rCar = new Vector3(0,0,1);
		
		Quaternion quat = Quaternion.Euler (GameControlManager.carValues.eulerRotation);
		rCar = quat*rCar;
		rCar.y = 0;
		rCar.Normalize ();
		
		float dot = Vector3.Dot (r,rCar);
		
		leftArrow.targetAlpha = 0;
		rightArrow.targetAlpha = 0;
		
		if (dot<0.7f) {
			if (Vector3.Cross (r,rCar).y > 0) {
				leftArrow.targetAlpha = 0.7f;
			} else {
				rightArrow.targetAlpha = 0.7f;
			}
		}
		
		leftArrow.Update (elapsed);
		rightArrow.Update(elapsed);		
	}
	
	/// <summary>
	/// The else branch checks checkpoints. NewGame sets checkUnlock only for score attack and race,
	/// so freeride never reaches it. Unlocks are announced mid-run and saved at once.
	/// </summary>
	public void CheckUnLock ()
	{
		if (!checkUnlock) return;
		if (gameType == GAMETYPE_SCOREATTACK) {
			if (score >= UNLOCK_CHALLENGE_POINTS) {
				PlayerPrefs.SetInt("Challenge_Unlocked",1);
				AddTextRequest("New Gamemode Unlocked!");
				AddTextRequest ("Try Checkpoint Challenge");
				checkUnlock = false;
			}
		}
		else {
			if (checkPointsDone >= UNLOCK_FREERIDE_CHECKPOINTS) {
				PlayerPrefs.SetInt("Freeride_Unlocked",1);
				AddTextRequest("New Gamemode Unlocked!");
				AddTextRequest ("Try Freeride");
				checkUnlock = false;
			}
		}
	}
	
	/// <summary>
	/// With a popup open, the car is paused and only the popup runs. Otherwise the gameplay steps
	/// run in order. Game over waits until time has run out, the car is grounded, and no message is
	/// queued or sliding, so a final landing is scored and shown first. Arrows update in both
	/// cases.
	/// </summary>
	public override bool Update (float elapsed)
	{

		if (gameType < 0 && mainPopup == null) {
			mainPopup = new FrontMenuPop();
		}
		
		if (mainPopup != null) {
			GameControlManager.Paused = true;
			//display pause menu
			mainPopup.Update(elapsed);
		} else {
			GameControlManager.Paused = false;
			
			CheckCheckPoints ();
			UpdateAirTime(elapsed);
			UpdateSkid (elapsed);
			UpdateText (elapsed);
			
			CheckButtonPresses ();

			if (gameType != GAMETYPE_FREERIDE) {
				//----------check for end game conditions
				
				//timer down
				time -= elapsed;
				if (time < 0 && !GameControlManager.carValues.offGround 
				    && textRequestHead == null && slideInfo==null) GameOver ();
				
				//check for low time
				if (time <= LOW_TIME && checkLowtime) {
					AddTextRequest ("Time Low!");
					timeText.info.color = "193,27,29,255";
					checkLowtime = false;
				}
				
				multTimer += elapsed;
				// The multiplier decays once per whole elapsed second. A long frame can apply
				// several steps at once.
				while (multTimer>1) {
					timeAddMultiplier*=timeReducer;
					multTimer--;
				}
			}//no timer for freeride
			
			UpdateHints (elapsed);
			CheckUnLock ();
		}
		
		UpdateArrows (elapsed);
			
		return base.Update (elapsed);
	}
	
	/// <summary>
	/// drivingHud doubles as the flag that the HUD is present, so a second call does nothing.
	/// </summary>
	public void Cleanup ()
	{
		if (drivingHud != null) {
			game.The.ui.Remove(drivingHud);
			drivingHud = null;
			infoText = null;
			scoreText = null;
			buttonFlip = null;
			buttonPause = null;
		}
	}
	
	/// <summary>
	/// After a fade, the HUD is removed, unused assets are unloaded and a collection is forced. A
	/// new game starts only when bAgain is set.
	/// </summary>
	public override bool OnFadedOut (int option)
	{
		base.OnFadedOut (option);
		
		
		Cleanup ();
		
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		if (bAgain) NewGame ();
		return false;
	}
}
