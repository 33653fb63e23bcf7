/*
 * Runs the boss fight. Health thresholds advance a damage stage that breaks stage objects, fires
 * stage events and drops ceiling panels. After the first damage-blocker call, a timed cycle
 * rotates through four attack stages, toggling the shield, turret patterns and enemy tubes. Public
 * flag arrays act as one-shot animator triggers. The stage index is static so the turret and tube
 * loops can read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class BossController : MonoBehaviour {
    public bool[] Buttons;
    public bool[] Levers;
    public bool[] DamageMilestone;
    public float minLeverSwitchTime = 1f;
    public float maxLeverSwitchTime = 4f;
    /// <summary>
    /// Starting below any Time.time makes the first Update choose a lever target at once.
    /// </summary>
    protected float nextLeverTime = -1f;
    public float LeverSwitchDelta;
    protected float currentLeverTime;
    protected float targetLeverTime;

    public HealthHandler[] Stage1Breakables;
    public HealthHandler[] Stage2Breakables;
    public HealthHandler[] Stage3Breakables;
    public HealthHandler[] Stage4Breakables;

    protected HealthHandler PatriachyPower;

    public TurretController[] Turrets;
    public BossSlide[] Slides;

    public SelectiveDamager[] cogDamagers;

    public List<int> HealthMileStones;

    public GameObject Door;

    public GameObject BloodFillUp;

    public bool ActivateBossFight;

    public BossCeilingPanels PanelController;

    protected Animator BossAnimator;

    public GameObject DamageBlocker;
    protected int DamageStage;

    public enum StageTypes {
        SpiralTurrents, SlowEnemyChutes, WaveTurrets, FastEnemyChutes
    }
    /// <summary>
    /// It is static, so it outlives scene loads; Start resets it to 0.
    /// </summary>
    public static int currentStage = 0;

    public UnityEvent OnStage1;
    public UnityEvent OnStage2;
    public UnityEvent OnStage3;
    public UnityEvent OnStage4;

    public AudioSource ShieldOn;
    public AudioSource ShieldOff;
    public AudioSource ShieldLoop;

    protected bool FirstRun = true;
    void Start() {
        currentStage = 0;
        PatriachyPower = GetComponent<HealthHandler>();
        // Die runs when this object's HealthHandler reports death.
        PatriachyPower.DiedCallbacks += Die;
        BossAnimator = GetComponent<Animator>();
        LightingSceneAdjuster.TheLightingSceneAdjuster.StartSwitch(LightingSceneAdjuster.TheLightingSceneAdjuster.BossFightSettings, 5f);
    }

    void Update() {
        UpdateDamage();
        if (nextLeverTime < Time.time) {
            nextLeverTime = Time.time + UnityEngine.Random.Range(minLeverSwitchTime,maxLeverSwitchTime);
            // The int overload excludes its maximum, so the target is 0, 1 or 2.
            targetLeverTime = UnityEngine.Random.Range(0, 3);
        }
        // The Idle blend value eases toward the target at LeverSwitchDelta per second instead of
        // jumping.
        currentLeverTime = Mathf.MoveTowards(currentLeverTime,targetLeverTime,LeverSwitchDelta*Time.deltaTime);
        if (BossAnimator != null) {
            BossAnimator.SetFloat("Idle", currentLeverTime);
        }
        for (int i = 0; i < Buttons.Length; i++) {
            if (Buttons[i] && BossAnimator != null ) {
                BossAnimator.SetTrigger("Button" + (i+1));
            }
            // Each flag is cleared every frame, so setting one fires its trigger exactly once.
            // Index 0 maps to "Button1".
            Buttons[i] = false;
        }
        for (int i = 0; i < Levers.Length; i++) {
            if (Levers[i] && BossAnimator != null) {
                // The lever offset is 2, so index 0 fires "Levers2".
                BossAnimator.SetTrigger("Levers" + (i + 2));
            }
            Levers[i] = false;
        }
        for (int i = 0; i < DamageMilestone.Length; i++) {
            if (DamageMilestone[i] && BossAnimator != null) {
                BossAnimator.SetTrigger("DamageReaction" + (i + 1));
            }
            DamageMilestone[i] = false;
        }
    }

    IEnumerator TempCycleBossStages() {
        // Every 22 s the stage wraps through 0..3 until four damage milestones have completed.
        while (DamageStage < 4) {
            yield return new WaitForSeconds(22f);
            currentStage++;
            currentStage %= 4;
            SetAttackStage((StageTypes)currentStage);
        }
    }

    void Die() {
        // The door's tweens play forward when the boss dies.
        var objs = Door.GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
        foreach (var item in objs) {
            item.DOPlayForward();
        }
        GameObject.Destroy(GetComponent<Animator>());
        StopAllCoroutines();   // the stage cycle and the tubes drive the animator just destroyed
        MusicController.TheMusicController.StopAll();
    }

    private void AE_Button1() {
        int activeTurretNum = -1;
        // Stages 1 and 3 return before any turret changes, so the turrets keep their current
        // state.
        if (currentStage == 1 || currentStage == 3) {
            // turn them both off
            return;
        } else if (currentStage == 2) {
            // turn one of them off so we can get spirals and lines (spirals are impossible with 2 circular fire patters)
            activeTurretNum = UnityEngine.Random.Range(0, 2);
        }
        // At stage 0, activeTurretNum stays -1 and matches no index, so every turret is switched
        // on.
        for (int i = 0; i < Turrets.Length; i++) {
            if (i == activeTurretNum) {
                Turrets[i].activePhase = false;
            } else {
                Turrets[i].activePhase = true;
            }
        }
    }

    private void AE_Button2() {
        int CountSpawned = 0;
        foreach (var slide in Slides) {
            var spawn = UnityEngine.Random.value;
            // Each slide has a 25% chance to spawn, but only the first two slides that spawn also
            // get a gun.
            if (spawn < .25f) {
                if (CountSpawned < 2) {
                    slide.SpawnGun = true;
                    CountSpawned++;
                }
                slide.currentPattern = UnityEngine.Random.Range(0,2);
                
                slide.spawn = true;
            }
        }
    }

    void EnableDamageBlockerInt(int i) {
        // The first call of either kind starts the stage cycle, and it starts only once.
        if (FirstRun) {
            StartCoroutine(TempCycleBossStages());
            FirstRun = false;
        }
        // Only 1 raises the blocker; any other value lowers it.
        if (i == 1) {
            EnableDamageBlocker(true);
        } else {
            EnableDamageBlocker(false);
        }
    }

    void EnableDamageBlocker(bool on) {
        if (on) {
            DamageBlocker.SetActive(true);
            ShieldOff.Stop();
            ShieldOn.Play();
            ShieldLoop.Play();
            for (int i = 0; i < cogDamagers.Length; i++) {
                // While shielded, the cog damagers spin up and switch to the ThresholdGreater
                // mode; lowering the shield sets them back to Only.
                cogDamagers[i].Type = SelectiveDamager.SelectiveType.ThresholdGreater;
                cogDamagers[i].GetComponent<RotateTransform>().SpinUp();
            }
        } else {
            DamageBlocker.SetActive(false);
            ShieldOff.Play();
            ShieldOn.Stop();
            ShieldLoop.Stop();
            GameObject.FindObjectOfType<testOverheat>().blink = true;
            
            for (int i = 0; i < cogDamagers.Length; i++) {
                cogDamagers[i].Type = SelectiveDamager.SelectiveType.Only;
                cogDamagers[i].GetComponent<RotateTransform>().SpinDown();
            }
        }
    }

    /// <summary>
    /// HealthMileStones is read as descending thresholds, and at most one is consumed per frame. If
    /// health drops from 800 to 480 past [750, 500, ...], stage 0 completes this frame and stage 1
    /// the next.
    /// </summary>
    public void UpdateDamage() {
        if (HealthMileStones.Count > 0) {
            if (PatriachyPower.health <= HealthMileStones[0]) {
                HealthMileStones.RemoveAt(0);
                Debug.Log(DamageStage + "Complete");
                CompleteDamageState(DamageStage);
                DamageStage++;
            }
        }
    }

    IEnumerator ActivateTubes() {
        // Without an animator the tube loop waits one frame and ends.
        if (BossAnimator == null) {
            yield return new WaitForEndOfFrame();
        } else {
            // The loop exits at the first check after the stage cycle moves currentStage away from
            // 1.
            while (currentStage == 1) {
                gameObject.GetComponent<Animator>().SetTrigger("Button2");
                yield return new WaitForSeconds(15f);
            }
        }
    }
    IEnumerator ActivateTubesAngry() {
        if (BossAnimator == null) {
            yield return new WaitForEndOfFrame();
        } else {
            // This is the faster tube loop for stage 3, firing "Button2" every 5 s instead of
            // every 15 s.
            while (currentStage == 3) {
                gameObject.GetComponent<Animator>().SetTrigger("Button2");
                yield return new WaitForSeconds(5f);
            }
        }
    }

    /// <summary>
    /// Stage i sends 100 "Boss" damage to that stage's breakables and invokes its event. Later
    /// stages also drop 3, 4 or 5 panels. Stage 2 fills the blood tweens, and stage 3 drops the
    /// shield.
    /// </summary>
    void CompleteDamageState(int i) {
        if (BossAnimator != null) {
            BossAnimator.SetTrigger("DamageReaction"+(i+1));
        }
        if (i == 0) {
            foreach (HealthHandler hand in Stage1Breakables) {
                hand.sendDamage(gameObject, hand, "Boss", 100, false);
            }
            if (OnStage1 != null) {
                OnStage1.Invoke();
            }

        } if (i == 1) {
            foreach (HealthHandler hand in Stage2Breakables) {
                hand.sendDamage(gameObject, hand, "Boss", 100, false);
            }
            if (OnStage2 != null) {
                OnStage2.Invoke();
            }
            
            PanelController.DropPanels(3);
        } if (i == 2) {
            foreach (HealthHandler hand in Stage3Breakables) {
                hand.sendDamage(gameObject, hand, "Boss", 100, false);
            }
            if (OnStage3 != null) {
                OnStage3.Invoke();
            }
            PanelController.DropPanels(4);
            var objs = BloodFillUp.GetComponentsInChildren<DG.Tweening.DOTweenAnimation>();
            foreach (var item in objs) {
                item.DOPlayForward();
            }
        } if (i == 3) {
            foreach (HealthHandler hand in Stage4Breakables) {
                hand.sendDamage(gameObject, hand, "Boss", 100, false);
            }
            if (OnStage4 != null) {
                OnStage4.Invoke();
            }
            PanelController.DropPanels(5);
            EnableDamageBlocker(false);
        }
    }

    void SetAttackStage(StageTypes type) {
        // This is set first so the tube coroutines started below see their stage.
        currentStage = (int)type;
        switch (type) {
            case (StageTypes.SpiralTurrents):
                // The first three attack stages lower the shield, then raise it again after 6 s as
                // the new attack begins.
                EnableDamageBlocker(false);
                vp_Timer.In(6f, delegate () {
                    EnableDamageBlocker(true);
                    gameObject.GetComponent<Animator>().SetTrigger("Button1");
                    // Turret pattern 0 is used for the spiral stage and 1 for the wave stage; both
                    // index the first two turrets.
                    Turrets[0].currentPattern = 0;
                    Turrets[1].currentPattern = 0;
                });
            break;
            case (StageTypes.SlowEnemyChutes):
                EnableDamageBlocker(false);
                foreach (TurretController tc in Turrets) {
                    tc.activePhase = false;
                }
                vp_Timer.In(6f, delegate () {
                    EnableDamageBlocker(true);
                    StartCoroutine(ActivateTubes());
                });
            break;
            case (StageTypes.WaveTurrets):
                EnableDamageBlocker(false);
                vp_Timer.In(6f, delegate () {
                    EnableDamageBlocker(true);
                    gameObject.GetComponent<Animator>().SetTrigger("Button1");
                    Turrets[0].currentPattern = 1;
                    Turrets[1].currentPattern = 1;
                });
                break;
            case (StageTypes.FastEnemyChutes):
                // The fast-chute stage leaves the shield as it is and only silences the turrets
                // before starting the angry tubes.
                foreach (TurretController tc in Turrets) {
                    tc.activePhase = false;
                }
                vp_Timer.In(6f, delegate () {
                    StartCoroutine(ActivateTubesAngry());
                });
                break;
        } 
    }
}
