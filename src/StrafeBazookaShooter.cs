/*
 * A bazooka shooter with an on-screen crosshair and two alternating fire sounds. OnEnable creates
 * the crosshair, places it by viewport position, parents it to the main camera, scales it and sets
 * its depth; OnDisable destroys it. During RocketArena runs, enabling the weapon sets its ammo use
 * to zero. LateUpdate calls Refresh for the component's first ten frames.
 */
using UnityEngine;
using System.Linq;

public class StrafeBazookaShooter : vp_FPWeaponShooter
{
    public GameObject CrossHair;
    public GameObject visibleCrosshair;
    public Vector3 CrossHair_ScreenPos = new Vector3(0.506f, 0.5f, 0.2f);
    public Vector2 scale;
    public AudioClip SecondFireSound;
    protected AudioClip[] fireSounds = new AudioClip[2];

	protected override void Start () {
        base.Start();
        fireSounds[0] = SoundFire;
        fireSounds[1] = SecondFireSound;
    }
    protected override void OnEnable(){
        base.OnEnable();

    	visibleCrosshair = Object.Instantiate<GameObject>(CrossHair);
        visibleCrosshair.transform.rotation = StrafeMan_Controller.playerComponent.myCamera.transform.rotation;
    	// ViewportToWorldPoint reads x and y as viewport fractions and z as distance from the
    	// camera; after parenting, the local z is set to that same value.
    	visibleCrosshair.transform.position = StrafeMan_Controller.playerComponent.myCameraComponent.ViewportToWorldPoint(CrossHair_ScreenPos);
    	visibleCrosshair.transform.parent = StrafeMan_Controller.playerComponent.myCamera.mainCamera.transform;

    	visibleCrosshair.transform.localScale = new Vector3(scale.x, scale.y, 1);
    	
    	visibleCrosshair.transform.localPosition = new Vector3(
    		visibleCrosshair.transform.localPosition.x,
    		visibleCrosshair.transform.localPosition.y,
    		CrossHair_ScreenPos.z
    	);

        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.RocketArena){
            // This is set on every enable during a RocketArena run and is never restored in this
            // class.
            AmmoUse = 0;
        }
    }
    protected override void OnDisable(){
        base.OnDisable();
        Destroy(visibleCrosshair);
    }
    /// <summary>
    /// Set only when the component is created, so the ten Refresh calls happen once over its
    /// lifetime and not on each enable.
    /// </summary>
    private int needFresh = 10;
    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (needFresh > 0)
        {
            this.Refresh();
            --needFresh;
        }
    }

    protected override void PlayFireSound(){
        if (Audio == null){
            return;
        }        
        // Picks SoundFire or SecondFireSound, both filled in Start; the pitch is multiplied by
        // timeScale, so slow motion lowers it.
        Audio.clip = fireSounds.ToList().RandomObject();
        Audio.pitch = UnityEngine.Random.Range(SoundFirePitch.x, SoundFirePitch.y) * Time.timeScale;
        Audio.Play();
    }
}
