/*
 * Drives a physics-based player body along a track made of blocks, under swipe input. StartRace
 * applies the chosen shop unit's balance values, spawns a fresh kinematic body on the start block
 * and sets the camera rig. Each frame, Update moves this transform onto the body, checks track
 * position, steers, and eases camera distance, smoke and engine pitch. FixedUpdate applies drag,
 * gas force and fuel use and decides win or loss, and LateUpdate turns this transform toward a
 * block ahead, which steering then uses as a reference. The input delegates are called without
 * null checks, so they must be assigned before the controller is enabled.
 */
using DG.Tweening;

using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public class PlayerController : EscapeBehaviour
{
    private static PlayerController m_instance;
    public static PlayerController Instance
    {
        get
        {
            if (m_instance == null)
                m_instance = FindObjectOfType<PlayerController>();
            return m_instance;
        }
    }

    #region EditorParams
    [Serializable]
    public class CameraRig
    {
        public Transform agent;
        public Transform min;
        public Transform max;

        private float m_distance;
        public float Distance
        {
            get { return m_distance; }
            set
            {
                m_distance = Mathf.Clamp01(value);
                agent.SetPositionAndRotation(
                    Vector3.Lerp(min.position, max.position, m_distance),
                    Quaternion.Lerp(min.rotation, max.rotation, m_distance));
            }
        }
    }

    [Header("Player")]
    public GameObject playerBodySetup;
    public Transform playerBodyVariants;
    public Transform playerBottomRefPoint;
    public GameObject explosion;
    public float animationDamping;
    public float finishInertia;
    public float maxFuel;

    [Header("Controls")]
    public float angularDamping;
    public float gasForce;
    public float noBrakesDrag;
    public float maxBrakesDrag;
    public float fullGripRadius;
    public float limitGripRadius;

    [Header("Camera Follow")]
    public CameraRig cameraRig;
    public CameraRig[] altCameraRigs;
    public float cameraRigDamping;
    public float rotationDamping;

    [Header("Engine Sound")]
    public AudioComponent engineSound;
    [Range(0, 3)] public float minEnginePitch;
    [Range(0, 3)] public float maxEnginePitch;
    public float upEngineDamping;
    public float downEngineDamping;

    [Header("Other Sounds")]
    public AudioComponent coinPicked;
    public AudioComponent fuelPicked;
    public AudioComponent explosionSound;
    #endregion

    #region Actions
    /// <summary>
    /// Polled in Update and FixedUpdate while enabled.
    /// </summary>
    public Func<bool> IsTouched;
    public Func<float> GetTouchDX;
    public Func<float> GetTouchDDX;
    public Func<bool> CanGo;

    public Action<bool> OnTutorialSet;
    private bool m_needShowTutorial;
    /// <summary>
    /// Listeners are notified on every assignment, even when the value is unchanged.
    /// </summary>
    private bool NeedShowTutorial { get { return m_needShowTutorial; } set { m_needShowTutorial = value; OnTutorialSet?.Invoke(value); } }

    public Action<float> OnFuelFill;

    public Action OnLose;
    public Action OnWin;
    #endregion

    #region Instance
    private GameObject[] bodyVariants;
    private Rigidbody playerBody;
    private Block closestBlock;
    private Animator playerAnimator;
    private float dynamicMoveSpeed;
    private const string PARAM_MOVE_SPEED = "Move Speed";
    #endregion

    #region Camera Follow
    private Follower cameraFollower;
    private float dynamicCameraDistance;
    #endregion

    #region Effects
    private const float FREE_FALL_WAIT = 0.666f;
    private float freeFallTimer;
    private bool isOutOfTrack;
    private bool isOnFinish;
    private bool hasFullGrip;

    private const string driftSmokeTag = "Drift_Smoke";
    private List<ParticleSystem> driftSmoke;
    private const string bodyPartTag = "Body_Part";
    private List<GameObject> bodyParts;
    #endregion

    #region Engine Sound
    private float targetPitch;
    private float EnginePitch
    {
        get { return engineSound.pitch; }
        set { engineSound.pitch = value; engineSound.Execute(); }
    }
    private float fullEngineVolume;
    #endregion

    #region Gas Handling
    private float m_fuelTotal;
    /// <summary>
    /// OnFuelFill is called without a null check and receives the fill fraction, for example 40 of
    /// 100 as 0.4, with negative fuel reported as 0.
    /// </summary>
    private float FuelTotal { get { return m_fuelTotal; } set { m_fuelTotal = value; OnFuelFill(Mathf.Clamp01(value / maxFuel)); } }
    #endregion

    #region MonoBehaviour
    private void Start()
    {
        // Children are taken in hierarchy order, so a child's position matches the shop index used
        // by SelectBody.
        bodyVariants = playerBodyVariants.Cast<Transform>().Select(tr => tr.gameObject).ToArray();
        Disable();
    }

    /// <summary>
    /// Only the variant at index stays active, so -1 hides them all; balance values overwrite the
    /// inspector fields only when the index falls inside the units list.
    /// </summary>
    private void SelectBody(int index)
    {
        for (int i = 0; i < bodyVariants.Length; i++)
            bodyVariants[i].SetActive(i == index);
       
        if (0 <= index && index < ItemsData.Instance.units.Count) 
        {
            var item = ItemsData.Instance.units[index];
            engineSound.clip = item.engineSoundClip;
            fullEngineVolume = item.engineSoundVolume;
            maxFuel = item.balance.maxFuel;
            gasForce = item.balance.gasForce;
            angularDamping = item.balance.angularDamping;
        }
    }

    private CameraRig currentCameraRig;
    private int altCameraRigIndex;
    /// <summary>
    /// With killRotation the main rig's pivot rotation is reset and the given rig snaps to distance
    /// 0; otherwise a 45 degree yaw swing starts in the direction of -dx, or a random direction
    /// when the swipe is within 0.05, since Mathf.Sign gives 1 for zero.
    /// </summary>
    private void SelectCameraRig(CameraRig rig, bool killRotation)
    {
        if(killRotation)
        {
            cameraRig.agent.parent.DOKill();
            cameraRig.agent.parent.localRotation = Quaternion.identity;
            rig.Distance = 0f;
        }
        else
        {
            if (!DOTween.IsTweening(rig.agent.parent))
            {
                float dx = -GetTouchDX();
                int sign = (int)(Mathf.Abs(dx) > 0.05f ? Mathf.Sign(dx) : Mathf.Sign(UnityEngine.Random.Range(-0.5f, 0.5f)));
                rig.agent.parent.DOBlendableLocalRotateBy(45f * Vector3.up * sign, 1.5f)
                .SetEase(Ease.OutExpo)
                .OnComplete(() => rig.agent.parent.DOBlendableLocalRotateBy(Vector3.zero, 9000f));
            }
        }

        if (currentCameraRig != rig)
        {
            currentCameraRig = rig;

            // The camera follower is created once on the main camera and only retargeted when the
            // rig changes.
            if (cameraFollower == null)
                cameraFollower = Camera.main.gameObject.AddComponent<Follower>();

            cameraFollower.SetTarget(currentCameraRig.agent, Follower.Ignore.None);
            cameraFollower.SetOrder(0);
        }
    }

    public void StartRace()
    {
        var startBlock = Track.Instance.GetStartBlock();
        // The start block must be set before Enable, which places the body on closestBlock; the
        // block is then looked up again from the new position.
        closestBlock = startBlock;
        isOnFinish = false;
        SelectBody(ShopManager.Instance.LastAppliedItemIndex);
        Enable();
        SetEngineSound(true);
        closestBlock = Track.Instance.GetClosestBlock(this.transform.position, true);
        SelectCameraRig(cameraRig, true);
        altCameraRigIndex = -1;

        Escape.Disconnect(this);
        Escape.Connect(this);

        NeedShowTutorial = LevelController.Instance.IsTutorialLevel;
    }
    public void SetEngineSound(bool flag) { engineSound.volume = flag ? fullEngineVolume : 0f; }

    public void AbortRace()
    {
        SelectBody(-1);
        Disable();
    }

    public void MaxOutFuel() { FuelTotal = maxFuel; }
    /// <summary>
    /// The body starts kinematic; FixedUpdate releases it only once CanGo returns true.
    /// </summary>
    public void Enable()
    {
        this.enabled = true;
        PlaceTheBodyOnTheClosestBlock();
        MaxOutFuel();
        playerBody.isKinematic = true;
    }
    public void Disable()
    {
        NeedShowTutorial = false;
        this.enabled = false;
        if (playerBody) playerBody.isKinematic = true;
    }
    /// <summary>
    /// Replaces any previous body, then puts this transform where the body's bottom reference point
    /// lands on the block; for an unscaled block and a local point of (0,-0.5,0), that is 0.5 units
    /// along the block's up.
    /// </summary>
    private void PlaceTheBodyOnTheClosestBlock()
    {
        if (playerBody != null)
            DestroyImmediate(playerBody.gameObject);

        playerBody = Instantiate(playerBodySetup).GetComponent<Rigidbody>();
        playerBody.gameObject.name = "Player Body Instance";

        playerBody.gameObject.SetActive(true);

        this.transform.position = closestBlock.transform.position - closestBlock.transform.TransformVector(playerBottomRefPoint.localPosition);
        this.transform.rotation = closestBlock.transform.rotation;
        playerBody.transform.SetPositionAndRotation(this.transform.position, this.transform.rotation);

        playerBody.useGravity = true;

        playerAnimator = playerBody.GetComponentInChildren<Animator>();
        playerAnimator.SetFloat(PARAM_MOVE_SPEED, 0f);

        // Smoke and body parts are found by tag across the whole scene, after old parts are
        // destroyed, so only the new body's parts are collected.
        driftSmoke = GameObject.FindGameObjectsWithTag(driftSmokeTag).Select(x => x.GetComponent<ParticleSystem>()).ToList();
        if (bodyParts != null)
            for (int i = 0; i < bodyParts.Count; i++)
                DestroyImmediate(bodyParts[i]);
        bodyParts = GameObject.FindGameObjectsWithTag(bodyPartTag).ToList();

        playerBody.gameObject.AddComponent<PlayerTriggerListener>();

        targetPitch = minEnginePitch;
        this.EnginePitch = minEnginePitch;
    }

    protected override void Update()
    {
        base.Update();

        this.transform.position = playerBody.transform.position;

        Track.Instance.CheckPosition(transform.position, out bool outTrack, out bool onFinish);
        isOutOfTrack = outTrack;
        isOnFinish = onFinish;

        hasFullGrip = Physics.CheckSphere(playerBody.transform.position, fullGripRadius, Track.LayerMask);

        if (isOutOfTrack || IsTouched()) NeedShowTutorial = false;
        // Leaving the track starts a timer; after 0.666 seconds off track the body is hidden,
        // exploded and reported lost.
        if (isOutOfTrack)
        {
            freeFallTimer += Time.deltaTime;
            if (freeFallTimer > FREE_FALL_WAIT)
            {
                playerBody.gameObject.SetActive(false);

                var effect = Instantiate(explosion, null);
                effect.transform.position = playerBody.transform.position;
                effect.SetActive(true);

                Vector3 explosionSource = playerBody.transform.position + FREE_FALL_WAIT * UnityEngine.Random.insideUnitSphere;
                bodyParts.ForEach(part =>
                {
                    part.transform.parent = null;

                    part.GetComponent<MeshRenderer>().enabled = true;
                    part.GetComponent<Collider>().enabled = true;

                    // Each loose part gets its own rigidbody pushed from a point jittered around
                    // the body, and is destroyed 6.66 seconds later.
                    part.AddComponent<Rigidbody>().AddExplosionForce(6.66f, explosionSource, 6.66f, 1f, ForceMode.VelocityChange);

                    Destroy(part, 6.66f);
                });

                this.EnginePitch = 0f;

                explosionSound.Execute();
                Disable();
                OnLose?.Invoke();

                // Returning here skips steering while the body is inactive.
                return;
            }
        }
        else
            freeFallTimer = 0f;

        // On the finish line steering stops, and only the engine pitch keeps easing toward the
        // target set in FixedUpdate.
        if (isOnFinish)
        {
            SetSmokeLevel(0);
            this.EnginePitch = Mathf.Lerp(this.EnginePitch, this.targetPitch, Time.deltaTime * (this.EnginePitch < this.targetPitch ? upEngineDamping : downEngineDamping));
            return;
        }

        var dx = -GetTouchDX();
        var ddx = GetTouchDDX();

        var adx = Mathf.Abs(dx);
        var addx = Mathf.Abs(ddx);

        // A faster swipe change pulls the camera toward min; |ddx| of 0.3 gives a target distance
        // of 0.7, approached at cameraRigDamping per second.
        dynamicCameraDistance = 1f - addx;
        currentCameraRig.Distance = Mathf.Lerp(currentCameraRig.Distance, dynamicCameraDistance, cameraRigDamping * Time.deltaTime);

        dynamicMoveSpeed = Mathf.Lerp(dynamicMoveSpeed, 1f - addx, animationDamping * Time.deltaTime);
        playerAnimator.SetFloat(PARAM_MOVE_SPEED, dynamicMoveSpeed);
        // Smoke follows swipe strength only while the body has full grip and is not falling.
        SetSmokeLevel(freeFallTimer > 0 || !hasFullGrip ? 0 : adx);
        // Heading averages the body's and this transform's forward, then adds their averaged right
        // scaled by dx; with both aligned, dx of 1 turns about 45 degrees, while dx of 0 keeps the
        // average forward. The closest block's up stays the up axis.
        Vector3 v1 = 0.5f * playerBody.transform.forward + 0.5f * this.transform.forward;
        Vector3 v2 = (0.5f * playerBody.transform.right + 0.5f * this.transform.right) * dx;
        Quaternion q = Quaternion.LookRotation((v1 + v2).normalized, closestBlock.transform.up);
        playerBody.transform.rotation = Quaternion.Slerp(playerBody.transform.rotation, q, Time.deltaTime * angularDamping);

        // Pitch rises at upEngineDamping and falls at downEngineDamping, so speeding up and
        // slowing down can sound different.
        this.EnginePitch = Mathf.Lerp(this.EnginePitch, this.targetPitch, Time.deltaTime * (this.EnginePitch < this.targetPitch ? upEngineDamping : downEngineDamping));
    }
    private void FixedUpdate()
    {
        // After the finish, speed is scaled by finishInertia each fixed step; 0.95 leaves about
        // 0.36 of it after 20 steps, and below 0.1 units per second the body is stopped.
        if (isOnFinish)
        {
            playerBody.drag = noBrakesDrag;
            playerBody.velocity = playerBody.velocity * finishInertia;
            playerBody.angularVelocity = playerBody.angularVelocity * finishInertia;
            playerAnimator.SetFloat(PARAM_MOVE_SPEED, playerAnimator.GetFloat(PARAM_MOVE_SPEED) * finishInertia);

            this.targetPitch = 0f;
            
            if (playerBody.velocity.sqrMagnitude < 0.01f)
            {
                playerBody.velocity = Vector3.zero;
                playerBody.angularVelocity = Vector3.zero;
                playerAnimator.SetFloat(PARAM_MOVE_SPEED, 0f);
                this.EnginePitch = 0f;
            }
            
            // OnWin is raised on each fixed step at the finish while the body has full grip.
            if (hasFullGrip)
            {
                Physics.gravity = Vector3.zero;
                SelectCameraRig(cameraRig, false);
                OnWin?.Invoke();
            }
            
            return;
        }
        
        closestBlock = Track.Instance.GetClosestBlock(transform.position, false);
        
        // While CanGo is false the body stays kinematic and no forces apply.
        playerBody.isKinematic = !CanGo();

        if (playerBody.isKinematic) return;

        // Global gravity points down from the closest block, so the track surface defines down
        // even on slopes or loops.
        Physics.gravity = -9.81f * closestBlock.transform.up;

        // Thrust is the body's forward with its component along the block's up, tilted half toward
        // its forward, removed.
        var vectorization = (closestBlock.transform.up + 0.5f * closestBlock.transform.forward).normalized;
        var effectiveForce = Vector3.ProjectOnPlane(playerBody.transform.forward, vectorization);

        var dx = Mathf.Abs(-GetTouchDX());
        var ddx = Mathf.Abs(GetTouchDDX());

        // Grip is 1 within fullGripRadius of the track and falls linearly to 0 at limitGripRadius;
        // with radii 1 and 3, a distance of 2 gives 0.5.
        float gripOffset;
        if (hasFullGrip)
            gripOffset = 1;
        else
        {
            float distance = Vector3.Distance(playerBody.transform.position, closestBlock.collider.ClosestPoint(playerBody.transform.position));
            gripOffset = Mathf.Clamp01(1f - (distance - fullGripRadius) / (limitGripRadius - fullGripRadius));
        }

        // Steering harder brakes harder, but only as far as grip allows.
        playerBody.drag = Mathf.Lerp(noBrakesDrag, maxBrakesDrag, dx * gripOffset);

        if (FuelTotal > 0f)
        {
            // Fuel drops by the applied force each fixed step; with grip 1, gasForce 10 and |ddx|
            // 0.2, both are 8.
            float speedup = gripOffset * gasForce * (1f - ddx);
            playerBody.AddForce(speedup * effectiveForce);

            FuelTotal -= speedup;
            this.targetPitch = Mathf.Lerp(minEnginePitch, maxEnginePitch, gripOffset);
        }
        else
        {
            this.targetPitch = 0f;

            // With the tank empty, the race is lost once the body has nearly stopped.
            if (playerBody.velocity.sqrMagnitude < 0.01f)
            {
                playerBody.velocity = Vector3.zero;
                playerBody.angularVelocity = Vector3.zero;
                playerAnimator.SetFloat(PARAM_MOVE_SPEED, 0f);

                SetSmokeLevel(0);
                this.EnginePitch = 0f;

                Disable();
                OnLose?.Invoke();
            }
        }
    }
    protected override void LateUpdate()
    {
        base.LateUpdate();
        // The rotation eases toward the block returned by GetForwardBlock(2), which gives steering
        // a track-aligned reference.
        var forwardBlock = Track.Instance.GetForwardBlock(2);
        this.transform.rotation = Quaternion.Lerp(this.transform.rotation, forwardBlock.transform.rotation, rotationDamping * Time.deltaTime);
    }

    /// <summary>
    /// Emission per second equals level times each system's maxParticles, so 0 stops new smoke.
    /// </summary>
    private void SetSmokeLevel(float level)
    {
        driftSmoke.ForEach(p =>
        {
            var emission = p.emission;
            emission.rateOverTime = new ParticleSystem.MinMaxCurve(level * p.main.maxParticles);
        });
    }

    protected override void OnEscape()
    {
        base.OnEscape();
        Escape.Connect(this);

        // Each escape press cycles through the alternate rigs and back to the main one; with two
        // alternates, presses give alternate 0, alternate 1, then main.
        if (altCameraRigs.Length == 0) return;

        altCameraRigIndex++;
        if (altCameraRigIndex == altCameraRigs.Length)
        {
            altCameraRigIndex = -1;
            SelectCameraRig(cameraRig, true);
        }
        else
            SelectCameraRig(altCameraRigs[altCameraRigIndex], true);
    }
    #endregion
}

[Serializable]
public class PlayerTriggerListener : MonoBehaviour
{
    /// <summary>
    /// Fuel pickups refill the tank to maxFuel; coins add 1 to 5 money, since the integer Range
    /// excludes 6.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Fuel"))
        {
            Destroy(other.gameObject);
            PlayerController.Instance.MaxOutFuel();
            PlayerController.Instance.fuelPicked.Execute();
        }
        else if (other.CompareTag("Coin"))
        {
            Destroy(other.gameObject);
            MoneyManager.Instance.RegisterChange(UnityEngine.Random.Range(1, 6));
            PlayerController.Instance.coinPicked.Execute();
        }
    }
}
