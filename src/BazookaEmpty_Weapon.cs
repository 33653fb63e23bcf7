/*
 * Handles the bazooka once it is out of ammo, when the empty launcher is swung as a club or thrown
 * away. OnEnable caches the player controller and shows the gun model again. Update looks up the
 * animator and the child transform named by AnimGunTransformName until both are found. Pressing
 * Secondary hides that model, spawns the Discard_Gun prop where it was and schedules SwitchBack. A
 * successful fire plays the swing and starts DealDamage, which sphere-casts from the camera for a
 * short window, and the first hit on anything with a health handler also calls SwitchBack.
 */
using UnityEngine;
using System.Collections;

public class BazookaEmpty_Weapon : PowerUpEmpty {
    
    protected Animator myAnimator;
    protected StrafeMan_Controller StrafeMan;
    public AudioClip impact;
    public UnityEngine.Audio.AudioMixerGroup mixer;
    public string AnimGunTransformName;
    protected Transform ToggleableModel;
    public GameObject Discard_Gun;
    /// <summary>
    /// Stops a second discard from the same activation; OnEnable clears it so a re-enabled weapon
    /// can be dropped again.
    /// </summary>
    private bool Dropped;

    protected override void OnEnable(){
        base.OnEnable();
        StrafeMan = StrafeMan_Controller.playerComponent;
        Dropped = false;
        if (ToggleableModel != null){
            ToggleableModel.gameObject.SetActive(true);
        }
    }
    protected override void Start() {
        base.Start();
        myAnimator = GetComponentInChildren<Animator>();
    }

    protected override void Update() {
        base.Update();
        // Retried every frame in case Start found no Animator; FindToggleModel searches under
        // myAnimator, so this lookup has to run first.
        if (myAnimator == null){
            myAnimator = GetComponentInChildren<Animator>();
        }
        if (ToggleableModel == null){
            FindToggleModel();
        }
        if (!Dropped && Input.GetButtonDown("Secondary")){
            // With no discard prefab assigned, the button does nothing and Dropped stays false, so
            // a later press is checked again.
            if (Discard_Gun == null){
                return;
            }
            Dropped = true;
            // SwitchBack runs 0.05 s later through Invoke, after the model is hidden and the prop
            // is spawned below in this frame.
            Invoke("SwitchBack", 0.05f);
            // Falls back to this object's own transform when no model matching
            // AnimGunTransformName was found.
            Transform spawnFrom = ToggleableModel != null ? ToggleableModel : transform;
            if (ToggleableModel != null){
                ToggleableModel.gameObject.SetActive(false);
            }
            GameObject scripted_death_corpse = Instantiate(Discard_Gun, spawnFrom.position, spawnFrom.rotation) as GameObject;
            scripted_death_corpse.transform.rotation = spawnFrom.rotation;
            scripted_death_corpse.transform.Rotate(0, 0, -90); // fix coordinates for model
        }
    }

    protected void OnStart_SuccessFire() {
        myAnimator.SetTrigger("Swing");

        // When the wielded weapon is the StrafeBazookaNoAmmo item, one unit of its ammo is added
        // back; if the controller or its event handler is missing, this is skipped.
        if (StrafeMan != null && StrafeMan.myEventHandler != null && StrafeMan.myEventHandler.CurrentWeaponName.Get() == "StrafeBazookaNoAmmo"){
            StrafeMan.myEventHandler.AddAmmo.Try("StrafeBazookaNoAmmo", 1);
        }
        StartCoroutine(DealDamage());
    }
    /// <summary>
    /// Waits 0.2 s, then checks every frame until ElapsedTime reaches 0.4, giving roughly a 0.2 s
    /// hit window; at 60 fps that is about 12 sphere casts.
    /// </summary>
    protected IEnumerator DealDamage(){
        float ElapsedTime = 0.2f;
        yield return new WaitForSeconds(0.2f);
        while (ElapsedTime < 0.4f){
            ElapsedTime += Time.deltaTime;
            // Rebuilt every frame from the camera, so the hit area follows where the player is
            // looking during the swing.
            Ray R = new Ray(StrafeMan_Controller.playerComponent.myCamera.transform.position, StrafeMan_Controller.playerComponent.CameraForward);
            RaycastHit hit;
            // Sphere of radius 0.3 reaching 1.5 units, masked to skip the Player layer so the cast
            // cannot hit the player's own collider.
            if (Physics.SphereCast(R, 0.3f, out hit, 1.5f, Strafe_Utils.AllLayersExcept(LayerNumber.Player))){
                var hh = HealthHandler.getHandler(hit.collider.gameObject);
                if (hh != null){
                    hh.sendDamage(gameObject, hh, "Swinging Gun", 75);
                    myAnimator.SetTrigger("Break");
                    Enemy_Controller ec = Enemy_Controller.GetEnemyController(hit.collider.gameObject);
                    if (ec != null){
                        ec.pickupHit(hit);
                        // The impact sound plays only when the struck object also has an enemy
                        // controller.
                        Strafe_Utils.PlayAudioAt(impact, transform.position, 1, 1, 0, mixer);
                    }
                    SwitchBack();
                    // Setting ElapsedTime to MaxValue ends the loop after this frame's yield, so
                    // at most one target is damaged per swing.
                    ElapsedTime = float.MaxValue;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// The fallback weapon is the player's primary gun, or MeleeFists when UpgradeSpawnable.hasGun
    /// is set. Owning any StrafePrimaryNoAmmo overrides both. Weapon slot 0 is chosen only when the
    /// fallback name is "NOTHING".
    /// </summary>
    protected void SwitchBack(){
        StrafeMan_Controller player = StrafeMan_Controller.playerComponent;

        string discardTo = player.GetPrimaryGunName();
        if (UpgradeSpawnable.hasGun)
            discardTo = "MeleeFists";

        // The item is removed by this GameObject's name, so the object's name has to match the
        // inventory item's name.
        player.myEventHandler.RemoveItem.Try(name, 1);

        // Try to use your infinite ammo pistol?
        if (player.myEventHandler.GetItemCount.Send("StrafePrimaryNoAmmo") > 0)
        {
            // Try this first if you have it
            player.myEventHandler.SetWeaponByName.Try("StrafePrimaryNoAmmo");                    
        }
        else
        {
            // Otherwise, try to default to what the player had before picking up the gun                    
            if (discardTo != "NOTHING")
            {
                player.myEventHandler.SetWeaponByName.Try(discardTo);
            }
            else // or just start with fists...lol
            {
                player.myEventHandler.SetWeapon.TryStart(0);
            }
        }
        
    }
    /// <summary>
    /// Does nothing when no name is set; otherwise every transform under the animator is checked,
    /// and if several share the name the last one wins. When nothing matches, ToggleableModel stays
    /// null and Update tries again next frame.
    /// </summary>
    protected void FindToggleModel(){
        if (string.IsNullOrEmpty(AnimGunTransformName))
            return;

        Transform[] children = myAnimator.GetComponentsInChildren<Transform>();
        for (int i = 0; i < children.Length; ++i) {
            if (children[i].name == AnimGunTransformName)
                ToggleableModel = children[i];
        }
    }
}
