/*
 * Drives the barrel the player carries as a weapon: it shows the held model and lets the player
 * throw it, drop it or attach a fuse barrel to a nearby CanyonBlockade, or has it blow up in hand
 * when its health runs out. Each exit path spawns a fresh world barrel from one of three prefabs,
 * copies the picked-up barrel's callback and parent onto it, removes the BarrelThrow item and
 * switches back to prevWeapon. The fire activity only starts the animation and a 0.3 second timer,
 * and Update does the rest once Thrown is set. The shared static BarrelRef.MyType picks the prefab
 * on the throw, drop and attach paths.
 */
using UnityEngine;

public class BarrelThrow : MonoBehaviour, IHandlesHealth
{

    protected Animator myAnim;
    /// <summary>
    /// BarrelRef found on the held Animator's object. The rotation of its Barrel transform is given
    /// to dropped barrels, and its UsedBarrel carries the HealthHandler watched here.
    /// </summary>
    protected BarrelRef MyBarrel;

    public GameObject BarrelPrefab;
    public GameObject FusePrefab;
    public GameObject ToxicPrefab;

    /// <summary>
    /// Name of the weapon to return to. Every exit path and the per-frame reset pass it to
    /// SetWeaponByName.
    /// </summary>
    public string prevWeapon;

    /// <summary>
    /// Barrel object the player is interacting with, read from the player's event handler. Its
    /// Barrel component supplies BarrelExplodedCallback and the parent for every spawned barrel.
    /// </summary>
    protected vp_Interactable interactable;

    /// <summary>
    /// Set by the timer in OnStart_SuccessFire and cleared by Update in the same frame that spawns
    /// the thrown barrel, so the throw is carried out once.
    /// </summary>
    protected bool Thrown;
    /// <summary>
    /// True from the moment the throw begins. It blocks the drop and attach inputs, and the
    /// empty-ammo weapon switch, while the animation plays.
    /// </summary>
    protected bool _StartedThrow;

    /// <summary>
    /// Once true, Update requests prevWeapon every frame and CanStart_SetWeapon allows the switch.
    /// </summary>
    protected bool _forceResetGun;

    protected HealthHandler myHealth;
    /// <summary>
    /// Set when the held barrel's health reaches zero. Update then returns early on later frames,
    /// so the explosion and damage happen once.
    /// </summary>
    protected bool Explode;

    /// <summary>
    /// Guards the drop and attach inputs so that only one of them spawns a barrel.
    /// </summary>
    protected bool Dropped;

    /// <summary>
    /// Seconds since OnEnable. handleDamage cancels damage while it is under 0.3.
    /// </summary>
    protected float minBarrelTimeToTakeDamage;

    /// <summary>
    /// Resets the flags and the damage timer so each enable starts fresh, then wires up the held
    /// model and its health.
    /// </summary>
    private void OnEnable()
    {
        _forceResetGun = false;
        _StartedThrow = false;
        Dropped = false;
        Explode = false;

        minBarrelTimeToTakeDamage = 0f;

        // Registering with the parent vp_EventHandler connects OnStart_SuccessFire and
        // CanStart_SetWeapon to the player's events. OnDisable unregisters.
        this.GetComponentInParent<vp_EventHandler>().Register(this);

        myAnim = this.GetComponentInChildren<Animator>(true);
        if (myAnim != null)
        {
            MyBarrel = myAnim.GetComponent<BarrelRef>();
            MyBarrel.TurnOn();
            MyBarrel.UsedBarrel.gameObject.layer = LayerNumber.Player;
            myHealth = MyBarrel.UsedBarrel.GetComponent<HealthHandler>();
            // Declaring interest routes damage on the held barrel through handleDamage.
            myHealth.declareInterest(this, StrafeConstants.ResponseOrder.Late);
            // A held barrel with zero health would explode on the first Update, which checks for
            // health <= 0, so it is given 20 to start with.
            if (myHealth.health == 0)
            {
                myHealth.health = 20f;
            }
        }

        Thrown = false;
        // If any link in this chain is null, interactable stays null and Update retries the fetch
        // each frame.
        if (StrafeMan_Controller.playerComponent != null)
        {
            if (StrafeMan_Controller.playerComponent.myEventHandler != null)
            {
                if (StrafeMan_Controller.playerComponent.myEventHandler.Interactable != null)
                {
                    interactable = StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Get.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Undoes OnEnable: it stops damage callbacks, clears the player's interactable and unregisters
    /// from the event handler.
    /// </summary>
    private void OnDisable()
    {
        if (myHealth != null)
        {
            myHealth.revokeInterest(this);
        }

        StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);

        this.GetComponentInParent<vp_EventHandler>().Unregister(this);
    }

    /// <summary>
    /// Runs when the fire activity starts. It plays the throw animation, then after 0.3 seconds
    /// hides the held model and sets Thrown, which Update turns into a spawned, launched barrel.
    /// </summary>
    protected void OnStart_SuccessFire()
    {
        myAnim.SetTrigger("Throw");
        vp_Timer.In(0.3f, delegate
        {
            // For a fuse barrel, the held barrel's health is saved as the remaining fuse time,
            // which the thrown barrel's HealthHandler receives in Update.
            if (BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel)
            {
                BarrelRef.mostRecentPickedUpFuseBarrelTime = (MyBarrel.GetComponentInChildren<HealthHandler>().health);
            }
            MyBarrel.TurnOff();
            Thrown = true;
        }); //hack to wait for animation to complete
        // Set now rather than inside the timer, so drop, attach and the empty-ammo switch are
        // blocked during the 0.3 second wait.
        _StartedThrow = true;
    }

    /// <summary>
    /// Each frame it keeps the interactable published and lights the fuse while a fuse barrel is
    /// shown. It then handles, in order, the drop and attach inputs, an in-hand explosion, a
    /// finished throw and the return to prevWeapon.
    /// </summary>
    protected void Update()
    {

        if (interactable == null)
        {
            interactable = StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Get.Invoke();
        }

        minBarrelTimeToTakeDamage += Time.deltaTime;

        // Writing the interactable back every frame keeps it set on the player while the barrel is
        // held.
        StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(interactable);

        if (!Thrown)
        {
            if (MyBarrel != null)
            {
                // While a fuse barrel is held and shown, its child FuseController keeps the fuse
                // running.
                if (MyBarrel.isShowing && BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel)
                {
                    this.GetComponentInChildren<FuseController>().FuseStarted = true;
                }
            }
        }

        // After an in-hand explosion, nothing below runs again.
        if (Explode)
        {
            return;
        }

        if (!Thrown)
        {

            // Secondary drops the barrel in front of the camera without throwing it. It is refused
            // once a throw has started or a drop has already happened.
            if (Input.GetButtonDown("Secondary") && !Dropped && !_StartedThrow)
            {
                Dropped = true;

                _forceResetGun = true;
                // Empties and removes the BarrelThrow item and asks for prevWeapon before the
                // dropped barrel is spawned.
                StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(new object[] { "BarrelThrow", 0 });
                StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "BarrelThrow", 1 });
                StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(prevWeapon);

                StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);


                GameObject createdBarrel = null; ;

                if (BarrelRef.MyType == BarrelRef.BarrelType.Barrel)
                {
                    // The spawn point is 1.5 units ahead of the camera and 0.25 units to its left.
                    // With the camera at (0,2,0) facing +Z, that gives (-0.25,2,1.5).
                    createdBarrel = Instantiate(BarrelPrefab, StrafeMan_Controller.playerComponent.myCamera.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 1.5f - StrafeMan_Controller.playerComponent.myCamera.transform.right * 0.25f, MyBarrel.Barrel.transform.rotation) as GameObject;

                }
                else if (BarrelRef.MyType == BarrelRef.BarrelType.ToxicBarrel) //Toxic Barrels
                {
                    createdBarrel = Instantiate(ToxicPrefab, StrafeMan_Controller.playerComponent.myCamera.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 1.5f - StrafeMan_Controller.playerComponent.myCamera.transform.right * 0.25f, MyBarrel.Barrel.transform.rotation) as GameObject;
                }
                else if (BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel)
                {
                    createdBarrel = Instantiate(FusePrefab, StrafeMan_Controller.playerComponent.myCamera.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 1.5f - StrafeMan_Controller.playerComponent.myCamera.transform.right * 0.25f, MyBarrel.Barrel.transform.rotation) as GameObject;
                    // The dropped fuse barrel takes over the remaining fuse time recorded
                    // here.
                    BarrelRef.mostRecentPickedUpFuseBarrelTime = MyBarrel.GetComponentInChildren<HealthHandler>().health;
                    createdBarrel.GetComponent<HealthHandler>().health = BarrelRef.mostRecentPickedUpFuseBarrelTime;
                    createdBarrel.GetComponent<FuseController>().FuseStarted = true;

                    CanyonBlockade[] blockades = GameObject.FindObjectsOfType<CanyonBlockade>();

                    // Every blockade within 8 units takes the barrel in turn, so with several in
                    // range the last one in the array ends up holding it, kinematic at its ghost
                    // socket with 2 health.
                    foreach (CanyonBlockade bl in blockades)
                    {
                        if (Vector3.Distance(this.transform.position, bl.transform.position) < 8f)
                        {
                            createdBarrel.transform.parent = bl.Tut_GhostBarrel.transform;
                            createdBarrel.transform.localPosition = Vector3.zero;
                            createdBarrel.transform.localRotation = Quaternion.identity;
                            createdBarrel.transform.localScale = Vector3.one;
                            createdBarrel.GetComponent<Rigidbody>().isKinematic = true;
                            createdBarrel.GetComponent<HealthHandler>().health = 2f;
                        }
                    }
                }

                // Copies the picked-up barrel's BarrelExplodedCallback onto the new barrel.
                Barrel sourceBarrel = interactable.GetComponent<Barrel>();
                Barrel createdBarrelBarrelComp = createdBarrel.GetComponent<Barrel>();
                createdBarrelBarrelComp.BarrelExplodedCallback = sourceBarrel.BarrelExplodedCallback;

                // When the source barrel keeps its parent, the new barrel is moved under the same
                // parent, and passing true keeps its world position.
                if (sourceBarrel.PreserveParentTransforms)
                {
                    createdBarrelBarrelComp.PreserveParentTransforms = sourceBarrel.PreserveParentTransforms;
                    createdBarrelBarrelComp.transform.SetParent(sourceBarrel.transform.parent, true);
                }

            }


            // Interact attaches a held fuse barrel to a CanyonBlockade. Other barrel types, or a
            // player more than 8 units from every blockade, leave the barrel in hand.
            if (Input.GetButtonDown("Interact") && !Dropped && !_StartedThrow)
            {
                if (BarrelRef.MyType != BarrelRef.BarrelType.FuseBarrel)
                {
                    return;
                }

                CanyonBlockade[] blockades = GameObject.FindObjectsOfType<CanyonBlockade>();

                bool outcome = false;

                for (int i = 0; i < blockades.Length; i++)
                {
                    var bl = blockades[i];
                    if (Vector3.Distance(this.transform.position, bl.transform.position) < 8f)
                    {
                        outcome = true;
                    }
                }

                if (outcome == false)
                {
                    return;
                }

                Dropped = true;

                _forceResetGun = true;
                StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(new object[] { "BarrelThrow", 0 });
                StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "BarrelThrow", 1 });
                StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(prevWeapon);

                StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);


                GameObject createdBarrel = null; ;

                if (BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel)
                {
                    //we want to enable the barrel and find the nearest blockade and attach it to it but at the socket
                    createdBarrel = Instantiate(FusePrefab, StrafeMan_Controller.playerComponent.myCamera.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 1.5f - StrafeMan_Controller.playerComponent.myCamera.transform.right * 0.25f, MyBarrel.Barrel.transform.rotation) as GameObject;

                    BarrelRef.mostRecentPickedUpFuseBarrelTime = MyBarrel.GetComponentInChildren<HealthHandler>().health;
                    createdBarrel.GetComponent<HealthHandler>().health = BarrelRef.mostRecentPickedUpFuseBarrelTime;
                    createdBarrel.GetComponent<FuseController>().FuseStarted = true;

                    for (int i = 0; i < blockades.Length; i++)
                    {
                        var bl = blockades[i];
                        if (Vector3.Distance(this.transform.position, bl.transform.position) < 8f)
                        {
                            // Uses the same socket placement as the drop path, and also plays
                            // PlayAttach on each blockade in range.
                            bl.PlayAttach();
                            createdBarrel.transform.parent = bl.Tut_GhostBarrel.transform;
                            createdBarrel.transform.localPosition = Vector3.zero;
                            createdBarrel.transform.localRotation = Quaternion.identity;
                            createdBarrel.transform.localScale = Vector3.one;
                            createdBarrel.GetComponent<Rigidbody>().isKinematic = true;
                            createdBarrel.GetComponent<HealthHandler>().health = 2f;
                        }
                    }
                }

                Barrel sourceBarrel = interactable.GetComponent<Barrel>();
                Barrel createdBarrelBarrelComp = createdBarrel.GetComponent<Barrel>();
                createdBarrelBarrelComp.BarrelExplodedCallback = sourceBarrel.BarrelExplodedCallback;

                if (sourceBarrel.PreserveParentTransforms)
                {
                    createdBarrelBarrelComp.PreserveParentTransforms = sourceBarrel.PreserveParentTransforms;
                    createdBarrelBarrelComp.transform.SetParent(sourceBarrel.transform.parent, true);
                }
            }


        }

        // If the held barrel's HealthHandler was not found in OnEnable, it is picked up here once
        // UsedBarrel exists.
        if (myHealth == null && MyBarrel != null && MyBarrel.UsedBarrel != null)
        {
            myHealth = MyBarrel.UsedBarrel.GetComponent<HealthHandler>();
            myHealth.declareInterest(this, StrafeConstants.ResponseOrder.Late);
        }

        // The held barrel is destroyed in hand: the player loses the item and weapon, and a world
        // barrel is spawned where a drop would put it and exploded at once.
        if (myHealth != null && myHealth.health <= 0)
        {
            Explode = true;
            StrafeMan_Controller.playerComponent.myEventHandler.SetLoadedAmmo.Try(new object[] { "BarrelThrow", 0 });
            StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "BarrelThrow", 1 });
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(prevWeapon);
            _forceResetGun = true;
            StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);

            // The prefab is chosen by which held model is active, not by BarrelRef.MyType. Fuse is
            // checked first, and when neither is active the plain barrel is used.
            GameObject BarrelType = BarrelPrefab;
            if (MyBarrel.FuseBarrel.activeSelf == true)
            {
                BarrelType = FusePrefab;
            }
            else if (MyBarrel.ToxicBarrel.activeSelf == true)
            {
                BarrelType = ToxicPrefab;
            }

            GameObject tempGO = Instantiate(BarrelType, StrafeMan_Controller.playerComponent.myCamera.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 1.5f - StrafeMan_Controller.playerComponent.myCamera.transform.right * 0.25f, MyBarrel.Barrel.transform.rotation) as GameObject;
            Barrel sourceBarrel2 = interactable.GetComponent<Barrel>();
            Barrel createdBarrelBarrelComp2 = tempGO.GetComponent<Barrel>();
            createdBarrelBarrelComp2.BarrelExplodedCallback = sourceBarrel2.BarrelExplodedCallback;

            if (sourceBarrel2.PreserveParentTransforms)
            {
                createdBarrelBarrelComp2.PreserveParentTransforms = sourceBarrel2.PreserveParentTransforms;
                createdBarrelBarrelComp2.transform.SetParent(sourceBarrel2.transform.parent, true);
            }


            HealthHandler playerHealth = HealthHandler.getHandler(StrafeMan_Controller.playerGameObject);

            // A fuse barrel zeroes the shield and takes 50 health straight off the player. Other
            // types deal 75 through sendDamage.
            if (BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel)
            {
                tempGO.GetComponent<Barrel>().explode();
                StrafeMan_Controller.playerComponent.myEventHandler.Shield.Set(0f);
                playerHealth.health -= 50f;
            }
            else
            {
                tempGO.GetComponent<Barrel>().explode();
                playerHealth.sendDamage(this.gameObject, playerHealth, "Barrel", 75f, true);
            }
        }

        // Runs one frame after the throw timer fires. Clearing Thrown here stops the launch from
        // repeating.
        if (Thrown)
        {
            _forceResetGun = true;

            Thrown = false;

            StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try(new object[] { "BarrelThrow", 1 });
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(prevWeapon);
            StrafeMan_Controller.playerComponent.myEventHandler.Interactable.Set(null);

            //REGULAR BARRELS CAN BE THROWN
            GameObject createdBarrel = null; ;


            // Thrown barrels spawn 1 unit ahead of the camera, with its rotation turned -90
            // degrees about the local X axis.
            if (BarrelRef.MyType == BarrelRef.BarrelType.Barrel)
            {
                createdBarrel = Instantiate(BarrelPrefab, StrafeMan_Controller.playerComponent.myCamera.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward, StrafeMan_Controller.playerComponent.myCamera.transform.rotation * Quaternion.AngleAxis(-90, Vector3.right)) as GameObject;
            }
            else if (BarrelRef.MyType == BarrelRef.BarrelType.ToxicBarrel)
            {
                createdBarrel = Instantiate(ToxicPrefab, StrafeMan_Controller.playerComponent.myCamera.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward, StrafeMan_Controller.playerComponent.myCamera.transform.rotation * Quaternion.AngleAxis(-90, Vector3.right)) as GameObject;
            }
            else if (BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel)
            {
                // Fuse barrels spawn 2 units ahead and keep burning, taking the fuse time saved by
                // the throw timer as their health.
                createdBarrel = Instantiate(FusePrefab, StrafeMan_Controller.playerComponent.myCamera.transform.position + StrafeMan_Controller.playerComponent.myCamera.transform.forward * 2f, StrafeMan_Controller.playerComponent.myCamera.transform.rotation * Quaternion.AngleAxis(-90, Vector3.right)) as GameObject;
                FuseController quickFix = createdBarrel.GetComponent<FuseController>();
                quickFix.FuseStarted = true;
                quickFix.GetComponent<HealthHandler>().health = BarrelRef.mostRecentPickedUpFuseBarrelTime;
            }

            Rigidbody chuckTheBarrel = createdBarrel.GetComponent<Rigidbody>();

            // The impulse is the player's velocity plus the facing direction times 3000 for plain
            // and toxic barrels, or times 1000 for fuse barrels. Facing (0,0,1) at rest gives
            // (0,0,3000). Spin is about a random axis at 5 radians per second.
            if (BarrelRef.MyType == BarrelRef.BarrelType.Barrel || BarrelRef.MyType == BarrelRef.BarrelType.ToxicBarrel)
            {
                chuckTheBarrel.AddForce(StrafeMan_Controller.playerComponent.Velocity + StrafeMan_Controller.playerComponent.myEventHandler.Forward.Get() * 3000, ForceMode.Impulse);
                chuckTheBarrel.angularVelocity = Random.onUnitSphere * 5;
            }

            if (BarrelRef.MyType == BarrelRef.BarrelType.FuseBarrel)
            {
                chuckTheBarrel.AddForce(StrafeMan_Controller.playerComponent.Velocity + StrafeMan_Controller.playerComponent.myEventHandler.Forward.Get() * 1000, ForceMode.Impulse);
                chuckTheBarrel.angularVelocity = Random.onUnitSphere * 5;
            }

            Barrel sourceBarrel = interactable.GetComponent<Barrel>();
            Barrel createdBarrelBarrelComp = createdBarrel.GetComponent<Barrel>();

            // Only plain and toxic barrels are set to explode on their next collision and given
            // the callback. A thrown fuse barrel gets neither.
            if (BarrelRef.MyType == BarrelRef.BarrelType.Barrel || BarrelRef.MyType == BarrelRef.BarrelType.ToxicBarrel)
            {
                createdBarrelBarrelComp.explodeNextCollision = true;
                createdBarrelBarrelComp.BarrelExplodedCallback = sourceBarrel.BarrelExplodedCallback;
            }

            if (sourceBarrel.PreserveParentTransforms)
            {
                createdBarrelBarrelComp.PreserveParentTransforms = sourceBarrel.PreserveParentTransforms;
                createdBarrelBarrelComp.transform.SetParent(sourceBarrel.transform.parent, true);
            }
        }

        // Keeps requesting prevWeapon every frame after any exit path, since CanStart_SetWeapon
        // allows the switch only once this flag is set.
        if (_forceResetGun)
        {
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(prevWeapon);
        }

        // If the BarrelThrow slot is empty and no throw is under way, the player returns to
        // prevWeapon.
        int temp = StrafeMan_Controller.playerComponent.myEventHandler.GetLoadedAmmo.Send("BarrelThrow");
        if (!_StartedThrow && temp == 0)
        {
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try(prevWeapon);
        }
    }

    /// <summary>
    /// Condition checked before the SetWeapon activity starts. Switching weapons is refused until
    /// an exit path sets _forceResetGun.
    /// </summary>
    protected virtual bool CanStart_SetWeapon()
    {
        return _forceResetGun;
    }


    #region IHandlesHealth implementation

    /// <summary>
    /// Zeroes every hit on the held barrel during its first 0.3 seconds after OnEnable. At 60
    /// frames per second that is about 18 frames.
    /// </summary>
    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        if (minBarrelTimeToTakeDamage < 0.3f)
        {
            damageInfo.Damage = 0;
        }
    }

    #endregion


}
