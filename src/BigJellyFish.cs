/*
 * Enemy that stays hidden and plays ambient sounds until a loud enough noise or damage gives it
 * the player as target, then fades its materials back in and runs the base JellyFish movement.
 * Visibility cycles through Visible, Invisible and InTransition: with no target it fades out and
 * disables the mesh, while SetTarget waits a delay, fades in, and marks it Visible a second later
 * with an aggro sound. Damage switches it to ExtraMad, which targets instantly and spins the
 * model, and hits are zeroed until CanTakeDamage is set 0.2 seconds after ChangeSkin, which is
 * hooked to OnMad. It spawns only at runtime, hovering at a random height that RuntimeSpawnTest
 * saves and PlacedByGeneration applies.
 */
using DG.Tweening;
using UnityEngine;

public class BigJellyFish : JellyFish, IHandlesHealth, ISpawnable
{
    /// <summary>
    /// Set by the first loud enough sound; sendAudioAggro never clears it, so later sounds are
    /// ignored.
    /// </summary>
    protected bool Aggro;
    /// <summary>
    /// Its child ParticleSystem is cached as Fart in Start, so AE_Fart needs it to have one.
    /// </summary>
    public GameObject Puff;

    protected ParticleSystem Fart;

    protected Animator Anim;

    #region Aggroability

    /// <summary>
    /// While false, handleDamage zeroes incoming damage unless the InstaGib mod is active.
    /// </summary>
    protected bool CanTakeDamage;

    #endregion

    /// <summary>
    /// Noise threshold: sendAudioAggro fires when twice the volume exceeds it, and the threshold is
    /// halved for player sounds.
    /// </summary>
    public float Aggroability = 5;

    public AudioClip[] PersueClips;
    public AudioClip[] AggroAudioClips;

    /// <summary>
    /// Picked at random for ambient playback while there is no target; an empty array makes the
    /// index lookup throw.
    /// </summary>
    public AudioClip[] Ambience;

    /// <summary>
    /// InTransition covers the fade-in, so a reveal callback that fires during it returns without
    /// restarting the fade.
    /// </summary>
    protected enum Visiblity
    {
        Visible,
        Invisible,
        InTransition
    }

    /// <summary>
    /// Time.time after which the next ambient clip plays; -1 lets the first one play on the first
    /// targetless frame.
    /// </summary>
    protected float nextTime = -1;

    protected Visiblity visible;

    private bool instantSwap;

    protected override void Start()
    {
        base.Start();
        Anim = GetComponentInChildren<Animator>();

        skinnedmesh = GetComponentInChildren<SkinnedMeshRenderer>();
        OnMad += ChangeSkin;
        target = null;
        gameObject.layer = LayerNumber.Enemies;
        // Registers for damage callbacks so handleDamage can rewrite each hit before it applies.
        myHealth.declareInterest(this, HealthHandler.InterestFlags.damage);
        Fart = Puff.GetComponentInChildren<ParticleSystem>();
        visible = Visiblity.Visible;
        // Caches each material's starting color as the fade-in target; materials without _Color
        // get magenta, which both fade loops treat as a skip marker.
        var materials = skinnedmesh.sharedMaterials.Length;
        Colors = new Color[materials];
        for (var i = 0; i < materials; i++)
            if (skinnedmesh.sharedMaterials[i].HasProperty("_Color"))
                Colors[i] = skinnedmesh.sharedMaterials[i].color;
            else
                Colors[i] = Color.magenta;
    }

    protected SkinnedMeshRenderer skinnedmesh;
    protected Color[] Colors;

    /// <summary>
    /// Turns per second of the model's spin while ExtraMad; 2 gives 720 degrees per second.
    /// </summary>
    public float spiralSpeed = 2f;

    protected override void Update()
    {
        // With no target it hides and idles; with one it moves only once fully Visible, so it
        // stays still during the fade-in.
        if (target == null)
        {
            if (visible == Visiblity.Visible)
            {
                // Set before the fades start, so this block runs once each time the target is
                // lost.
                visible = Visiblity.Invisible;
                for (var i = 0; i < skinnedmesh.sharedMaterials.Length; i++)
                {
                    var newColor = Colors[i];
                    if (newColor == Color.magenta) continue;
                    newColor.a = 0;
                    // Tagged with this object so SetTarget can kill a fade-out that is still
                    // running.
                    skinnedmesh.materials[i].DOColor(newColor, 1f).SetId(this);
                }

                // Disables the mesh just after the one-second fade ends, unless a reveal has
                // changed the state in the meantime.
                vp_Timer.In(1.1f, () => { if (visible == Visiblity.Invisible) skinnedmesh.enabled = false; });
            }

            if (nextTime < Time.time)
            {
                // Integer Random.Range excludes its maximum, so the gap is 4 to 9 whole seconds.
                nextTime = Time.time + Random.Range(4, 10);
                var theAudio = Strafe_Utils.PlayAudioAt(Ambience[Random.Range(0, Ambience.Length)],
                    transform.position, 1,
                    1, 0, group);
                // Parented so the sound follows the jellyfish, with a 5 to 20 unit distance range.
                theAudio.transform.parent = transform;
                theAudio.minDistance = 5;
                theAudio.maxDistance = 20;
            }
        }
        else if (visible == Visiblity.Visible)
        {
            base.Update();
            // Spins the animated model about its local up axis by 360 * spiralSpeed degrees per
            // second.
            if (ExtraMad) Anim.transform.rotation *= Quaternion.AngleAxis(360 * spiralSpeed * Time.deltaTime, Vector3.up);
        }
    }


    protected void ChangeSkin()
    {
        // Tints material slot 1 to a translucent red (RGB 255, 64, 64 with alpha about 0.7) over
        // 0.4 s; the renderer must have at least two materials.
        skinnedmesh.materials[1].DOColor(new Color(1, (float) 64 / 255, (float) 64 / 255, (float) 178 / 255), 0.4f);
        // Damage opens 0.2 s later, halfway through the tint.
        vp_Timer.In(0.2f, () => CanTakeDamage = true);
    }

    protected override void AddForce()
    {
        // While ExtraMad and pointing mostly upward (forward.y above 0.8), thrust drops to a
        // third, e.g. 30 becomes 10; otherwise full currentSpeed is applied.
        if (ExtraMad)
        {
            if (transform.forward.y > 0.8f)
                myRB.AddForce(
                    (currentSpeed / 3) * Time.deltaTime * transform.forward,
                    ForceMode.Acceleration);
            else
                myRB.AddForce(
                    currentSpeed * Time.deltaTime * transform.forward,
                    ForceMode.Acceleration);
        }
        else
            myRB.AddForce(
                currentSpeed * Time.deltaTime * transform.forward,
                ForceMode.Acceleration);
    }


    /// <summary>
    /// Aggroes on the first sound where volume * 2 beats the threshold: with Aggroability 5, a
    /// "Player" sound needs volume above 1.25 and any other source above 2.5.
    /// </summary>
    public virtual void sendAudioAggro(float volume, GameObject target = null, string source = "Default")
    {
        var actualAggroability = Aggroability;
        if (source == "Player") actualAggroability = actualAggroability / 2;
        if (volume * 2 > actualAggroability && Aggro == false)
        {
            Aggro = true;
            SetTarget(StrafeMan_Controller.playerGameObject.transform);
        }
    }

    /// <summary>
    /// The first hit after level generation has finished makes it ExtraMad and reveals it at once
    /// on the player.
    /// </summary>
    public void handleDamage(ref HealthHandler.DamageInfo damageInfo)
    {
        if (ExtraMad == false && LevelGenManager.TheLevelGenManager != null &&
            LevelGenManager.TheLevelGenManager.isGenerating == false)
        {
            ExtraMad = true;
            instantSwap = true;
            SetTarget(StrafeMan_Controller.playerGameObject.transform, true);
        }

        // InstaGib overrides everything, including the CanTakeDamage gate, with 1000 damage.
        if (LevelGenManager.CurrentMod == LevelGenManager.RunMod.InstaGib)
        {
            damageInfo.Damage = 1000;
            return;
        }

        if (CanTakeDamage == false) damageInfo.Damage = 0;
    }


    protected void SetTarget(Transform _target, bool Instant = false)
    {
        // Returns while paused, when a target already exists, or unless it is Invisible, so
        // nothing happens until Update has started hiding it.
        if (Time.timeScale == 0) return;
        if (target != null || visible != Visiblity.Invisible) return;
        {
            // Normal reveals wait a random 1 to 3 whole seconds, since the integer Range excludes
            // 4; Instant waits 0.01 s.
            float Timer = Random.Range(1, 4);
            if (Instant) Timer = 0.01f;
            vp_Timer.In(Timer, () =>
            {
                // Several calls can queue callbacks; one that fires while another reveal is
                // mid-fade exits here.
                if (visible == Visiblity.InTransition) return;

                // Once ExtraMad, only the instant reveal from handleDamage may go through, so
                // slower pending reveals are dropped.
                if (ExtraMad && !Instant) return;

                target = _target;
                visible = Visiblity.InTransition;

                skinnedmesh.enabled = true;
                // Stops the fade-out tweens tagged in Update so they cannot fight the fade-in.
                DOTween.Kill(this);

                for (var i = 0; i < skinnedmesh.sharedMaterials.Length; i++)
                {
                    if (Colors[i] == Color.magenta) continue;
                    var duration = 0.5f;
                    if (Instant) duration = 0.01f;

                    // Fades each colored slot back to its cached start color with a bounce ease.
                    var tw = skinnedmesh.materials[i].DOColor(Colors[i], duration);
                    tw.SetEase(Ease.InOutBounce);
                }

                // Update resumes movement only after this delay marks it Visible.
                var timer = 1f;

                if (Instant) timer = 0.01f;

                vp_Timer.In(timer, () =>
                {
                    visible = Visiblity.Visible;
                    // Plays a seeded-random aggro clip parented to the jellyfish, with a 100-unit
                    // maximum distance.
                    var theAudio =
                        Strafe_Utils.PlayAudioAt(SeededRandom.GetSeededRandom(AggroAudioClips, Random.value),
                            transform.position, 1, 1,
                            0, group);
                    theAudio.transform.parent = transform;
                    theAudio.minDistance = 5;
                    theAudio.maxDistance = 100;
                });
            });
        }
    }

    /// <summary>
    /// Emits a single particle from the cached Puff system.
    /// </summary>
    public void AE_Fart()
    {
        Fart.Emit(1);
    }

    #region ISpawnable Implementation

    public string SpawnID
    {
        get { return "Standard-Biped"; }
    }

    public GameObject SpawnableType
    {
        get { return gameObject; }
    }


    /// <summary>
    /// Only ground spawn points qualify.
    /// </summary>
    public bool AcceptableSpawntype(SpawnType type)
    {
        return type == SpawnType.Ground;
    }

    /// <summary>
    /// Always null, so no baked placement is offered.
    /// </summary>
    public ValidSpawn BakedPlacementTest(Vector3 Position, RaycastHit Hit, LevelNode1 owner, Spawner1 Spawner)

    {
        return null; //because we never use baked spawns for this enemy
    }

    /// <summary>
    /// Accepts a spot that is not the Canyon end node, has clearance from other large enemies, and
    /// fits a free sphere at a random height, which is stored in savedParams for
    /// PlacedByGeneration.
    /// </summary>
    public bool RuntimeSpawnTest(ValidSpawn Spawn, GameObject G)
    {
        var oct = Spawn.Owner.myOctree;
        var pos = Spawn.GetPositionInRoom(G);

        if (LevelGenManager.CurrentZone == LevelGenManager.eCurrentZone.Canyon && Spawn.Owner == LevelGenManager.TheLevelGenManager.CurrentGeoGenerator.EndNode) 
            return false;
        RaycastHit hit;

        // Radii pair with the types by index: 10 for big jellyfish and turrets, 6 for hives, 4 for
        // fires; the check is skipped when the room has no octree.
        if (oct != null)
            if (Spawn.Owner.HasSufficientSpace(pos, new[] {typeof(BigJellyFish), typeof(Turret_Controller), typeof(Hive1), typeof(BigFire)},
                    new[] {10f, 10f, 6f, 4f}) == false)
                return false;
        if (Physics.Raycast(new Ray(pos, Vector3.up), out hit, 50, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
        {
            // The ceiling caps the height: a hit at 12 units gives Next(4, 8), and at 20 or more
            // the cap clamps to 15.
            float rng = LevelGenManager.Random.Next(4, Mathf.Clamp((int) hit.distance - 4, 4, 15));
            if (!Physics.CheckSphere(pos + Vector3.up * rng, 4, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                Spawn.savedParams = new[] {rng};
                return true;
            }
        }
        else
        {
            // No ceiling within 50 units: height comes from Next(4, 15) with a larger 5-unit
            // clearance sphere.
            float rng = LevelGenManager.Random.Next(4, 15);
            if (!Physics.CheckSphere(pos + Vector3.up * rng, 5, Strafe_Utils.OnlyTheseLayers(LayerNumber.World)))
            {
                Spawn.savedParams = new[] {rng};
                return true;
            }
        }

        return false;
    }

    public void StoreBakedData(System.Collections.Generic.List<ValidSpawn> spawns)
    {
        //we dont care about this because bigjellies can only spawn at runtime
    }

    public ValidSpawn SuggestSpawn(System.Collections.Generic.List<RoomWithRelevantSpawner> RoomsAndSpawners)
    {
        //we dont care about this because bigjellies can only spawn at runtime
        return null;
    }

    #endregion


    /// <summary>
    /// Fires the child controller's death callback, and in Murderzone rooms or RPG runs shows a
    /// floating 6 facing the camera's yaw, adds 6 to the blood meter, then runs the base death.
    /// </summary>
    public override void die()
    {
        var EC = GetComponentInChildren<StrippedEnemyController>();
        if (EC.DeathCallback != null)
        {
            EC.DeathCallback(EC);
        }

        var RPG = LevelGenManager.CurrentMod == LevelGenManager.RunMod.RPG;

        if (StrafeMan_Controller.MurderzoneRoom != null || RPG)
        {
            var Gallons = vp_Utility.Instantiate(Enemy_Controller.GallonsGO, transform.position,
                Quaternion.Euler(0, Camera.main.transform.rotation.eulerAngles.y, 0)) as GameObject;
            var UI = Gallons.GetComponent<MurderzoneKillNumbers>();
            UI.text[0].text = 6.ToString();
            // RPG runs label the same 6 as XP.
            if (RPG) UI.text[1].text = " XP";
            var au = Strafe_Utils.PlayAudioAt("MurderZone_GallonPopup", Gallons.transform.position, 1, 1,
                0,
                StrafeMan_Controller.playerComponent.sounds.EnvironmentReactions);
            au.spatialBlend = 0.5f;
            StrafeMan_Controller.playerComponent.MurderzoneUIElements.actualBlood += 6;
        }

        base.die();
    }


    /// <summary>
    /// Raises the body by the height RuntimeSpawnTest stored and points it straight up; savedParams
    /// must already hold that value.
    /// </summary>
    public void PlacedByGeneration(ValidSpawn VS)
    {
        transform.position = transform.position + (VS.savedParams[0] * Vector3.up);
        transform.rotation = Quaternion.LookRotation(Vector3.up);
    }
}
