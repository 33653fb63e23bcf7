/*
 * Counts boss stages by health milestones and, when the boss dies, switches off its turrets and
 * removes their TurretController components two seconds later.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossStageTest : MonoBehaviour, IHandlesHealth {

    [SerializeField]
    private TurretController[] turrets;
    public List<int> HealthMileStones;
    protected HealthHandler myHealth;
    protected int currentStage = 0;
	// Use this for initialization
    void Start()
    {
        myHealth = GetComponent<HealthHandler>();
        myHealth.DiedCallbacks += Die;
        myHealth.declareInterest(this, 0);
    }

    void Die()
    {
        foreach (var tc in turrets)
        {
            tc.activePhase = false;
            vp_Timer.In(2, delegate() {Destroy(tc);});
        }
    }

    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        // Only one milestone is consumed per hit: with milestones 500 and 200, a hit taking health
        // from 520 to 120 advances one stage.
        if (HealthMileStones.Count > 0 && myHealth.health - damageInfo.Damage <= HealthMileStones[0])
        {
            HealthMileStones.RemoveAt(0);

            Debug.Log(currentStage + "Complete");

            currentStage++;
        }
    }
}
