/*
 * Reveals the lines of a text-mode menu one at a time, scrolling shown lines up past a bottom
 * limit, and links the enabled entries for up/down navigation. Start finds the parent
 * DOSScreenMenuController, fills a reveal rate per line, builds navigation and then calls
 * Initialize. Initialize resets the command line, unlocks lines and commands gated by the save,
 * and drops lines flagged DisabledOnPS4. When every line is out, Update restores the selection if
 * a joystick was connected on enable.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using ProBuilder2.Common;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Networking;
using GUI_Objects;


public class DOSMenuController : SubFullOptionsMenuController
{
	public Lines[] lines;
	
	public Text startCursor;
	
	public float multiplier;
	
	public CommandLineText commandLine;
	
	private float vertOffset = 0;
	
	private bool m_shouldRefreshSelection;

	private GameObject m_lastSelection;

	[Serializable]
	public struct Lines
	{
		public GameObject line;
		
		public float delayBeforeLine;
		
		public bool enabled;

		public bool DisabledOnPS4;
	}
	
	
	
	[HideInInspector]
	public DOSScreenMenuController controller;
	
	[Serializable]
	public struct Commands
	{
		public string InputString;
		
		public bool Unlocked;
		
		public string SuccessResponse;
		
		public UnityEvent Event;
	}
	
	public Commands[] PossibleCommands;
	
	void Awake()
	{
		m_lastSelection = FirstSelected;
	}

	public void Initialize()
	{
		if(commandLine.text!=null)
		{
		commandLine.targetText = null;
		commandLine.finalText = string.Empty;
		commandLine.text.text = string.Empty;
		commandLine.manualText = true;
		commandLine.currentLetter = 0;
		commandLine.lastLetter = 0;
		}
		
		STRAFESave save = STRAFESave.GetCachedSave();

		// Each of the six DOSUnlocks counters that reaches 3 enables one line and its command,
		// pairing lines[13]..lines[18] with PossibleCommands[9]..[14]; for example, DOSUnlocks[2]
		// = 3 enables lines[15] and PossibleCommands[11].
		if(save.DOSUnlocks[0]>=3)
		{
			lines[13].enabled = true;
			PossibleCommands[9].Unlocked = true;
		}
		if(save.DOSUnlocks[1]>=3)
		{
			lines[14].enabled = true;
			PossibleCommands[10].Unlocked = true;
		}
		if(save.DOSUnlocks[2]>=3)
		{
			lines[15].enabled = true;
			PossibleCommands[11].Unlocked = true;
		}
		if(save.DOSUnlocks[3]>=3)
		{
			lines[16].enabled = true;
			PossibleCommands[12].Unlocked = true;
		}
		if(save.DOSUnlocks[4]>=3)
		{
			lines[17].enabled = true;
			PossibleCommands[13].Unlocked = true;
		}
		if(save.DOSUnlocks[5]>=3)
		{
			lines[18].enabled = true;
			PossibleCommands[14].Unlocked = true;
		}

		// Flagged entries are collected first and then removed with pbUtil.Remove, so lines ends
		// up shorter than delays, which Start filled from the full array.
		List<Lines> temp = new List<Lines>();
		foreach(Lines i in lines)
			if(i.DisabledOnPS4)
				temp.Add(i);
		foreach(Lines i in temp)
			lines = pbUtil.Remove(lines, i);
	}

	void OnEnable()
	{
		// Only a joystick present on enable makes Update reselect an entry after the reveal;
		// otherwise the selection is left alone.
		if (ReInput.controllers.joystickCount > 0)
			m_shouldRefreshSelection = true;
	}
	
	// Use this for initialization
	protected override void Start () 
	{
		controller = transform.parent.parent.GetComponent<DOSScreenMenuController>();
		foreach(Lines i in lines)
		{
			// The rate is delayBeforeLine jittered by ±20% and scaled by multiplier, and Update
			// multiplies it by frame time, so a larger value shows the line sooner.
			delays.Add((i.delayBeforeLine*UnityEngine.Random.Range(0.8f,1.2f))*multiplier);
		}
		// Navigation is built before Initialize runs, so it uses the enabled flags as they stood
		// before the save unlocks.
		SetButtonNavigation();
		Initialize();
	}

	/// <summary>
	/// Walks lines in array order and links each enabled line that has a Selectable up to the
	/// previous one and down to the next, then joins the last and first; at least one such line is
	/// needed.
	/// </summary>
	void SetButtonNavigation()
	{
		Selectable firstSelectable = null;
		Selectable lastSelectable = null;
		Selectable lastValidSelectable = null;

		for (int i = 0; i < lines.Length; ++i)
		{
			Selectable nextSelectable = lines[i].line.GetComponent<Selectable>();
			bool validSelectable = true;

			if (validSelectable && lines[i].enabled && nextSelectable != null)
			{
				if (firstSelectable == null)
					firstSelectable = nextSelectable;

				lastSelectable = nextSelectable;

				if (lastValidSelectable != null)
				{
					Navigation tempNav = lastValidSelectable.navigation;
					tempNav.selectOnDown = nextSelectable;
					lastValidSelectable.navigation = tempNav;
				}

				Navigation tempNav2 = nextSelectable.navigation;
				tempNav2.selectOnUp = lastValidSelectable;
				nextSelectable.navigation = tempNav2;

				lastValidSelectable = nextSelectable;
			}
		}

		Navigation tempNav3 = firstSelectable.navigation;
		tempNav3.selectOnUp = lastSelectable;
		firstSelectable.navigation = tempNav3;

		tempNav3 = lastSelectable.navigation;
		tempNav3.selectOnDown = firstSelectable;
		lastSelectable.navigation = tempNav3;
	}

	private List<RectTransform> createdObjs = new List<RectTransform>();
	
	private float currentLine = -1;
	private int lastLine = -1;
	
	private List<float> delays = new List<float>();
	void Update()
	{
		if(currentLine<lines.Length-1)
		{
			// Per-frame progress is capped at 0.9 so one slow frame can't skip a line; a rate of 5
			// at 60 fps adds about 0.083, showing a line every 12 frames.
			currentLine+= Mathf.Min(Time.unscaledDeltaTime*delays[lastLine+1],0.9f);
			if(Mathf.FloorToInt(currentLine)>lastLine)
			{
				lastLine = Mathf.FloorToInt(currentLine);
				// Each skipped disabled line adds one 38-unit row to vertOffset, so the following
				// lines move up into its place.
				while(lastLine<lines.Length && !lines[lastLine].enabled)
				{
					lastLine++;
					vertOffset+=38;
				}
				startCursor.text = string.Empty;
				if(lastLine<lines.Length)
				{
					if(lines[lastLine].DisabledOnPS4)
					{
						lines[lastLine].line.SetActive(false);
					}
					else
						lines[lastLine].line.SetActive(true);
					createdObjs.Add(lines[lastLine].line.GetComponent<RectTransform>());
					RectTransform newRectTrans = lines[lastLine].line.GetComponent<RectTransform>();
				
				if(lastLine!=lines.Length-1)
				{
					newRectTrans.localPosition = new Vector3(newRectTrans.localPosition.x,newRectTrans.localPosition.y + vertOffset,newRectTrans.localPosition.z);
					// A line placed below -474 scrolls every shown line up one row and hides any
					// pushed above 362, and vertOffset grows so later lines follow.
					if((newRectTrans.localPosition.y < -474f && lastLine != lines.Length-1) || (newRectTrans.localPosition.y < -588f && lastLine == lines.Length-1))
					{
						for(int i=0; i<createdObjs.Count; i++)
						{
							createdObjs[i].localPosition = new Vector3(createdObjs[i].localPosition.x, createdObjs[i].localPosition.y + 38f, createdObjs[i].localPosition.z);
							
							if(createdObjs[i].localPosition.y>362f)
								createdObjs[i].gameObject.SetActive(false);
						}
						vertOffset+=38;
					}
				}
				else
				{
					// The final line is always pinned at y -588.
					newRectTrans.localPosition = new Vector3(newRectTrans.localPosition.x,-588f,newRectTrans.localPosition.z);
				}
				}
			}
		}
		else if (m_shouldRefreshSelection)
		{
			// Clearing first makes the EventSystem treat the reselect as a change even if that
			// object was already selected.
			EventSystem.SetSelectedGameObject(null);
			EventSystem.SetSelectedGameObject(m_lastSelection);
			m_shouldRefreshSelection = false;
		}
	}

	public void SetLastSelection(GameObject selection)
	{
		m_lastSelection = selection;
	}
	
}
