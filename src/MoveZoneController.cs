/*
 * Runs a tutorial step in which the player passes the checkpoints under CheckpointParent in child
 * order. Only the current checkpoint is shown active and subscribed to CheckpointHit. Each hit
 * hides that checkpoint and then either arms the next one with a crossing sound or, after the
 * last, plays the final sound and clip and advances the tutorial. A borrowed center text shows the
 * progress count while the step is enabled.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MoveZoneController : MonoBehaviour
{
	[SerializeField]
	AudioClip CompletionClip;
    public AudioClip crossedSound;
    public AudioClip finalSound;
    public AudioMixerGroup group;
	[SerializeField]
	Transform CheckpointParent;
	[SerializeField]
	Material ActiveCheckpointMat;
	[SerializeField]
	Material InactiveCheckpointMat;

	int currentCheckpointIndex;
	MoveZoneCheckpoint[] checkpoints;

	[SerializeField]
	float StartingInactiveTransparency = 0.5f;

	/// <summary>
	/// For example, after 2 of 5 checkpoints the text begins "2/5 ".
	/// </summary>
	string checkpointStringFormat = "{0}/{1} ";
	CenterTextController.CenterTextHandle centerTextHandle;

	void OnEnable()
	{
		if(checkpoints == null)
			InitializeCheckpointList();

		StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0251",false);
		centerTextHandle = CenterTextController.Instance.GetTextHandle();
		centerTextHandle.text = string.Format(checkpointStringFormat, currentCheckpointIndex, checkpoints.Length) + SmartLocalization.LanguageManager.Instance.GetTextValue("0250");
	}

	void OnDisable()
	{
		StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
		CenterTextController.Instance.ReturnTextHandle(centerTextHandle);
		centerTextHandle = null;
	}

	void Start()
	{
		if(checkpoints == null)
			InitializeCheckpointList();
	}

	void InitializeCheckpointList()
	{
		int numCheckpoints = CheckpointParent.childCount;
		checkpoints = new MoveZoneCheckpoint[numCheckpoints];
		for(int i = 0; i < numCheckpoints; i++)
		{
			checkpoints[i] = CheckpointParent.GetChild(i).GetComponent<MoveZoneCheckpoint>();
			checkpoints[i].SetActiveCheckpoint(i == 0);
		}
		// Only the first checkpoint is subscribed here, and CheckpointHit passes the subscription
		// forward.
		checkpoints[0].CheckpointHitCallback += CheckpointHit;
	}

	void SetActiveStates()
	{
		for(int i = currentCheckpointIndex + 1; i < checkpoints.Length; i++)
		{
			checkpoints[i].SetActiveCheckpoint(false);
		}
	}

	void CheckpointHit()
	{
		checkpoints[currentCheckpointIndex].CheckpointHitCallback -= CheckpointHit;
		// The post-increment hides the checkpoint just hit, then advances the index.
		checkpoints[currentCheckpointIndex++].gameObject.SetActive(false);


		if(currentCheckpointIndex == checkpoints.Length)
		{
            var FinalPoint = Strafe_Utils.PlayAudioAt(finalSound, transform.position, 1, 1000, 0, group);
            FinalPoint.spatialBlend = 0;

            TutorialController.PlayClip(CompletionClip);
			TutorialController.GoToNextState(null);
		}
		else
		{
            checkpoints[currentCheckpointIndex].SetActiveCheckpoint(true);
			checkpoints[currentCheckpointIndex].CheckpointHitCallback += CheckpointHit;

            var HitPoint = Strafe_Utils.PlayAudioAt(crossedSound, transform.position, 1, 1000, 0, group);
            HitPoint.spatialBlend = 0;
        }

		centerTextHandle.text = string.Format(checkpointStringFormat, currentCheckpointIndex, checkpoints.Length) + SmartLocalization.LanguageManager.Instance.GetTextValue("0250");
	}
}
