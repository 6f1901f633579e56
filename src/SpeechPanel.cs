/*
 * Shows queued dialogue lines one at a time on a label, advancing when the left mouse button is
 * released. Each click fades the label out, takes the next line, then fades it back in. Clicks are
 * ignored from the start of that fade-out until the fade-in passes half opacity. When the queue is
 * empty, a click runs postRoutine, clears the HUD input flag and destroys the panel.
 */
using UnityEngine;

using System.Collections.Generic;

using Holoville.HOTween;

public class SpeechPanel : MonoBehaviour
{
	public UILabel label;
	public VoidDelegate postRoutine;
	
	Color startColor;
	Tweener alphaTween;

	List<string> dialogues;
	string currentString;
	
	bool isEnabled;

	public void AddDialogue(string text)
	{
		dialogues.Add(text);
	}
	
	void Awake()
	{
		startColor = label.color;
		// The label keeps its colour but starts fully transparent, so the first line fades in from
		// nothing.
		label.color = new Color(startColor.r, startColor.g, startColor.b, 0);
		
		dialogues = new List<string>();
		isEnabled = true;
		// Stays set for the panel's lifetime and is cleared only by the final click.
		StrataHUDManager.GUI_INPUT_MODE = true;
	}
					     
	void Update()
	{
		if (!isEnabled)
		{
			return;
		}
		
		if (Input.GetMouseButtonUp(0))
		{
			if (dialogues.Count > 0)
			{
				if (alphaTween != null)
				{
					// Killing any running tween stops two colour tweens from driving the label at
					// once.
					alphaTween.Kill ();
				}
				
				SetCurrentString();
				alphaTween = HOTween.To (label, 0.75f, new TweenParms()
				                                  .Prop ("color", new Color(startColor.r, startColor.g, startColor.b, 0))
				                                  .UpdateType (UpdateType.TimeScaleIndependentUpdate)
				                                  .OnComplete (() => 
				{
					DisplayText();
				}));
			}
			else
			{
				if (postRoutine != null)
				{
					postRoutine();
				}
				
				StrataHUDManager.GUI_INPUT_MODE = false;
				NGUITools.Destroy(gameObject);
			}
		}
	}

	public void SetCurrentString()
	{
		// Blocks input until DisplayText turns it back on, and needs a non-empty queue.
		isEnabled = false;
		currentString = dialogues[0];
		dialogues.RemoveAt(0);
	}

	public void DisplayText()
	{
		label.text = currentString;
		
		alphaTween = HOTween.To (label, 0.75f, new TweenParms()
		                         .Prop ("color", startColor)
		                         .UpdateType (UpdateType.TimeScaleIndependentUpdate)
		                         .OnUpdate (() => 
		{
			// Input returns partway through the fade-in rather than waiting for OnComplete.
			if (label.color.a >= 0.5f)
			{
				isEnabled = true;
			}
		}));
	}


}
