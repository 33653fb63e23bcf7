/*
 * Watches a tutorial work zone. While enabled it subscribes to each listed barrel's explosion and
 * to the player's weapon changes, and shows hint texts. After any barrel explodes, Update advances
 * the tutorial as soon as the player holds no weapon.
 */
using UnityEngine;

public class WorkZoneController : MonoBehaviour {

    [SerializeField]
    private Barrel[] Barrels;

    bool LeavingZone;
    /// <summary>
    /// Set once the tutorial has been advanced, so GoToNextState is called at most once.
    /// </summary>
    bool LeftZone;
    CenterTextController.CenterTextHandle centerTextHandle;

	void OnEnable()
    {
		for (int a = 0; a < Barrels.Length; a++)
		{
			Barrels[a].BarrelExplodedCallback += OnBarrelExplode;
		}

        // Paired with the unsubscription in OnDisable on the same component.
        StrafeMan_Controller.playerComponent.GetComponent<vp_FPWeaponHandler>().WeaponChangeCallback += OnWeaponChange;

        StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0252", false);
        // The handle is returned and dropped in OnDisable.
        centerTextHandle = CenterTextController.Instance.GetTextHandle();
        centerTextHandle.text = SmartLocalization.LanguageManager.Instance.GetTextValue("0253");
	}

    void OnDisable()
    {
		for (int a = 0; a < Barrels.Length; a++)
		{
			Barrels[a].BarrelExplodedCallback -= OnBarrelExplode;
		}

        StrafeMan_Controller.playerComponent.GetComponent<vp_FPWeaponHandler>().WeaponChangeCallback -= OnWeaponChange;

        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
        CenterTextController.Instance.ReturnTextHandle(centerTextHandle);
        centerTextHandle = null;
    }

    public void OnBarrelExplode()
    {
        LeavingZone = true;
    }
	
	// Update is called once per frame
	void Update () {
        if(!LeftZone && LeavingZone)
        {
            if(checkPlayerHasNoWeapon())
            {
                TutorialController.GoToNextState();
                LeftZone = true;
            }
        }
	}

    protected bool checkPlayerHasNoWeapon()
    {
        if (StrafeMan_Controller.playerComponent.myEventHandler.CurrentWeapon.Get() != null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Weapon ID 0 shows text "0252" and any other ID shows "0254"; the old text is wiped first.
    /// </summary>
    public void OnWeaponChange(int weaponID)
    {
        StrafeMan_Controller.playerComponent.MyDescriptionText.WipeText();
        if (weaponID == 0)
        {
            StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0252", false);
        }
        else
        {
            StrafeMan_Controller.playerComponent.MyDescriptionText.ShowText("0254", false);
        }
    }
}
