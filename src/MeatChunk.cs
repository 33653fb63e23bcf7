using UnityEngine;
using System;

public class MeatChunk : StickyBody {
    struct RigidbodySettings {
        public float Mass;
        public float Drag;
        public float AngularDrag;
        public bool UseGravity;
        public bool IsKinematic;
        public RigidbodyInterpolation Interpolation;
        public CollisionDetectionMode CollisionDetection;
        public RigidbodyConstraints Constraints;

        public RigidbodySettings(Rigidbody rb) {
            Mass = rb.mass;
            Drag = rb.drag;
            AngularDrag = rb.angularDrag;
            UseGravity = rb.useGravity;
            IsKinematic = rb.isKinematic;
            Interpolation = rb.interpolation;
            CollisionDetection = rb.collisionDetectionMode;
            Constraints = rb.constraints;
        }

        public void ApplySettings(Rigidbody rb) {
            rb.mass = Mass;
            rb.drag = Drag;
            rb.angularDrag = AngularDrag;
            rb.useGravity = UseGravity;
            rb.isKinematic = IsKinematic;
            rb.interpolation = Interpolation;
            rb.collisionDetectionMode = CollisionDetection;
            rb.constraints = Constraints;
        }
    }

    [Serializable]
    public struct TimeRange {
        [SerializeField]
        float Min;
        [SerializeField]
        float Max;

        public TimeRange(float _min, float _max) {
            Min = _min;
            Max = _max;
        }

        public float GetTime() {
            return Time.time + (Min + (Max - Min) * UnityEngine.Random.value);
        }
    }

    [SerializeField]
    protected BloodMapUtil.SplatSize SplatSize;

    public float SpawnChance = 0.5f;

    bool beenStuckToWall = false;
    [SerializeField]
    protected TimeRange TimeToSlideDownWall = new TimeRange(0.5f, 2);
    [SerializeField]
    protected TimeRange TimeToFallOffCeiling = new TimeRange(1, 5);
    [SerializeField]
    public float SlideDownSpeed = 3;
    [SerializeField]
    protected float TimeToFullSlideDownSpeed = 5;
    [SerializeField]
    protected float MaxFreeFallSimTime = 0.2f;

    [SerializeField]
    public float SlideDecceleration = 50;

    bool skipNextColEvent = false;

    protected float _boxColliderRadius = -1;
    bool _Stop = false;

    RigidbodySettings rbSettings;

    protected StateMachine _stateMachine;
    internal StateMachine stateMachine {
        get {
            if( _stateMachine == null ) {
                _stateMachine = new StateMachine();
                var firstState = _stateMachine.GetMeatChunkState<MCRigidbodyState>( this );
                _stateMachine.StartStateMachine( firstState );
            }

            return _stateMachine;
        }
    }

    protected static readonly int CollideWith = Strafe_Utils.OnlyTheseLayers( new int[] { 0 } );

    protected BoxCollider _boxCollider;
    internal BoxCollider boxCollider {
        get {
            if( _boxCollider == null ) {
                _boxCollider = GetComponent<BoxCollider>();
            }
            return _boxCollider;
        }
    }

    float _radiusCheck;
    protected float boxColliderRadius {
        get {
            if( _boxColliderRadius == -1 ) {
                var size = boxCollider.size * 0.5f;
                _boxColliderRadius = Mathf.Max( size.x, size.y, size.z );
            }
            return _boxColliderRadius;
        }
    }

    protected float radiusCheckSqr {
        get {
            if( chosenStickyPoint != null ) {
                return chosenStickyPoint.localPosition.sqrMagnitude;
            } else {
                return boxColliderRadius * boxColliderRadius;
            }
        }
    }

    public float InitialVelocity {
        get {
            return Velocity;
        }
        set {
            Velocity = value;
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        rbSettings = new RigidbodySettings( rigidbody );

        _stateMachine = null;
        skipNextColEvent = false;
        beenStuckToWall = false;
        _Stop = false;

        if( stateMachine == null ) {
            Debug.LogError( "MeatChunk: null stateMachine" );
        }
    }

    protected override void Start() {
        base.Start();
    }

    internal void SetupFloorSlide( Vector3 point, Vector3 normal, float angle ) {
        if( stateMachine == null ) {
            Start();
        }

        // Remember the point before setting the closest stick point.
        chosenStickyPoint = GetClosestStickyPointTransform( point );
        SnapToPositionUsingTransform( chosenStickyPoint, point, normal );

        Vector3 Rgt = Vector3.right;
        if( Vector3.Dot( Vector3.up, normal ) < 0.99f ) {
            Rgt = Vector3.Cross( Vector3.up, normal ).normalized;
        }

        var rotation = Quaternion.AngleAxis( angle, normal );
        var velocity = rotation * Rgt;

        beforeCollisionVelocity = velocity * InitialVelocity;

        var floorSlide = stateMachine.GetMeatChunkState<MCFloorSlideState>( this );
        floorSlide.InitializeCollision( point, normal );
        stateMachine.GoToState( floorSlide );

        // This is so the -off- spawning in AI_intestine doesn't trigger on collision event.
        skipNextColEvent = true;
    }

    void Update() {
        if( _Stop ) {
            if( LevelGenManager.TheLevelGenManager != null && LevelGenManager.TheLevelGenManager.isUnloading ) {
                if( transform.parent != null ) {
                    transform.parent = null;
                }
            }
            return;
        }

        stateMachine.Update();
    }

    void FixedUpdate() {
        if( _Stop ) {
            return;
        }

        stateMachine.FixedUpdate();
    }

    protected override void OnCollisionEnter( Collision col ) {
        if( skipNextColEvent ) {
            skipNextColEvent = false;
            return;
        }

        base.OnCollisionEnter( col );
    }

    protected override void OnStick( Collision col ) {
        base.OnStick( col );

        Vector3 normal = col.contacts[ 0 ].normal;
        Vector3 point = col.contacts[ 0 ].point;

        if( !beenStuckToWall && BloodMapUtil.DidHitWall( normal ) ) {
            var wallState = stateMachine.GetMeatChunkState<MCWallStuckState>( this );
            wallState.InitializeCollision( point, normal, true );
            stateMachine.GoToState( wallState );
            beenStuckToWall = true;
        } else if( BloodMapUtil.DidHitCeiling( normal ) ) {
            var ceilingState = stateMachine.GetMeatChunkState<MCCeilingStuckState>( this );
            ceilingState.InitializeCollision( point, normal, true );
            stateMachine.GoToState( ceilingState );
            var backRay = new Ray( point + normal, -normal );
            BloodMapUtil.PlaceStampAtRay( backRay, SplatSize );
        } else if( BloodMapUtil.DidHitFloor( normal ) && beforeCollisionVelocity.sqrMagnitude > 0.01f ) {
            var floorState = stateMachine.GetMeatChunkState<MCFloorSlideState>( this );
            floorState.InitializeCollision( point, normal, true );
            stateMachine.GoToState( floorState );
        } else {
            var backRay = new Ray( point + normal * 0.5f, -normal );
            BloodMapUtil.PlaceStampAtRay( backRay, SplatSize );

            var nothingState = stateMachine.GetMeatChunkState<MCNothingState>( this );
            stateMachine.GoToState( nothingState );
        }
    }

    internal class MeatChunkState : State {
        protected MeatChunk meatChunk;
        protected Collision collision;
        protected Transform transform;

        public MeatChunkState() {
        }

        public virtual void InitializeMeatChunkState( MeatChunk _meatChunk ) {
            meatChunk = _meatChunk;
            transform = meatChunk.transform;
        }
    }

    internal class MeatChunkCollisionState : MeatChunkState {
        protected Vector3 hitPoint;
        protected Vector3 hitNormal;
        internal Vector3 upFromHitNormal;
        protected Vector3 rightFromHitNormal;
        protected Collider hitCollider;


        float _radiusCheck;
        protected float _boxColliderRadius = -1;
        protected float boxColliderRadius {
            get {
                if( _boxColliderRadius == -1 ) {
                    var size = meatChunk.boxCollider.size * 0.5f;
                    _boxColliderRadius = Mathf.Max( size.x, size.y, size.z );
                }
                return _boxColliderRadius;
            }
        }

        protected float radiusCheckSqr {
            get {
                if( meatChunk.chosenStickyPoint != null ) {
                    return meatChunk.chosenStickyPoint.localPosition.sqrMagnitude;
                } else {
                    return boxColliderRadius * boxColliderRadius;
                }
            }
        }

        public virtual void InitializeCollision( Vector3 point, Vector3 normal, bool drawSplat = true ) {
            hitPoint = point;
            hitNormal = normal;
            rightFromHitNormal = Vector3.Cross( Vector3.up, normal ).normalized;
            upFromHitNormal = Vector3.Cross( normal, rightFromHitNormal );

            if( drawSplat ) {
                var ray = new Ray( point + normal * 0.5f, -normal );
                BloodMapUtil.PlaceStampAtRay( ray, meatChunk.SplatSize );
            }
        }
    }

    internal class MCRigidbodyState : MeatChunkState {
        public MCRigidbodyState() {
        }

        public override void Enter( State comingFrom ) {
            meatChunk.rigidbody.isKinematic = false;
            meatChunk.rigidbody.useGravity = true;
            meatChunk.rigidbody.detectCollisions = true;

            if( comingFrom != null && comingFrom is MCSimulateFreeFallState ) {
                var freefall = comingFrom as MCSimulateFreeFallState;
                meatChunk.rigidbody.velocity = freefall.CurrentSimulatedVelocity;
            }
        }

        public override void Exit( State goingTo ) {
            meatChunk.rigidbody.isKinematic = true;
            meatChunk.rigidbody.detectCollisions = false;
        }
    }

    internal class MCNothingState : MeatChunkState {
        public MCNothingState() {
        }

        public override void Enter( State comingFrom ) {
            meatChunk.enabled = false;
            meatChunk._Stop = true;
        }
    }

    internal class MCWallStuckState : MeatChunkCollisionState {
        float wallSlideDownTime;
        protected float speed;
        protected float currentSpeedVelocity;
        protected Vector2 downwardTexCoordVector = Vector2.zero;
        protected Vector2 rightwardTexCoordVector = Vector2.zero;
        protected Vector2 lastTexCoord = Vector2.zero;
        protected Vector3 wallNormal = Vector3.zero;
        protected Vector3 travelVector = Vector3.zero;

        protected Vector3 stoppingPoint = Vector3.zero;
        protected Vector3 stoppingNormal = Vector3.zero;

        public MCWallStuckState() {
        }

        public float CurrentSlidingSpeed {
            get {
                return speed;
            }
        }

        public Vector3 SlideTravelVector {
            get {
                return travelVector;
            }
        }

        public override void InitializeMeatChunkState( MeatChunk _meatChunk ) {
            base.InitializeMeatChunkState( _meatChunk );
            transform = meatChunk.transform;
            wallSlideDownTime = meatChunk.TimeToSlideDownWall.GetTime();
        }

        public override void InitializeCollision( Vector3 hitPoint, Vector3 hitNormal, bool drawSplat = true ) {
            base.InitializeCollision( hitPoint, hitNormal, drawSplat );

            wallNormal = hitNormal;
            speed = currentSpeedVelocity = 0;

            // Find the first collision point in the wall going down along it.
            float dotProd = Vector3.Dot( -Vector3.up, upFromHitNormal );
            travelVector = Mathf.Sign( dotProd ) * upFromHitNormal;
            travelVector = travelVector * Mathf.Abs( dotProd );

            var travelRay = new Ray( transform.position, travelVector.normalized );
            RaycastHit travelHit = new RaycastHit();
            if( Physics.Raycast( travelRay, out travelHit, 1000, CollideWith ) ) {
                stoppingPoint = travelHit.point;
                stoppingNormal = travelHit.normal;
            }
        }

        public override void Update() {
            if( Time.time >= wallSlideDownTime ) {
                speed = Mathf.SmoothDamp( speed, meatChunk.SlideDownSpeed, ref currentSpeedVelocity, meatChunk.TimeToFullSlideDownSpeed );
                transform.position += travelVector * speed * Time.deltaTime;

                var radiusCheckSqr2 = radiusCheckSqr;
                var toStoppingPoint = transform.position - stoppingPoint;
                var dot = Vector3.Dot( toStoppingPoint, stoppingNormal );

                if( toStoppingPoint.sqrMagnitude < radiusCheckSqr2 || dot < 0 ) {
                    var transformPoint = meatChunk.GetClosestStickyPointTransform( stoppingPoint );
                    meatChunk.SnapToPositionUsingTransform( transformPoint, stoppingPoint, stoppingNormal );
                    
                    var ray = new Ray( stoppingPoint + stoppingNormal * 0.5f, -stoppingNormal );
                    BloodMapUtil.PlaceStampAtRay( ray, meatChunk.SplatSize );

                    ray = new Ray( stoppingPoint + stoppingNormal * meatChunk.boxColliderRadius * 0.5f + wallNormal * 0.5f, -wallNormal );
                    BloodMapUtil.PlaceStampAtRay( ray, meatChunk.SplatSize );

                    var nothingState = stateMachine.GetMeatChunkState<MCNothingState>( meatChunk );
                    stateMachine.GoToState( nothingState );
                }
            }
        }

        public override void FixedUpdate() {
            if( Time.time < wallSlideDownTime ) {
                return;
            }

            var checkRay = new Ray( transform.position, -hitNormal );
            var checkHit = new RaycastHit();

            var boxColRadiusRay = Mathf.Sqrt( radiusCheckSqr ) * 1.1f;

            if( !Physics.Raycast( checkRay, out checkHit, boxColRadiusRay, CollideWith ) ) {
                var freefall = stateMachine.GetMeatChunkState<MCSimulateFreeFallState>( meatChunk );
                stateMachine.GoToState( freefall );
                return;
            }

            var uvHelper = checkHit.collider.GetComponent<BloodMapUVHelper>();
            if( uvHelper == null ) {
                return;
            }

            var texCoord = checkHit.textureCoord2;
            var tri = checkHit.triangleIndex;

            if( downwardTexCoordVector == Vector2.zero ) {
                if( lastTexCoord != Vector2.zero ) {
                    downwardTexCoordVector = (texCoord - lastTexCoord).normalized;
                    downwardTexCoordVector *= 0.00048828125f;
                }
            }

            if( rightwardTexCoordVector == Vector2.zero ) {
                const float UNIT_SIZE = 1f / 24f;
                var offset = rightFromHitNormal * UNIT_SIZE;

                var tempRay = checkRay;
                checkRay.origin += offset;
                tempRay.origin -= offset;

                if( Physics.Raycast( checkRay, out checkHit, boxColRadiusRay, CollideWith ) ) {
                    Vector2 adv = checkHit.textureCoord2;
                    rightwardTexCoordVector = (adv - texCoord).normalized;
                } else if( Physics.Raycast( tempRay, out checkHit, boxColRadiusRay, CollideWith ) ) {
                    Vector2 adv = checkHit.textureCoord2;
                    rightwardTexCoordVector = (texCoord - adv).normalized;
                }
                rightwardTexCoordVector *= 0.00048828125f;
            }

            var bmTex = uvHelper.GetBloodMapForTriangle( tri );
            if( bmTex == null ) {
                return;
            }

            bmTex.SetPixel( texCoord, BloodMapPixel.Blood );

            if( rightwardTexCoordVector != Vector2.zero ) {
                bmTex.SetPixel( texCoord + rightwardTexCoordVector, BloodMapPixel.Blood );
                bmTex.SetPixel( texCoord - rightwardTexCoordVector, BloodMapPixel.Blood );
            }

            if( downwardTexCoordVector != Vector2.zero ) {
                const float DISTANCE_OF_ONE_UNIT = 0.00048828125f;

                var distance = (texCoord - lastTexCoord).magnitude;
                var howMany = distance / DISTANCE_OF_ONE_UNIT;

                int iterations = Mathf.CeilToInt( howMany );
                iterations -= iterations == Mathf.FloorToInt( howMany ) ? 1 : 0;
                iterations = Mathf.Min( iterations, 10 );

                for( int i = 1; i < iterations; i++ ) {
                    Vector2 nextTex = lastTexCoord + (downwardTexCoordVector * (float)i);
                    bmTex.SetPixel( nextTex, BloodMapPixel.Blood );
                    bmTex.SetPixel( nextTex + rightwardTexCoordVector, BloodMapPixel.Blood );
                    bmTex.SetPixel( nextTex - rightwardTexCoordVector, BloodMapPixel.Blood );
                }
            }

            lastTexCoord = texCoord;
        }
    }

    internal class MCCeilingStuckState : MeatChunkCollisionState {
        float ceilingStuckTime;
        public MCCeilingStuckState() {
        }

        public override void Enter( State comingFrom ) {
            ceilingStuckTime = meatChunk.TimeToFallOffCeiling.GetTime();
        }

        public override void Update() {
            if( Time.time >= ceilingStuckTime ) {
                var freefall = stateMachine.GetMeatChunkState<MCSimulateFreeFallState>( meatChunk );
                stateMachine.GoToState( freefall );
            }
        }
    }

    internal class MCFloorSlideState : MeatChunkCollisionState {
        bool backsetTrailPixels;

        Vector3 slideVelocity = Vector3.zero;

        bool justReflected;
        float reflectedTime;
        Vector3 deccelerationVector = Vector3.zero;

        Vector2 forwardTexCoordVector = Vector2.zero;
        Vector2 rightwardTexCoordVector = Vector2.zero;
        Vector2 lastTexCoord = Vector2.zero;

        Vector3 travelHitPoint = Vector3.zero;
        Vector3 travelHitNormal = Vector3.zero;

        private static readonly float UNIT_MODIFIER = 0.75f;
        private static readonly float ITERATION_MODIFIER = 1 / UNIT_MODIFIER;

        private static readonly float WIDTH_STEP = 1 / 3f;

        public MCFloorSlideState() {
        }

        public Vector3 CurrentSlidingVelocity {
            get {
                return slideVelocity;
            }
        }

        public override void InitializeCollision( Vector3 hitPoint, Vector3 hitNormal, bool drawSplat = true ) {
            base.InitializeCollision( hitPoint, hitNormal, drawSplat );
            var forwardFromHitNormalProj = meatChunk.beforeCollisionVelocity;
            forwardFromHitNormalProj.y = 0;
            forwardFromHitNormalProj.Normalize();

            rightFromHitNormal = Vector3.Cross( hitNormal, forwardFromHitNormalProj ).normalized;
            upFromHitNormal = Vector3.Cross( rightFromHitNormal, hitNormal );

            slideVelocity = Vector3.Dot( meatChunk.beforeCollisionVelocity, upFromHitNormal ) * upFromHitNormal;

            deccelerationVector = -upFromHitNormal;

            RaycastHit hit = new RaycastHit();
            var travelRay = new Ray( transform.position, upFromHitNormal );
            if( Physics.Raycast( travelRay, out hit, 9999, CollideWith ) ) {
                travelHitPoint = hit.point;
                travelHitNormal = hit.normal;
            }

            backsetTrailPixels = false;
        }

        public override void Update() {
            var dot = Vector3.Dot( slideVelocity, deccelerationVector );
            if( slideVelocity.sqrMagnitude > 0.01f && dot < 0 ) {
                slideVelocity += deccelerationVector * meatChunk.SlideDecceleration * Time.deltaTime;

                transform.position += slideVelocity * Time.deltaTime;

                var toTravelHitPos = travelHitPoint - transform.position;
                dot = Vector3.Dot( toTravelHitPos, travelHitNormal );
                if( travelHitNormal != Vector3.zero && (toTravelHitPos.magnitude <= meatChunk.boxColliderRadius || dot >= 0) ) {
                    var travelDir = slideVelocity.normalized;
                    var newHitPoint = travelHitPoint + travelDir * meatChunk.boxColliderRadius;
                    transform.position = newHitPoint;

                    upFromHitNormal = Vector3.Reflect( travelDir, travelHitNormal );
                    slideVelocity = upFromHitNormal * (slideVelocity.magnitude * 0.7f);
                    deccelerationVector = -upFromHitNormal;

                    travelHitPoint = Vector3.zero;
                    travelHitNormal = Vector3.zero;
                    RaycastHit hit = new RaycastHit();
                    var travelRay = new Ray( transform.position, upFromHitNormal );
                    if( Physics.Raycast( travelRay, out hit, 9999, CollideWith ) ) {
                        travelHitPoint = hit.point;
                        travelHitNormal = hit.normal;
                    }

                    rightFromHitNormal = Vector3.Cross( hitNormal, upFromHitNormal );

                    forwardTexCoordVector = Vector2.zero;
                    rightwardTexCoordVector = Vector2.zero;
                    lastTexCoord = Vector2.zero;
                    justReflected = true;
                    reflectedTime = Time.time;

                    travelRay.origin = newHitPoint - travelDir * 0.5f;
                    travelRay.direction = travelDir;
                    BloodMapUtil.PlaceStampAtRay( travelRay, meatChunk.SplatSize );

                    travelRay.origin = newHitPoint;
                    travelRay.direction = -hitNormal;
                    BloodMapUtil.PlaceStampAtRay( travelRay, meatChunk.SplatSize );
                }
            } else {
                var nothing = stateMachine.GetMeatChunkState<MCNothingState>( meatChunk );
                stateMachine.GoToState( nothing );
            }
        }

        public override void FixedUpdate() {
            Vector3 position = transform.position;
            if( justReflected ) {
                Vector3 toHit = travelHitPoint - position;
                if( Vector3.Dot( toHit, travelHitNormal ) > 0 ) {
                    position = travelHitPoint + travelHitNormal * meatChunk.boxColliderRadius * 2;
                } else {
                    justReflected = false;
                }
            }

            var boxColRadiusRay = Mathf.Sqrt( radiusCheckSqr ) * 1.1f;

            var checkRay = new Ray( position + hitNormal * boxColRadiusRay, -hitNormal );
            var checkHit = new RaycastHit();
            if( Physics.Raycast( checkRay, out checkHit, boxColRadiusRay * 2, CollideWith ) ) {
                var uvHelper = checkHit.collider.GetComponent<BloodMapUVHelper>();
                if( uvHelper == null ) {
                    return;
                }

                var hitPoint = checkHit.point;
                var texCoord = checkHit.textureCoord2;
                var tri = checkHit.triangleIndex;

                if( forwardTexCoordVector == Vector2.zero ) {
                    if( lastTexCoord != Vector2.zero ) {
                        forwardTexCoordVector = (texCoord - lastTexCoord).normalized;
                        forwardTexCoordVector *= 0.00048828125f;
                    }
                }

                if( rightwardTexCoordVector == Vector2.zero ) {
                    const float UNIT_SIZE = 1f / 24f;
                    var offset = rightFromHitNormal * UNIT_SIZE;

                    var tempRay = checkRay;
                    checkRay.origin += offset;
                    tempRay.origin -= offset;

                    if( Physics.Raycast( checkRay, out checkHit, boxColRadiusRay * 2, CollideWith ) ) {
                        Vector2 adv = checkHit.textureCoord2;
                        rightwardTexCoordVector = (adv - texCoord).normalized;
                    } else if( Physics.Raycast( tempRay, out checkHit, boxColRadiusRay * 2, CollideWith ) ) {
                        Vector2 adv = checkHit.textureCoord2;
                        rightwardTexCoordVector = (texCoord - adv).normalized;
                    }
                    rightwardTexCoordVector *= 0.00048828125f;
                }

                var bmTex = uvHelper.GetBloodMapForTriangle( tri );
                if( bmTex == null ) {
                    return;
                }

                bmTex.SetPixel( texCoord, BloodMapPixel.Blood );

                if( rightwardTexCoordVector != Vector2.zero ) {
                    Vector2 tcWid = rightwardTexCoordVector;
                    float w = WIDTH_STEP;

                    while( w < 1 ) {
                        Vector2 widSub = tcWid * w;
                        bmTex.SetPixel( texCoord + widSub, BloodMapPixel.Blood );
                        bmTex.SetPixel( texCoord - widSub, BloodMapPixel.Blood );
                        w += WIDTH_STEP;
                    }

                    bmTex.SetPixel( texCoord + rightwardTexCoordVector, BloodMapPixel.Blood );
                    bmTex.SetPixel( texCoord - rightwardTexCoordVector, BloodMapPixel.Blood );
                }

                if( forwardTexCoordVector != Vector2.zero ) {
                    float DISTANCE_OF_ONE_UNIT = 0.00048828125f;
                    DISTANCE_OF_ONE_UNIT *= UNIT_MODIFIER;
                    var distance = (texCoord - lastTexCoord).magnitude;
                    var howMany = distance / DISTANCE_OF_ONE_UNIT;

                    int iterations = Mathf.CeilToInt( howMany );
                    iterations -= iterations == Mathf.FloorToInt( howMany ) ? 1 : 0;
                    iterations = Mathf.Min( iterations, (int)(10 * ITERATION_MODIFIER) );

                    for( int i = 1; i < iterations; i++ ) {
                        Vector2 nextTex = lastTexCoord + (forwardTexCoordVector * (float)i);

                        bmTex.SetPixel( nextTex, BloodMapPixel.Blood );

                        Vector2 wid = rightwardTexCoordVector;
                        float w = WIDTH_STEP;

                        while( w < 1 ) {
                            Vector2 widSub = wid * w;
                            bmTex.SetPixel( nextTex + widSub, BloodMapPixel.Blood );
                            bmTex.SetPixel( nextTex - widSub, BloodMapPixel.Blood );
                            w += WIDTH_STEP;
                        }

                        bmTex.SetPixel( nextTex + rightwardTexCoordVector, BloodMapPixel.Blood );
                        bmTex.SetPixel( nextTex - rightwardTexCoordVector, BloodMapPixel.Blood );
                    }

                    if( !backsetTrailPixels ) {
                        float DISTANCE_OF_ONE_UNIT2 = 1 / 24.0f;
                        DISTANCE_OF_ONE_UNIT2 *= UNIT_MODIFIER;
                        distance = (this.hitPoint - hitPoint).magnitude;
                        howMany = distance / DISTANCE_OF_ONE_UNIT2;

                        iterations = Mathf.CeilToInt( howMany );
                        iterations -= iterations == Mathf.FloorToInt( howMany ) ? 1 : 0;
                        iterations = Mathf.Min( iterations, (int)(10 * ITERATION_MODIFIER) );

                        for( int i = 1; i < iterations; i++ ) {
                            Vector2 nextTex = lastTexCoord - (forwardTexCoordVector * (float)i);

                            bmTex.SetPixel( nextTex, BloodMapPixel.Blood );
                            bmTex.SetPixel( nextTex + rightwardTexCoordVector, BloodMapPixel.Blood );
                            bmTex.SetPixel( nextTex - rightwardTexCoordVector, BloodMapPixel.Blood );
                        }

                        backsetTrailPixels = true;
                    }
                }

                lastTexCoord = texCoord;
            } else {
                const float SIM_ACTIVE_TIME = 0.2f;

                if( Time.time > reflectedTime + SIM_ACTIVE_TIME ) {
                    var freefall = stateMachine.GetMeatChunkState<MCSimulateFreeFallState>( meatChunk );
                    stateMachine.GoToState( freefall );
                }
            }
        }
    }

    internal class MCSimulateFreeFallState : MeatChunkState {
        float freefallSimTime;
        Vector3 simVelocity = Vector3.zero;

        public MCSimulateFreeFallState() {
        }

        public Vector3 CurrentSimulatedVelocity {
            get {
                return simVelocity;
            }
        }

        public override void Enter( State comingFrom ) {
            freefallSimTime = Time.time + meatChunk.MaxFreeFallSimTime;

            if( comingFrom != null && comingFrom.GetType() == typeof( MCWallStuckState ) ) {
                var prevState = comingFrom as MCWallStuckState;
                simVelocity = prevState.CurrentSlidingSpeed * prevState.SlideTravelVector;
            } else if( comingFrom != null && comingFrom.GetType() == typeof( MCFloorSlideState ) ) {
                var prevState = comingFrom as MCFloorSlideState;
                simVelocity = prevState.CurrentSlidingVelocity;
            } else {
                simVelocity = Vector3.zero;
            }
        }

        public override void Update() {
            simVelocity += Physics.gravity * Time.deltaTime;
            transform.position += simVelocity * Time.deltaTime;
        }

        public override void FixedUpdate() {
            if( Time.time >= freefallSimTime || !Physics.CheckSphere( transform.position, meatChunk.boxColliderRadius * 2, 1 ) ) {
                var rigidbodyState = stateMachine.GetMeatChunkState<MCRigidbodyState>( meatChunk );
                stateMachine.GoToState( rigidbodyState );
            }
        }
    }
}

internal static class MeatChunkStateMachineExtensions {
    public static T GetMeatChunkState<T>( this StateMachine stateMachine, MeatChunk _meatChunk ) where T : MeatChunk.MeatChunkState, new() {
        var state = stateMachine.GetState<T>();
        state.InitializeMeatChunkState( _meatChunk );
        return state;
    }
}
