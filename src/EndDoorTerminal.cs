/*
 * Controls the level's exit terminal and the ScriptedMovement pieces of the end door. OnEnable
 * hooks damage and attaches localized textures to the locked and opening screens. StandardOpen
 * plays a slow opening with looping audio, while damage that destroys the terminal calls Break,
 * which throws the doors open fast. Update watches the first two door movements to fire sparks
 * once and, after a standard open, to play the final slam and change the music.
 */
using UnityEngine;
using UnityEngine.Audio;

public class EndDoorTerminal : MonoBehaviour 
{
	public GameObject BrokenTerminal;
	public GameObject EndDoor;
	public GameObject Locked;
	public GameObject Opening;
	public AudioClip explode;
	public AudioClip opening;
	public AudioClip rumbling;
	public AudioClip doorSlam;
	public AudioClip sparkClip;
	public AudioMixerGroup doors;
	public AudioMixerGroup explosions;
	bool openingCheck;
	AudioSource open;
	AudioSource rumble;
    protected HealthHandler myHealth;
    protected ScriptedMovement[] door;
    public bool speedZone = false;
    /// <summary>
    /// Shared across instances and filled lazily by the properties below.
    /// </summary>
    protected static Texture[] _LocalizedOpenTextures = null;
    protected static Texture[] _LocalizedClosedTextures = null;

	public Texture[] LocalizedOpenTextures
	{
		get 
		{
            // Six slots, one per language; each index is cast to TranslationHook.Lang and its name
            // completes the Resources path. Only empty slots are reloaded on each get.
            if (_LocalizedOpenTextures == null)
            {
                _LocalizedOpenTextures = new Texture[6]; 
            }
            for (int i = 0; i < _LocalizedOpenTextures.Length; i++)
            {
                if (_LocalizedOpenTextures[i] == null)
                {
                    string path = "LocalizedTexture/ExitMonitor/Opening/" + ((TranslationHook.Lang)i);
                    _LocalizedOpenTextures[i] = Resources.Load<Texture>(path);
                }
            }
            return _LocalizedOpenTextures; 
        }
	}
	public Texture[] LocalizedClosedTextures
	{
		get 
		{
            if (_LocalizedClosedTextures == null)
            {
                _LocalizedClosedTextures = new Texture[6];
            }
            for (int i = 0; i < _LocalizedClosedTextures.Length; i++)
            {
                if (_LocalizedClosedTextures[i] == null)
                {
                    string path = "LocalizedTexture/ExitMonitor/Open/" + ((TranslationHook.Lang)i);
                    _LocalizedClosedTextures[i] = Resources.Load<Texture>(path);
                }
            } 
            return _LocalizedClosedTextures;
		}
	}

	void OnEnable()
	{
		myHealth = gameObject.GetComponent<HealthHandler>();
		myHealth.DamageCallbacks += IncomingDamage;
		door = EndDoor.GetComponentsInChildren<ScriptedMovement>();
		for (int i = 0; i < door.Length; i++)
		{
			door[i].requireSpecialScripting = true;
		}

		// Both screens are active while their hooks are added and refreshed; Opening is then
		// turned off so the locked screen shows.
		Locked.SetActive(true);
		Opening.SetActive(true);
		TranslationHook val = Opening.AddComponent<TranslationHook>();
		val.LocalizedTextures = LocalizedOpenTextures;
		val.ReplaceTexture = true;
		val.Refresh();
		TranslationHook val2 = Locked.AddComponent<TranslationHook>();
		val2.LocalizedTextures = LocalizedClosedTextures;
		val2.ReplaceTexture = true;
		val2.Refresh();
		Opening.SetActive(false);
	}

	void OnDisable()
	{
		myHealth.DamageCallbacks -= IncomingDamage;
	}

	void IncomingDamage(ref HealthHandler.DamageInfo info)
	{
		if (speedZone)
		{
			// In a speed zone the terminal takes no damage.
			info.Damage = 0;
		}
		// Breaks when this hit would take health to zero or below; with health 20, damage 25
		// breaks it.
		if (myHealth.health - info.Damage <= 0)
		{
			Break();
			AudioSource audio = Strafe_Utils.PlayAudioAt(explode, transform.position, 1.0f, 1.0f, 0.0f, explosions);
		}

	}


	// Update is called once per frame
	void Update () 
	{
		// Sparks fire once, because door[0] is set to null after passing step 500 and later loops
		// skip null entries.
		if (door[0] != null && door[0].isPlaying && door[0].playStep > 500)
		{
			EllipsoidParticleEmitter emitter = EndDoor.GetComponentInChildren<EllipsoidParticleEmitter>();
			emitter.Emit();
			AudioSource audio = Strafe_Utils.PlayAudioAt(sparkClip, transform.position, 0.6f, 3, 1, doors);
			door[0] = null;
		}
		// openingCheck is only set by StandardOpen, so this slam follows a standard open, and
		// clearing it makes the slam fire once.
		if (door[1].playStep >= 940f && openingCheck)
		{
			openingCheck = false;
			AudioSource slam = Strafe_Utils.PlayAudioAt(doorSlam, EndDoor.transform.position, 1, 2, 180);
			slam.outputAudioMixerGroup = doors;
			open.Stop();
			rumble.Stop();
			// Switches to track 8 only if it is not already the current track.
			if (MusicController.TheMusicController.CurrentTrack != 8)
			{
				MusicController.TheMusicController.setTrack(MusicController.Zone.Icarus, 8);
				MusicController.TheMusicController.Play(true);
			}
		}
	}

	void Break()
	{
		// Destroy takes effect at the end of the frame, so the rest of this method still runs;
		// after that Update stops and OnDisable unsubscribes the damage handler.
		Destroy(this);
		BrokenTerminal.SetActive(true);
		foreach (Transform child in transform)
		{
			if (child != BrokenTerminal.transform)
				child.gameObject.SetActive(false);
		}
		foreach (Transform child in BrokenTerminal.transform)
		{
			EllipsoidParticleEmitter emitter = child.gameObject.GetComponent<EllipsoidParticleEmitter>();
			if (emitter != null)
				emitter.Emit();

		}
		foreach (ScriptedMovement movement in door)
		{
			if (movement == null)
			{
				continue;
			}
			// Break drives the doors 50 times faster, against 2 in StandardOpen.
			movement.SpeedMultiplier = 50;
			if (!movement.isPlaying)
			{
				movement.play();
			}
		}
		if (open != null)
			open.Stop();
		if (rumble != null)
			rumble.Stop();
		if (doorSlam != null)
		{
			AudioSource slam = Strafe_Utils.PlayAudioAt(doorSlam, EndDoor.transform.position, 1, 2, 180, doors);
		}
		if (MusicController.TheMusicController.CurrentTrack != 8)
		{
			MusicController.TheMusicController.setTrack(MusicController.Zone.Icarus, 8);
			MusicController.TheMusicController.Play(true);
		}
	}

	void StandardOpen()
	{
		if (speedZone)
		{
			return;
		}
		// During an active speed-zone run, reaching the door ends the run instead of opening it.
		if (E3SpeedZoneGameController.ActiveAndEnabled)
		{
			E3SpeedZoneGameController.EndSpeedZone();
			return;
		}
		Locked.SetActive(false);
		Opening.SetActive(true);
		// Opening audio is started only once, guarded by openingCheck.
		if (!openingCheck)
		{
			open = Strafe_Utils.PlayAudioAt(opening, transform.position, 1, 3, 180);
			open.outputAudioMixerGroup = doors;
			open.spatialBlend = 1;
			open.maxDistance = 15;
			rumble = Strafe_Utils.PlayAudioAt(rumbling, EndDoor.transform.position, 1, 5, 180);
			rumble.outputAudioMixerGroup = doors;
			rumble.spatialBlend = 0.5f;
			openingCheck = true;
		}
		foreach (ScriptedMovement movement in door)
		{
			if (movement == null)
				continue;
			movement.SpeedMultiplier = 2;
			movement.play();
		}
	}
}
