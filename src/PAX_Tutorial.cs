/*
 * A slide tutorial that moves through Slides when the player clicks the Next or Prev colliders. It
 * closes on Return or Escape, or when paging past the last slide. While it is open,
 * StrafeMan_Controller.slideTutorial stays set. Closing locks the cursor, shrinks the current
 * slide, drops the background, then destroys the object, turns player input and camera back on and
 * notifies PaxControls. TakeControl turns input and camera off and frees the cursor after one
 * second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Audio;

public class PAX_Tutorial : MonoBehaviour
{
	// vars
	public Camera c;
	public Collider Prev;
	public Collider Next;
	public bool useTutorial = false;
	public int currentSlide = 0;
	public GameObject[] Slides;
	public GameObject Background;
	public AudioClip clickClip;
	public GameObject centerText;

	protected bool _closing = false;

	void Start()
	{
		centerText.SetActive(false);
		StrafeMan_Controller.slideTutorial = true;
	}

	void Update()
	{
		// Close sets _closing in its first step, so from then on Update only clears slideTutorial
		// and ignores input until the object is destroyed.
		if (_closing)
		{
			StrafeMan_Controller.slideTutorial = false;
			return;// If we're already closing, nothin'
		}

		// Immediately close on keyboard press
		if (Input.GetKeyDown(KeyCode.Return, false) || Input.GetKeyDown(KeyCode.Escape, false))
		{
			CloseTutorial();
			if (centerText != null)
			{
				Destroy(centerText);
			}
		}

		// If you clicked, you clicked!
		if (Input.GetButtonDown("Shoot"))
		{
			Ray ray = c.ScreenPointToRay(Input.mousePosition);
			RaycastHit info;
			// Casts 5 units from camera c through the mouse position, hitting only layer 22.
			if (Physics.Raycast(ray, out info, 5f, Strafe_Utils.OnlyTheseLayers(new int[] { 22 })))
			{
				if (info.collider == Next)
				{
					next();
				}
				if (info.collider == Prev)
				{
					prev();
				}
			}
		}
	}

	void next()
	{
		// On the last slide it closes and shows centerText; a keyboard close destroys centerText
		// instead.
		if (currentSlide < (Slides.Length - 1))
		{
			currentSlide++;
			changeSlide(currentSlide);
		}
		else
		{
			if (clickClip != null)
			{
					Strafe_Utils.PlayAudioAt(clickClip, transform.position).spatialBlend = 0f;
			}
			CloseTutorial();
			if (centerText != null)
			{
				centerText.SetActive(true);
			}
		}
	}

	void prev()
	{
		if (currentSlide > 0)
		{
			currentSlide--;
			changeSlide(currentSlide);
		}
	}

	void changeSlide(int slide)
	{
		if (clickClip != null)
		{
				Strafe_Utils.PlayAudioAt(clickClip, transform.position).spatialBlend = 0f;
		}
		// Only the chosen slide is left active.
		for (int i = 0; i < Slides.Length; i++)
		{
			if (i == slide)
			{
				Slides[i].SetActive(true);
			}
			else
			{
				Slides[i].SetActive(false);
			}
		}
	}

	public void TakeControl()
	{
		// The cursor is freed one second later through vp_Timer, while input and camera are turned
		// off at once.
		vp_Timer.In(1f, delegate {
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		});
		transform.root.GetComponentInChildren<vp_FPInput>().enabled = false;
		transform.root.GetComponentInChildren<vp_FPCamera>().enabled = false;
	}

	void CloseTutorial()
	{
		StartCoroutine(Close());

		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}

	IEnumerator Close()
	{
		_closing = true;
		yield return new WaitForEndOfFrame();

		float speedToCloseText = 3f;

		// Shrinks the y scale by 3 per second, so a slide at scale 1 closes in about a third of a
		// second; the scale is then zeroed completely.
		while (Slides[currentSlide].transform.localScale.y > 0f)
		{
			yield return new WaitForEndOfFrame();
			Vector3 scale = Slides[currentSlide].transform.localScale;
			scale.y -= speedToCloseText * Time.deltaTime;
			Slides[currentSlide].transform.localScale = scale;
		}
		Slides[currentSlide].transform.localScale = Vector3.zero;

		float acceleration = 1f;
		float distanceMoved = 0f;
		float distanceToCover = 5f;

		// Speed starts at 1 and grows by 8 per second, so the distance moved is t + 4t², which
		// reaches 5 at t = 1 s.
		while (distanceMoved < distanceToCover)
		{
			yield return new WaitForEndOfFrame();
			acceleration += Time.deltaTime * 8;
			distanceMoved += acceleration * Time.deltaTime;

			Vector3 pos = Background.transform.localPosition;
			pos.y -= (acceleration * Time.deltaTime);
			Background.transform.localPosition = pos;
		}
		// Destroy takes effect at the end of the frame, so the lines after it still run.
		Destroy(gameObject);

		transform.root.GetComponentInChildren<vp_FPInput>().enabled = true;
		transform.root.GetComponentInChildren<vp_FPCamera>().enabled = true;

        /*
			* Pax Controls
			*/
        PaxControls pc = FindObjectOfType<PaxControls>();
        if (pc != null)
        {
            pc.Showing();
        }
    }
}
