/*
 * Ends the run when the player presses Interact while looking at this object from within two
 * units, but only once at least 90% of enemies are dead. It then submits the run through the
 * StatScreen, swaps sounds, and sets stop so the sequence runs only once.
 */
using UnityEngine;

public class StopScreen : MonoBehaviour
{
    public StatScreen SS;
    public AudioClip confirm;
    public bool stop;
    public AudioClip breathing;

    // Update is called once per frame
    void Update ()
    {
		if(Input.GetButtonDown("Interact"))
        {
            if (stop) return;
            RaycastHit hit;
            // Casts from the second camera in allCameras, so at least two cameras must exist.
            Camera camera = Camera.allCameras[1];
            Ray ray = new Ray(camera.transform.position, camera.transform.forward);
            if (Physics.Raycast(ray, out hit, 2) && hit.collider == GetComponent < Collider>())
            {
                if (SpeedRunController.deadPercent < 90)
                {
                    return;
                }
                Strafe_Utils.PlayAudioAt(confirm, transform.position, 1f, 4f);
                SS.StopAndSubmit();
                Invoke("startBreathing", 3);
                GetComponent<AudioSource>().Play();
                // Silences the AudioSource on the object named "Teleporter Trigger".
                GameObject.Find("Teleporter Trigger").GetComponent<AudioSource>().Stop();
                stop = true;
            }
        }
	}

    void startBreathing()
    {
        // Starts 3 seconds after the submit and loops.
        var blah = Strafe_Utils.PlayAudioAt(breathing, transform.position);
        blah.loop = true;
    }
}
