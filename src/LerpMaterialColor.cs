/*
 * Plays a color sequence on a Text or on a mesh material property. DoIt starts a coroutine that
 * handles each step in turn: it waits the step's delay, then blends from the previous step's
 * target (or StartColor for the first step) to this step's target. Start picks the components on
 * this object, or otherRenderer and otherText when useOnOther is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class LerpMaterialColor : MonoBehaviour {

	public bool UseForText;
	public Color StartColor;
	public string MaterialPropertyID;
	public bool useOnOther = false;
	public MeshRenderer otherRenderer;
	public Text otherText;

	[System.Serializable]
	public struct SequenceInfo
	{
		public float DelayBeforeUse;
		public float LerpSpeed;
		public Color TargetColor;
	}

	public SequenceInfo[] Sequence;

	private MeshRenderer Rend;
	private Text MyText;

	// Use this for initialization
	void Start () {

		if(!useOnOther)
		{
			Rend = GetComponent<MeshRenderer>();
			MyText = GetComponent<Text>();
		}

		else
		{
			Rend = otherRenderer;
			MyText = otherText;
		}
	}

	public void DoIt()
	{
		StartCoroutine("LerpColors");
	}
	
	IEnumerator LerpColors()
	{
		for (int i = 0; i < Sequence.Length; i++) {

			Color InitialColor;
			if(i == 0)
			{
				InitialColor = StartColor;
			}

			else
			{
				InitialColor = Sequence[i-1].TargetColor;
			}

			yield return new WaitForSeconds(Sequence[i].DelayBeforeUse);
			float timer = 0f;

			while(true)
			{
				// Unscaled time lets the blend run while paused; LerpSpeed 2 finishes a step in
				// about half a second. Color.Lerp clamps its factor, so the last write lands
				// exactly on the target.
				timer += Time.unscaledDeltaTime * Sequence[i].LerpSpeed;

				if(UseForText)
				{
					MyText.color = Color.Lerp(InitialColor, Sequence[i].TargetColor, timer);
				}

				else
				{
					Rend.material.SetColor(MaterialPropertyID, Color.Lerp(InitialColor, Sequence[i].TargetColor, timer));
				}

				yield return new WaitForFixedUpdate();

				if(timer >= 1) break;
			}

		}
	}
}
