/*
 * Makes a breakable pizza part that ignores all damage except hits whose source is named
 * PizzaCutter. It wobbles on each hit, and when it breaks it scatters random toppings toward the
 * player and then either turns into an empty shell or removes itself.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class PizzaInteractable : MonoBehaviour, IHandlesHealth
{
    public int Health=5;
    public int ItemsToDrop=5;
    
    public bool isCrust;
    DOTweenAnimation Tween;
    public GameObject[] PossibleToppings;
    public float PopUpForce = 75;
    public float PopRandomForce = 7.5f;
    public float PopAtPlayerForce = 5;
    public Material EmptyAppearance;
    public MeshRenderer MyRend;
    Collider col;
    public UnityEvent OptionalBreakEvent;
	// Use this for initialization
	void Start () {
        // Replaces the inspector value, so four cutter hits break the part.
        Health = 4;
        GetComponent<HealthHandler>().declareInterest(this, 0);
        Tween = GetComponent<DOTweenAnimation>();
        col = GetComponent<Collider>();
        if (isCrust)
        {
            // For crusts the tween target is built from the part's own right and up axes, and the
            // part is then nudged 0.06 along its forward axis.
            Tween.endValueV3 = transform.right * 0.3f + transform.up * 0.2f;
            Tween.CreateTween();
            transform.position += transform.forward * 0.06f;
        }
    }

    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        // Zeroed for every source, the cutter included; only the local Health counter decides when
        // the part breaks.
        damageInfo.Damage = 0;
        if (damageInfo.Source == "PizzaCutter")
        {
            Health--;
            Tween.DORestart();
            if (Health<=0)
            {
                if (OptionalBreakEvent != null)
                    OptionalBreakEvent.Invoke();
                for (int i = 0; i < ItemsToDrop; i++)
                {
                    GameObject spwdFood = Instantiate(PossibleToppings[Random.Range(0, PossibleToppings.Length)], col.bounds.center, Quaternion.identity) as GameObject;
                    Rigidbody UPRB = spwdFood.GetComponent<Rigidbody>();
                    Vector3 ToPlayer = PizzaManController.ThePizzaMan.myCamera.mainCamera.transform.position - spwdFood.transform.position;
                    // With the defaults the impulse is 75 upward, plus a random direction scaled
                    // by 7.5, plus the unit vector toward the camera scaled by 5.
                    UPRB.AddForce(Vector3.up * PopUpForce + Random.onUnitSphere * PopRandomForce + (ToPlayer / ToPlayer.magnitude) * PopAtPlayerForce, ForceMode.Impulse);
                }
                if (EmptyAppearance != null)
                {
                    textureAnimator[] Anim = GetComponentsInChildren<textureAnimator>();
                    if (Anim != null && Anim.Length > 0)
                    {
                       for (int i=0;i<Anim.Length;i++)
                            Anim[i].enabled = false;
                    }
                    MyRend.material = EmptyAppearance;
                    GetComponent<HealthHandler>().revokeInterest(this);
                    // Only this component is removed, leaving the emptied mesh in place; interest
                    // is revoked first so HealthHandler no longer holds it.
                    Destroy(this);
                }
                else
                    Destroy(gameObject);
            }
        }
    }
}
