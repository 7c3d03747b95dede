/*
 * An options panel that slides in and out like the help panel, with two rows for music and engine
 * volume. Each row has plus and minus buttons that change a volume setting on game, then rewrite
 * the row's value label by reading the setting back. The back button or Escape slides the panel
 * out, and the main screen then restores the previous popup. Input is read only after the slide-in
 * completes and a 0.2 second delay passes.
 */
using UnityEngine;
using Priralin;


public class OptionsPop : SlideOn
{
	//================================================================
	//variables
	public const int OPTION_MUSICVOL = 0;
	public const int OPTION_ENGINEVOL = 1;
	
	/// <summary>
	/// Row i is found by the name "option_" + i, and its index equals the matching OPTION_
	/// constant. NUM_OPTIONS sizes the array and both loops.
	/// </summary>
	public const int NUM_OPTIONS = 2;
	
	//controls
	public bool displaying = false;
	
	UIControl_Button buttonBack;
	
	public float pressTimer = 0.2f;
	
	//================================================================
	//constructor
	public OptionsPop()
	{
		rootName = "optionsPop";
		inTime = 0.4f;
		outTime = 0.4f;
		offDirection = onDirection;
		StartSlideIn();
	}
	
	//================================================================
	//add
	
	UIControl_Container[] optionEntries = new UIControl_Container[NUM_OPTIONS];
	
	
	public override void AddControls ()
	{
		base.AddControls ();
		
		buttonBack = game.The.ui.FindControl<UIControl_Button>("buttonBack", true);
		
		for (int i=0;i<NUM_OPTIONS;i++) {
			
			optionEntries[i] = game.The.ui.FindControl<UIControl_Container>("option_" + i, true);
			//add the details
			FillOptionText(i);
		}
	}
	
	
	//================================================================
	//utility
	
	public void FillOptionText(int idx)
	{
		//find statname text
		UIControl_Label valueLabel = optionEntries[idx].FindControl<UIControl_Label>("option_value", true);
		
		// A row without an "option_value" label is left unchanged.
		if (valueLabel==null) return;
		
		switch (idx)
		{
		case OPTION_MUSICVOL:
			valueLabel.text = ""+game.MusicVolume;
			break;
		case OPTION_ENGINEVOL:
			valueLabel.text = ""+game.EngineVolume;
			break;
			
		}
		
	}
	
    /// <summary>
    /// The label is refreshed by reading the property back, so it shows whatever value the setting
    /// holds after the change.
    /// </summary>
    public void MinusButtonPressed (int idx)
	{
		switch (idx) {
		case OPTION_ENGINEVOL:
			game.EngineVolume--;
			break;
		case OPTION_MUSICVOL:
			game.MusicVolume--;
			break;
		}
		FillOptionText(idx);
	}
	public void PlusButtonPressed (int idx)
	{
		switch (idx) {
		case OPTION_ENGINEVOL:
			game.EngineVolume++;
			break;
		case OPTION_MUSICVOL:
			game.MusicVolume++;
			break;
		}
		FillOptionText(idx);
	}
	
	
	//all control stuff in here
	public void CheckOptionButtons()
	{
		// The plus and minus buttons are looked up by name on every call. Rows that were not found
		// are skipped.
		for (int i=0;i<NUM_OPTIONS;i++) {
			if (optionEntries[i]==null) continue;
			UIControl_Button plusButton = optionEntries[i].FindControl<UIControl_Button>("opt_plus_button",true);
			if (plusButton != null && plusButton.Clicked()) {
				PlusButtonPressed(i);
			}
			UIControl_Button minusButton = optionEntries[i].FindControl<UIControl_Button>("opt_minus_button",true);
			if (minusButton != null && minusButton.Clicked()) {
				MinusButtonPressed(i);
			}
		}
	
	
	}
	//slideons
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
		
		CheckOptionButtons();
	}
	
	public override void Update (float elapsed)
	{
		if (displaying) {
			// The delay counts down only after the slide-in finishes, because displaying is set in
			// FinishedSlideIn.
			if (pressTimer>0) {
				pressTimer -= elapsed;
			} else CheckButtonPresses ();
		}
		
		base.Update (elapsed);
	}
}
