/*
 * Breaks a helmet apart in stages as its health drops, spawning a loose piece for each stage it
 * hides. Damage counts only when aimed at the proxy's own HealthHandler, and Break removes this
 * component 0.15 seconds later.
 */
using UnityEngine;

public class MitchHelmetBreak : ArmorBreak, IHandlesHealth
{
    [SerializeField]
    private GameObject[] StagesOfHelmet, BrokenPieces;
    [SerializeField]
    private float StartHealth;

    protected override void Start()
    {
        base.Start();
        StartHealth = myHealth.health;
    }
    public void Update()
    {
        for (int i = 0; i < StagesOfHelmet.Length; i++)
        {
            // Stage i hides when the health fraction plus 0.3 falls below (i + 1) / N; with three
            // stages, the last hides below 0.7, the middle below about 0.37 and the first below
            // about 0.03.
            if (((myHealth.health / StartHealth) + 0.3f) < ((i+1.0f) / StagesOfHelmet.Length))
            {
                // The activeSelf check spawns each stage's piece only once; BrokenPieces needs an
                // entry for every stage index.
                if (StagesOfHelmet[i].gameObject.activeSelf)
                {
                    SpawnBrokenPiece(i);
                    StagesOfHelmet[i].SetActive(false);
                }
            }
        }
    }
    protected void SpawnBrokenPiece(int i)
    {
        if (BrokenPieces != null)
        {
            GameObject newPiece = Instantiate(BrokenPieces[i], transform.position, transform.rotation) as GameObject;
            Rigidbody fragmentBody = newPiece.GetComponent<Rigidbody>();
            if (fragmentBody != null)
            {
                fragmentBody.velocity = Vector3.up * addedPopOffUpForce;
                fragmentBody.angularVelocity = UnityEngine.Random.onUnitSphere;
            }
        }
    }
    public override void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        if(damageInfo.Reciever != myHealthProxy.GetComponent<HealthHandler>())
        {
            return;
        }
        base.handleDamage(ref damageInfo);
    }
    protected override void Break()
    {
        broken = true;

        vp_Timer.In(0.15f, () =>
        {
            try
            {
                myHealthProxy.revokeInterest(this);
                Destroy(this);
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
        });
    }
}
