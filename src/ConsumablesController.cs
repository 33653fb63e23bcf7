/*
 * Tracks the selected consumable and swaps the player's weapon to it. Update decides from the
 * weapon name whether a consumable is held. When NextItem or PrevItem is pressed, it either cycles
 * heldConsumable through icons.actives with wraparound, or, from a normal weapon, stores that
 * weapon in prevWeapon and switches to the selected consumable. ConsumableAnimation uses
 * prevWeapon to switch back and sets removingWeapon to block switching.
 */
using UnityEngine;

public class ConsumablesController : MonoBehaviour {

    [HideInInspector]
    public ConsumableIconController icons;
    [HideInInspector]
    public bool holdingConsumable;
    [HideInInspector]
    public int heldConsumable = 0;
    [HideInInspector]
    public int totalConsumables;
    private StrafeMan_Controller player;
    [HideInInspector]
    public int prevWeapon;
    [HideInInspector]
    public bool removingWeapon;
    [HideInInspector]
    public bool settingNormally = false;
    private bool usedSecondary = false;
    [HideInInspector]
    public float useDelay = 0;
    [HideInInspector]
    public string prevWeaponName = string.Empty;
    [HideInInspector]
    public float changedConsumableTimer = 4;
    void OnEnable(){
        StrafeMan_Controller.playerComponent.myEventHandler.Register(this);
    }
    void OnDisable() {
        StrafeMan_Controller.playerComponent.myEventHandler.Unregister(this);
    }
    void Start () {
        player = StrafeMan_Controller.playerComponent;
        changedConsumableTimer = 3;
    }
	void Update () {
        settingNormally = true;
        changedConsumableTimer -= Time.deltaTime; 
        useDelay -= Time.deltaTime;
        string curWeapon = player.myEventHandler.CurrentWeaponName.Get();
        // A held consumable is recognised by these five weapon names, the same set that
        // ConsumableIconController checks.
        if(curWeapon == "StrafeBloodbag" || curWeapon == "StrafeTripBomb" || curWeapon == "StrafeMindBall" || curWeapon == "StrafeTurretBuddy" || curWeapon == "StrafeAggroStick") {
            holdingConsumable = true;
        }else{
            holdingConsumable = false;
        }
        if (Input.GetButtonDown("NextItem") || Input.GetButtonDown("PrevItem")) {
            if (totalConsumables >= 0 && useDelay <= 0 && !removingWeapon) {
                useDelay = 0.4f;
                if (holdingConsumable) {
                    if (Input.GetButtonDown("NextItem")) {
                        heldConsumable++;
                    }
                    if (Input.GetButtonDown("PrevItem")) {
                        heldConsumable--;
                    }
                    // Wraps the index. For example, with three actives (total 2), Next from 2 goes
                    // to 0 and Prev from 0 goes to 2.
                    if (heldConsumable > totalConsumables) {
                        heldConsumable = 0;
                    }else if(heldConsumable < 0){
                        heldConsumable = totalConsumables;
                    }
                    player.myEventHandler.SetWeaponByName.Try(icons.actives[heldConsumable].name);
                    changedConsumableTimer = 4;
                }else{
                    // Coming from a normal weapon, the last selected index is reused, reset to 0
                    // if it is past the end of the list.
                    if (heldConsumable > totalConsumables) {
                        heldConsumable = 0;
                    }
                    // Stored before switching so ConsumableAnimation.RemoveWeapon can return to
                    // this weapon.
                    prevWeapon = player.myEventHandler.CurrentWeaponID.Get();
                    prevWeaponName = player.myEventHandler.CurrentWeaponName.Get();
					Debug.Log(icons.actives[heldConsumable].name);
                    holdingConsumable = true;
                    player.myEventHandler.SetWeaponByName.Try(icons.actives[heldConsumable].name);
                    changedConsumableTimer = 4;
                }
            }
        }
	}
}
