/*
 * Runs the rats minigame scene as a singleton. It equips the rats gun and briefly locks the player
 * on entry. Spawners report cheeses through CrossOutCheese and count down SpawnsWithEnemiesAlive;
 * once five cheeses are crossed out and that count reaches zero, the player wins. Lethal damage is
 * intercepted and triggers a loss instead. Both outcomes set CurrentBanner before
 * RoomCompleteBanner and then leave through ExitRatsMap.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RatsMapController : MonoBehaviour, IHandlesHealth
{
    public static RatsMapController TheController;
    [HideInInspector]
    public List<RatsMapSpawner> SpawnPositions = new List<RatsMapSpawner>();
    /// <summary>
    /// Each spawner subtracts one from SpawnsWithEnemiesAlive after it stops and its enemies are
    /// gone; the win check waits for this to reach zero.
    /// </summary>
    public int SpawnsWithEnemiesAlive = 4; public int MaxEnemiesPerCheese = 4; public int MaxAddedPerCheeseGone = 1; public float SpawnCooldown = 8; public int MaxTotalSpawnsPerCheese = 20;
    private float Lifetime;
    [HideInInspector]
    public int CurrentBanner;
    public UnityEngine.UI.Image[] CheeseIcons;
    public Sprite CrossedCheese;
    private int CurrentCheese;
    private bool WeaponSet;
    private float MovementTimer;
    [HideInInspector]
    public bool AlreadyLeaving;
    public WeightedRandom Enemies;

    private void Awake()
    {
        TheController = this;
        Enemies = GetComponent<WeightedRandom>();
    }

    private void OnEnable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
    }

    private void OnDisable()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
    }

    protected virtual bool CanStart_Attack()
    {
        if (AlreadyLeaving) { return false; }
        return true;
    }

    protected virtual bool CanStart_SetWeapon()
    {
        return !WeaponSet;
    }

    protected void OnStart_Reload()
    {
        StrafeMan_Controller.playerComponent.myEventHandler.AddItem.Try("Ammo", 1);
    }

    // Update is called once per frame
    void Update()
    {
        // Two seconds after load, banner 0 is shown once; Lifetime stops growing after that.
        if (Lifetime < 2)
        {
            Lifetime += Time.deltaTime;
            if (Lifetime >= 2) { CurrentBanner = 0; StrafeMan_Controller.playerComponent.RoomCompleteBanner(); }
        }

        if (MovementTimer == 0)
        {
            StrafeMan_Controller.playerComponent.LockPlayer();
        }

        MovementTimer += Time.deltaTime;

        // Runs once. At 1.5 s the player is unlocked, and pushing MovementTimer to 10 keeps this
        // branch and the first-frame lock from repeating.
        if (MovementTimer >= 1.5f && MovementTimer < 10) 
        {
            StrafeMan_Controller.playerComponent.UnlockPlayer();
             StrafeMan_Controller.playerComponent.hh.declareInterest(this, -1000);
            MovementTimer = 10;
        }

        // Selecting the rats gun is retried every frame until the current weapon name reports it.
        if (!WeaponSet)
        {
            StrafeMan_Controller.playerComponent.myEventHandler.SetWeaponByName.Try("StrafeRatsGun");
            if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeaponName.Get() == "StrafeRatsGun") { WeaponSet = true; }
        }

        if (!AlreadyLeaving && CurrentCheese == 5 && SpawnsWithEnemiesAlive <= 0)
        {
            ExitRatsMap(true); CurrentBanner = 1; StrafeMan_Controller.playerComponent.RoomCompleteBanner();
        }
    }

    public void CrossOutCheese() { CheeseIcons[CurrentCheese].sprite = CrossedCheese; CurrentCheese++; }

    /// <summary>
    /// Any hit that would bring health to zero or below is set to zero damage, so the player cannot
    /// die here. The first such hit also shows banner 2, sets Dead, leaves health at 0.1 and exits
    /// as a loss.
    /// </summary>
    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        if (StrafeMan_Controller.playerComponent.hh.health - damageInfo.Damage <= 0)
        {
            if (!AlreadyLeaving)
            {
                CurrentBanner = 2; StrafeMan_Controller.playerComponent.RoomCompleteBanner();
                StrafeMan_Controller.playerComponent.myEventHandler.SetState("Dead", true);
                StrafeMan_Controller.playerComponent.hh.health = 0.1f;
                ExitRatsMap(false);
            }
            
            damageInfo.Damage = 0;
        }
    }

    public void ExitRatsMap(bool winner)
    {
        AlreadyLeaving = true;
        StrafeMan_Controller.playerComponent.myEventHandler.RemoveItem.Try("StrafeRatsGun", 1);
        StrafeMan_Controller.playerComponent.LockPlayer();

        vp_Timer.In(3f, delegate () { EyesController.Close(); });
        vp_Timer.In(7.5f, delegate () { EyesController.Open(); FindObjectOfType<GluttonWizard>().UnfreezePlayer(winner);
            SceneManager.UnloadScene("RatsMap");
            ArcadeSafeOpen.MoveSafe(Vector3.up * .15f);
            ArcadeSafeOpen.SecretWon();
        });
    }
}
