using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class FlickerTargets : MonoBehaviour {

	[SerializeField]
	FlickerSettings[] TargetsForFlickering;

	[SerializeField]
	PrioritySettings[] FlickerPrioritySettings;

	[SerializeField]
	UnityEvent OnComplete;

	void OnEnable()
	{
		Initialize();
	}

	/// <summary>
	/// Builds each priority stage's object list from the targets with a matching PriorityID and
	/// hides those objects. With UseChildren, only children active at this moment are taken; each
	/// gets its own copy of the settings struct.
	/// </summary>
	public void Initialize()
	{
		for(int priorI = 0; priorI < FlickerPrioritySettings.Length; priorI++)
		{
			PrioritySettings pSettings = FlickerPrioritySettings[priorI];
			//Make sure we've been assigned a list
			if(pSettings.flickerObjects == null)
				pSettings.flickerObjects = new List<FlickerSettings>();
			else
			{	//clear the list
				pSettings.flickerObjects.Clear();
			}
			//Add all the flicker Targets
			for(int i = 0; i < TargetsForFlickering.Length; i++)
			{
				FlickerSettings fSettings = TargetsForFlickering[i];
				if(fSettings.PriorityID == priorI)
				{
					if(fSettings.UseChildren)
					{
						Transform parent = fSettings.Target.transform;
						int childCount = parent.childCount;
						for(int child = 0; child < childCount; child++)
						{
							GameObject childGameObj = parent.GetChild(child).gameObject;

							//If it's not active, skip this 
							if(!childGameObj.activeSelf)
								continue;
							
							FlickerSettings newFSettings = fSettings;
							newFSettings.Target = childGameObj;
							newFSettings.Target.SetActive(false);

							pSettings.flickerObjects.Add(newFSettings);
						}
					}
					else
					{
						fSettings.Target.SetActive(false);
						pSettings.flickerObjects.Add(fSettings);
					}
				}
			}
			//Clear some settings
			pSettings.active = false;
			pSettings.started = false;
			pSettings.priorityEndTime = 0f;

			// PrioritySettings is a struct, so the edited copy has to be written back to the
			// array.
			FlickerPrioritySettings[priorI] = pSettings;
		}
	}

	/// <summary>
	/// Stage 0 starts at once. A later stage starts when the previous stage has run past
	/// NormExitTime of its length. For example, with a length of 2 s and exit time 0.5, the next
	/// stage starts 1 s after the previous one started. An end time of 0 means the previous stage
	/// has not started.
	/// </summary>
	bool ShouldStart(int priorityNdx)
	{
		if(priorityNdx <= 0)
			return true;

		PrioritySettings pSettings = FlickerPrioritySettings[priorityNdx - 1];

		if(pSettings.priorityEndTime == 0)
			return false;

		float prevStart = pSettings.priorityEndTime - pSettings.FlickerTimeLength;
		float normalizedTime = (Time.unscaledTime - prevStart) / (pSettings.FlickerTimeLength);
		
		//Check if we're past the trigger point
		if(normalizedTime >= pSettings.NormExitTime)
			return true;

		return false;
	}

	void Update()
	{
		bool allEnded = true;
		for(int priorI = 0; priorI < FlickerPrioritySettings.Length; priorI++)
		{
			PrioritySettings pSettings = FlickerPrioritySettings[priorI];
			
			if(pSettings.HasEnded)
			{
				continue;
			}
			else
			{
				allEnded = false;
			}

			if(!pSettings.started && ShouldStart(priorI))
			{
				//Set our time to wait
				pSettings.started = true;
				pSettings.active = true;
				pSettings.priorityEndTime = Time.unscaledTime + pSettings.FlickerTimeLength;

				for(int i = 0; i < pSettings.flickerObjects.Count; i++)
				{
					//prepare a starting time
					FlickerSettings fSettings = pSettings.flickerObjects[i];
					// The first toggle happens when Time.unscaledTime passes this value. It is an
					// absolute time, one random off period from now.
					fSettings.timeUntilNextState = Time.unscaledTime + Random.Range(pSettings.MinOffTime, pSettings.MaxOffTime);
					pSettings.flickerObjects[i] = fSettings;
				}
			}
			else if(pSettings.active)
			{
				//Check for a cutoff
				if(Time.unscaledTime >= pSettings.priorityEndTime)
				{
					//Set everything to active
					for(int i = 0; i < pSettings.flickerObjects.Count; i++)
					{
						// When a stage's time is up, all of its objects are left switched on.
						pSettings.flickerObjects[i].Target.SetActive(true);
					}

					//Turn Inactive
					pSettings.active = false;
				}
				else
				{
					for(int i = 0; i < pSettings.flickerObjects.Count; i++)
					{
						FlickerSettings fSettings = pSettings.flickerObjects[i];

						//Check if it needs to flip over
						if(Time.unscaledTime >= fSettings.timeUntilNextState)
						{
							//Figure out if we're currently on or off
							if(fSettings.Target.activeInHierarchy)
							{
								//Turn it off and set the next time
								fSettings.Target.SetActive(false);
								fSettings.timeUntilNextState = Time.unscaledTime + Random.Range(pSettings.MinOffTime, pSettings.MaxOffTime);
							}
							else
							{	//turn it back on and set a next time
								fSettings.Target.SetActive(true);
								fSettings.timeUntilNextState = Time.unscaledTime + Random.Range(pSettings.MinOnTime, pSettings.MaxOnTime);
							}
						}


						pSettings.flickerObjects[i] = fSettings;
					}
				}
			}

			//Set the represenation
			FlickerPrioritySettings[priorI] = pSettings;
		}

		// Runs OnComplete once and disables the component after every stage has both started and
		// finished.
		if(allEnded)
		{
			enabled = false;
			if(OnComplete != null)
				OnComplete.Invoke();
		}
	}

	[System.Serializable]
	struct PrioritySettings
	{
		[SerializeField]
		public float MinOnTime, MaxOnTime;
		[SerializeField]
		public float MinOffTime, MaxOffTime;
		[SerializeField]
		public float FlickerTimeLength;

		[SerializeField, Range(0, 1f)]
		public float NormExitTime;

		[System.NonSerialized]
		public float priorityEndTime;
		[System.NonSerialized]
		public bool started, active;
		[System.NonSerialized]
		public System.Collections.Generic.List<FlickerSettings> flickerObjects;


		/// <summary>
		/// A stage counts as ended only after it has started and then gone inactive.
		/// </summary>
		public bool HasEnded
		{
			get
			{
				return started && !active;
			}
		}
	}

	[System.Serializable]
	struct FlickerSettings
	{
		[SerializeField]
		public GameObject Target;
		[SerializeField]
		public int PriorityID;
		[SerializeField]
		public bool UseChildren;

		[System.NonSerialized]
		public float timeUntilNextState;
	}
}
