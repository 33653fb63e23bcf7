/*
 * Tracks hit points for anything that can be damaged and runs its death logic once. A static
 * Handlers map links every GameObject under a hierarchy root to the nearest HealthHandler on it or
 * above it, so hits on child colliders resolve through getHandler. Damage goes through sendDamage:
 * registered IHandlesHealth parties see the DamageInfo in ascending priority order and may change
 * it, then DamageCallbacks run and health drops. On reaching zero, the killer and cause are
 * recorded and death callbacks and OnDeath fire. sendHealth adds health up to MaxHealth, and
 * ResetHealth restores the value captured on the first enable.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// This is the part of the code that handles
/// Anything with health. It will have
/// a hitpoints health amount.
/// When the health is gone,
/// it triggers on death
/// </summary>
public class HealthHandler : MonoBehaviour {
	// Priorities for declareInterest: lower runs first.
	public static class InterestType { public const int Everything = 0; }
	public static class InterestFlags { public const int damage = 0; }

    /// <summary>
    /// Passed by ref so callbacks can alter the same DamageInfo, including Damage, before health is
    /// reduced.
    /// </summary>
    public delegate void DamageTaken(ref DamageInfo damageInfo);
    public delegate void Died();
    public delegate void HealthRecieved(float health);

    /// <summary>
    /// Shared by all instances; maps each registered GameObject to the HealthHandler that owns it,
    /// filled by AddToDictionary and read by getHandler.
    /// </summary>
    public static Dictionary<UnityEngine.GameObject, HealthHandler> Handlers = new Dictionary<GameObject, HealthHandler>();
    protected class InterestedParty
    {
        public IHandlesHealth party;
        public int priority;
        public InterestedParty() { }
    }

    /// <summary>
    /// When true, sendDamage still subtracts health but never enters the death branch.
    /// </summary>
    [HideInInspector]public bool serverHasAuthority;

    public struct DamageInfo
    {
        public string Source;
        public float Damage;
        public GameObject Sender;
        public HealthHandler Reciever;
        public bool Explosive;
        /// <summary>
        /// InstanceID of the original instance of the Sender gameObject. In the case of bullets, this is initial instantiator.
        /// </summary>
        public int originID;

        /// <summary>
        /// Both shorter constructors set originID to the sender's own instance ID, so sender must
        /// not be null, and a hit built this way never counts as propagated explosion damage.
        /// </summary>
        public DamageInfo(string source, float damage, GameObject sender, HealthHandler reciever)
        {
            Source = source;
            Damage = damage;
            Sender = sender;
            Reciever = reciever;
            Explosive = false;
            originID = sender.GetInstanceID();
        }

        public DamageInfo(string source, float damage, GameObject sender, HealthHandler reciever, bool explosive)
        {
            Source = source;
            Damage = damage;
            Sender = sender;
            Reciever = reciever;
            Explosive = explosive;
            originID = sender.GetInstanceID();
        }

        /// <summary>
        /// Lets a caller carry the instantiator's ID; on an explosive hit, if it differs from
        /// Sender's ID, sendDamage treats the hit as propagated.
        /// </summary>
        public DamageInfo(string source, float damage, GameObject sender, HealthHandler reciever, bool explosive, int OriginID)
        {
            Source = source;
            Damage = damage;
            Sender = sender;
            Reciever = reciever;
            Explosive = explosive;
            originID = OriginID;
        }
    }

    public DamageTaken DamageCallbacks;
    public HealthRecieved HealCallbacks;
    public Died DiedCallbacks;

    public bool DebugDamageTaken = false;
    public UnityEvent OnDeath, OnHit;

    public GameObject KilledBy { get; protected set; }
    public String CauseOfDeath { get; protected set; }

    public float TimeOfDeath { get; protected set; }

    public string StatsDescKiller { get; protected set; }
    public string StatsDescCauseOfDeath { get; protected set; }

    /// <summary>
    /// Guards the death branch and ForceDeath so death callbacks fire once until ResetHealth clears
    /// it.
    /// </summary>
    protected bool hasDied = false;

    /// <summary>
    /// Holds the Source of the most recent hit that got past the early returns in sendDamage.
    /// </summary>
    public string lastDamage = "";

    private void OnEnable()
    {
        AddToDictionary(gameObject);
        // -1 marks the value as not yet captured, so the health present at the first enable is
        // kept across later disable/enable cycles and used by ResetHealth.
        if (_InitialHealth == -1f)
        {
            _InitialHealth = health;
        }
    }

    public float health = 100f;
    /// <summary>
    /// -1 means sendHealth applies no cap.
    /// </summary>
    public float MaxHealth = -1f;
    public bool canheal = true;
    public AudioClip[] DamageSFX;
    public AudioClip[] DeathSFX;
    public UnityEngine.Audio.AudioMixerGroup SFXMixer;


    protected List<InterestedParty> interestedParties = new List<InterestedParty>();
    protected float _InitialHealth = -1f;

    /// <summary>
    /// Cleared for the rest of a frame after a propagated explosive hit, so further propagated
    /// explosive hits in that frame are dropped.
    /// </summary>
    private bool AcceptPropagatedExplosionDamage = true;

    public virtual void sendDamage(GameObject sender, HealthHandler reciever, string source, float damage, bool explosive = false) 
	{
        DamageInfo Info = new DamageInfo(source, damage, sender, reciever, explosive);
        sendDamage(ref Info);
	}

    /// <summary>
    /// Order matters: parties run first, then DamageCallbacks, and both run before health is
    /// reduced, so any change they make to Info.Damage is what gets subtracted.
    /// </summary>
    public virtual void sendDamage(ref DamageInfo Info)
    {
        // The player's handler ignores all damage while iFrames is zero or above.
        if (StrafeMan_Controller.playerComponent != null && Info.Reciever == StrafeMan_Controller.playerComponent.hh && StrafeMan_Controller.playerComponent.iFrames >= 0f)
        {
            return;
        }

        // A propagated explosive hit (originID differs from Sender) is dropped while the flag is
        // cleared, unless Damage is exactly 100000.
        if(Info.Explosive && Info.originID != Info.Sender.GetInstanceID() && !AcceptPropagatedExplosionDamage && Info.Damage != 100000f)
        {
            return;
        }

        // Example: a Damage of -20 becomes 20, so no hit can raise health.
        Info.Damage = Mathf.Abs(Info.Damage); //You don't get to heal anything.

        List<InterestedParty> removeList = null;
        // declareInterest keeps interestedParties sorted ascending, so lower priority numbers see
        // the hit first.
        for (int i = 0; i < interestedParties.Count; i++)
        {
            try
            {
                if (interestedParties[i] == null)
                    continue;
                interestedParties[i].party.handleDamage(ref Info);
            }
            catch (Exception e)
            {
                // A party that throws is logged and collected, and the other parties still run;
                // removal waits until after the loop so indices don't shift mid-iteration.
                Debug.LogError(e);
                if (removeList == null)
                    removeList = new List<InterestedParty>();
                removeList.Add(interestedParties[i]);
            }
        }
        lastDamage = Info.Source;
        if (removeList != null)
        {
            for (int i = 0; i < removeList.Count; i++)
            {
                interestedParties.Remove(removeList[i]);
            }
        }

        sendDamageCallBacks(ref Info);
        health -= Info.Damage;
        if (OnHit != null)
            OnHit.Invoke();

        if(DamageSFX != null && DamageSFX.Length > 0)
        {
            Strafe_Utils.PlayAudioAt(DamageSFX[UnityEngine.Random.Range(0, DamageSFX.Length)], transform.position, 1f, 5f, 0f, SFXMixer);
        }

        if (DebugDamageTaken)
            Debug.Log("Base handler recieved " + Info.Damage);

        // Clamps to zero so the death check below can test health == 0 exactly. Example: health 15
        // and damage 40 give -25, which is stored as 0.
        if(health < 0)
        {
            health = 0.0f;
        }

        // Death requires no PizzaManController.ThePizzaMan, health at zero, no earlier death and
        // no server authority.
        if (PizzaManController.ThePizzaMan == null && health == 0 && !hasDied && !serverHasAuthority)
        {
            if ((health - Info.Damage) <= 0f)
            {
                KilledBy = Info.Sender;
                CauseOfDeath = Info.Source;
                TimeOfDeath = Time.time;
                // Like the invincibility check above, this checks playerComponent for null first.
                if (StrafeMan_Controller.playerComponent != null && StrafeMan_Controller.playerComponent.hh == this)
                {
                    // Only the player's own death builds the stats description text.
                    SetupStatsDescriptionText(Info);
                }
                else
                {
                    // For any other victim, a killing ReliableBullet flagged as reflected unlocks
                    // the BACK_AT_YA achievement.
                    ReliableBullet Bullet = KilledBy.GetComponent<ReliableBullet>();
                    if (Bullet != null && Bullet.reflected)
                    {
                        AchievementManager.UnlockAchievement(AchievementManager.AchievementId.BACK_AT_YA);
                    }
                }
                // Set before the callbacks run, so a callback that damages this handler again
                // cannot re-enter the death branch.
                hasDied = true;
                sendDeathCallBacks();

                if (OnDeath != null)
                {
                    OnDeath.Invoke();
// The death sound plays only when OnDeath is non-null.
if(DeathSFX != null && DeathSFX.Length > 0)
        {
            Strafe_Utils.PlayAudioAt(DeathSFX[UnityEngine.Random.Range(0, DeathSFX.Length)], transform.position, 1f, 5f, 0f, SFXMixer);
        }
                }
            }
        }

        // Needs isActiveAndEnabled because a coroutine cannot be started on an inactive object;
        // the coroutine restores the flag at the end of the frame.
        if(Info.Explosive && Info.originID != Info.Sender.GetInstanceID() && isActiveAndEnabled)
        {
            AcceptPropagatedExplosionDamage = false;
            StartCoroutine(ResetAcceptPropagatedExplosionDamage());
        }
    }

    IEnumerator ResetAcceptPropagatedExplosionDamage()
    {
        yield return new WaitForEndOfFrame();
        AcceptPropagatedExplosionDamage = true;
    }

    /// <summary>
    /// Kills outright with cause MELEE, skipping the invincibility, ThePizzaMan and
    /// serverHasAuthority checks; KilledBy, the stats text and the death sounds are left untouched.
    /// </summary>
    public void ForceDeath()
    {
        if (!hasDied)
        {
            CauseOfDeath = "MELEE";
            TimeOfDeath = Time.time;
            health = 0.0f;
            hasDied = true;
            sendDeathCallBacks();

            if (OnDeath != null)
            {
                OnDeath.Invoke();
            }
        }
    }

    /// <summary>
    /// Maps the killing hit to StatsDescKiller and StatsDescCauseOfDeath; the Source checks run
    /// before the killer's descriptor is used, so a matching Source wins over who fired the hit.
    /// </summary>
    protected void SetupStatsDescriptionText(DamageInfo info)
    {
        GameObject killer = info.Sender;
        string COD = info.Source;
        IEnemyStatsDescriptors killerTypeDescription = null;
        IBulletOwner bulletOwner = null;
        string killerOwner = string.Empty;

        if(killer != null)
        {
            // When the sender is a bullet with an owner, the descriptor comes from the owner, and
            // the owner's name feeds the suicide check below.
            bulletOwner = killer.GetComponent<IBulletOwner>();
            if(bulletOwner != null && bulletOwner.owner != null)
            {
                killerOwner = bulletOwner.owner.name;
                killerTypeDescription = killer.GetComponent<IBulletOwner>().owner.GetComponent<IEnemyStatsDescriptors>();
            }
            else
            {
                killerTypeDescription = killer.GetComponent<IEnemyStatsDescriptors>();
            }
        }



        if(killerTypeDescription != null)
        {
            Debug.Log("Descriptor: " + killerTypeDescription.StatsEnemyName);
        }
        
        if (COD == "Acid" || COD == "Toxic" || COD == "Orange" || COD == "OrangeFloor" || COD == "ToxicBarrel")
        {
            StatsDescKiller = "Acid";
            StatsDescCauseOfDeath = null;
        }
        else if (COD == "Barrel")
        {
            StatsDescKiller = "EXPLOSION";
            StatsDescCauseOfDeath = null;
        } 
        else if (COD == "Fire")
        {
            StatsDescKiller = "FIRE";
            StatsDescCauseOfDeath = null;
        }
        else if(COD == "BOSS TURRET")
        {
            StatsDescKiller = "BOSS TURRET";
            StatsDescCauseOfDeath = null;
        }
        
        else if(COD == "BOSS ROCKET")
        {
            StatsDescKiller = "BOSS ROCKET";
            StatsDescCauseOfDeath = null;
        }
        else if (killerOwner == "StrafeMan" || COD == "PlayerExplosion" || COD == "Fall Damage" || COD == "TripBomb" || COD == "RailgunShot" || (killer != null && killer.name == "secondary(Clone)"))
        {
            // Deaths caused by the player are all reported as Suicide, whether detected by the
            // owner name StrafeMan, one of these Sources or a sender named secondary(Clone).
            StatsDescKiller = "Suicide";
            StatsDescCauseOfDeath = null;
        }
        else if (killerTypeDescription != null)
        {

            StatsDescKiller = killerTypeDescription.StatsEnemyName;
            // Any enemy name containing "daddy", in any case, is shown as GLUTTON.
            if(StatsDescKiller.ToLower().Contains("daddy"))
            {
                StatsDescKiller = "GLUTTON";
            }
            // A null Source, or one starting with MELEE, picks a random melee line; otherwise a
            // random ranged line is used if any exist, and if none do both texts are cleared. The
            // int overload of Range excludes its upper bound, so the index always falls inside the
            // array.
            if (COD == null || COD.StartsWith("MELEE"))
            {
                StatsDescCauseOfDeath = killerTypeDescription.StatsMeleeDeaths[UnityEngine.Random.Range(0, killerTypeDescription.StatsMeleeDeaths.Length)];
            }
            else if (killerTypeDescription.StatsRangedDeaths.Length > 0)
            {
                StatsDescCauseOfDeath = killerTypeDescription.StatsRangedDeaths[UnityEngine.Random.Range(0, killerTypeDescription.StatsRangedDeaths.Length)];
            }
            else
            {
                StatsDescKiller = null;
                StatsDescCauseOfDeath = null;
            }
        }
        else
        {
                // With no descriptor, an explosive hit still reports EXPLOSION; any other hit
                // leaves both texts null.
                if(info.Explosive)
                {
                    StatsDescKiller = "EXPLOSION";
                    StatsDescCauseOfDeath = null;
                    return;
                }

            StatsDescKiller = null;
            StatsDescCauseOfDeath = null;
        }
    }

    /// <summary>
    /// Each of these send wrappers skips the invocation when no delegate is subscribed.
    /// </summary>
    protected void sendDamageCallBacks(ref DamageInfo info)
    {
        if (DamageCallbacks != null)
        {
            DamageCallbacks(ref info);
        }
    }

    protected void sendHealCallBacks(float heal)
    {
        if(HealCallbacks != null)
        {
            HealCallbacks(heal);
        }
    }

    protected void sendDeathCallBacks()
    {
        if (DiedCallbacks != null)
        {
            DiedCallbacks();
        }
    }

    /// <summary>
    /// Returns early if g is already a key; otherwise it registers the whole hierarchy starting
    /// from g's root, not just g.
    /// </summary>
    public static void AddToDictionary(GameObject g)
    {
        GameObject root = g.transform.root.gameObject;
        if (Handlers.ContainsKey(g))
        {
            return;//If we already have a key for this object, don't build past it!
        }

        AddToDictionary(root, null);
    }

    /// <summary>
    /// Depth-first walk in which each object maps to its own HealthHandler or, lacking one, to the
    /// nearest ancestor's. Example: a root with handler A, a child without one and a grandchild
    /// with B give root→A, child→A, grandchild→B. Objects above any handler stay unmapped, and
    /// existing keys are never overwritten.
    /// </summary>
    private static void AddToDictionary(GameObject g, HealthHandler previousHH)
    {
        HealthHandler h = g.GetComponent<HealthHandler>();
        if (h == null)
        {
            h = previousHH;
        }

        if (h != null)
        {
            if (!Handlers.ContainsKey(g))
            {
                Handlers.Add(g, h);
            }
        }
        foreach (Transform t in g.transform)
        {
            AddToDictionary(t.gameObject, h);
        }
    }

    /// <summary>
    /// Removes only this object's key; its children keep their entries.
    /// </summary>
    public static void RemoveHandlerLink(GameObject g)
    {
        if (Handlers.ContainsKey(g))
        {
            Handlers.Remove(g);
        }
    }

    public static HealthHandler getHandler(GameObject g)
    {
        if (Handlers.ContainsKey(g))
        {
            return Handlers[g];
        }
        return null;
    }

    /// <summary>
    /// Declaring an existing party again only updates its priority. The list is re-sorted ascending
    /// after every call, and List.Sort is not stable, so parties with equal priority may change
    /// their relative order.
    /// </summary>
    public void declareInterest(IHandlesHealth iiH, int Priority = 0)
    {
        InterestedParty Party = interestedParties.Where(p => p.party == iiH).FirstOrDefault();
        if (Party != null)
        {
            Party.priority = Priority;
        }
        else
        {
            Party = new InterestedParty();
            Party.party = iiH;
            Party.priority = Priority;

            interestedParties.Add(Party);
        }
        interestedParties.Sort(delegate (InterestedParty a, InterestedParty b)
        {
            return a.priority.CompareTo(b.priority);
        }
        );
    }

    public void revokeInterest(IHandlesHealth iiH)
    {
        InterestedParty Party = interestedParties.Where(p => p.party == iiH).FirstOrDefault();
        if (Party != null)
        {
            interestedParties.Remove(Party);
        }
    }

    public void PrintPriorityList()
    {
        foreach (var item in interestedParties)
        {
            Debug.Log(item.priority);
        }
        if (interestedParties.Count == 0)
        {
            Debug.Log("No Registered Parties!");
        }
    }

    public void ChangeInterestPriority(IHandlesHealth iiH, int NewPriorirty)
    {
        declareInterest(iiH, NewPriorirty);
    }

    /// <summary>
    /// Returns false without any change when health is already at or above a set MaxHealth, and
    /// with overHeal it also sends -1 to HealCallbacks. Otherwise it adds amount, clamps to
    /// MaxHealth and reports the actual gain. Example: MaxHealth 100, health 90 and amount 25 give
    /// 100, callbacks receive 10, and the method returns true.
    /// </summary>
    public bool sendHealth(float amount, bool overHeal = false)
    {
        float oldH = health;
        if (oldH >= MaxHealth && MaxHealth != -1)
        {
            if (!overHeal)
            {
                return false;
            }
            else
            {
                sendHealCallBacks(-1);
                return false;
            }

        }

        health += amount;

        if (MaxHealth != -1 && health > MaxHealth)
            health = MaxHealth;

        sendHealCallBacks(health - oldH);

        return true;
    }

    /// <summary>
    /// Restores the health captured on the first enable and allows death to fire again; KilledBy
    /// and the other death fields keep their values.
    /// </summary>
    public void ResetHealth()
    {
        health = _InitialHealth;
        hasDied = false;
    }
}
