/*
 * A help panel that slides in and reads no input until its slide-in ends and a further 0.2 seconds
 * pass. After that, the back button or Escape starts the slide-out. When the slide-out finishes,
 * the main screen cleans this panel up and slides back in the popup it replaced.
 */
using UnityEngine;

public class HelpPopup : SlideOn
{
	//================================================================
	//variables
	public bool displaying = false;

	Priralin.UIControl_Button buttonBack;

	public float pressTimer = 0.2f;
	//================================================================
	//constructor
	public HelpPopup()
	{
		rootName = "helpPop";
		inTime = 0.4f;
		outTime = 0.4f;
		// Setting offDirection to onDirection makes the panel leave the same way it came in.
		offDirection = onDirection;
		StartSlideIn();
	}

	public override void AddControls ()
	{
		base.AddControls ();
		
		buttonBack = game.The.ui.FindControl<Priralin.UIControl_Button>("buttonBack", true);
	}

	public override void FinishedSlideIn ()
	{
		base.FinishedSlideIn ();
		displaying = true;
	}

	public override void FinishedSlideOut ()
	{
		base.FinishedSlideOut ();
		game.mainScreen.ReturnToLastPopup();
	}

	//================================================================
	//update
	public void CheckButtonPresses()
	{
		
		if (buttonBack != null && buttonBack.ClickedOnce()) {
			StartSlideOut();
		}
		if (Input.GetKeyDown (KeyCode.Escape)) {
			StartSlideOut();
		}
	}
	
	public override void Update (float elapsed)
	{
		if (displaying) {
			// pressTimer only counts down while displaying is true, so the 0.2 second input delay
			// starts when the slide-in completes.
			if (pressTimer>0) {
				pressTimer -= elapsed;
			} else CheckButtonPresses ();
		}
		
		base.Update (elapsed);
	}
}
