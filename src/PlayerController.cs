/*
 * Controls the player ship, which is built from six detachable parts tracked as bit flags in
 * availableControls. Update reads keys, spawns shots and bombs, toggles thruster effects and
 * queues actions in controlsToExecute; FixedUpdate consumes each queued flag once to apply forces,
 * turns and recoil. Incoming damage may knock off a random part through DamagePart, which ejects a
 * collectable piece via PlayerPart; picking that piece up calls RegainPart. Losing every part, or
 * taking one hit at or above instakillDMG, reloads the scene through LevelManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour, IDamageable
{
    #region Serialization
    [Header("Input Settings")]
    [SerializeField]
    private KeyCode forwardKey = KeyCode.UpArrow;
    [SerializeField]
    private KeyCode backwardKey = KeyCode.DownArrow;
    [SerializeField]
    private KeyCode leftKey = KeyCode.LeftArrow;
    [SerializeField]
    private KeyCode rightKey = KeyCode.RightArrow;
    [SerializeField]
    private KeyCode shotKey = KeyCode.Space;
    [SerializeField]
    private KeyCode bombKey = KeyCode.B;

    [Header("Flight Settings")]
    [SerializeField]
    private float turnSpeed = 180f;
    [SerializeField]
    private float accelerationForward = 5f;
    [SerializeField]
    private float accelerationBackward = 2.5f;
    /// <summary>
    /// Damage dealt to any damageable object the ship collides with.
    /// </summary>
    [SerializeField]
    private int bodyDamage = 10;

    /// <summary>
    /// Damage of this size makes the chance of losing a part 1; for example, damage 1 against 5
    /// gives a 20% chance.
    /// </summary>
    [SerializeField]
    private int certainDamage = 5;
    /// <summary>
    /// Damage at or above this value removes every part and restarts the level.
    /// </summary>
    [SerializeField]
    private int instakillDMG = 100;

    /// <summary>
    /// Seconds between shots while the fire key is held.
    /// </summary>
    [SerializeField]
    private float shotCD = 0.3f;
    [SerializeField]
    private float shotSpeed = 20f;
    [SerializeField]
    private float shotRecoil = 1f;

    [SerializeField]
    private float bombCD = 0.3f;
    [SerializeField]
    private float bombSpeed = 20f;
    [SerializeField]
    private float bombRecoil = 1f;

    [Header("Visual References")]
    [SerializeField]
    private PlayerPart mainThrusters;
    [SerializeField]
    private PlayerPart backThrusters;
    [SerializeField]
    private PlayerPart leftWing;
    [SerializeField]
    private PlayerPart rightWing;
    [SerializeField]
    private PlayerPart mainCannon;
    [SerializeField]
    private PlayerPart bombCannon;

    [SerializeField]
    private ParticleSystem PsForward;
    [SerializeField]
    private ParticleSystem PsBack1;
    [SerializeField]
    private ParticleSystem PsBack2;

    /// <summary>
    /// Effect spawned where a part is knocked off.
    /// </summary>
    public GameObject ejectionAnimation;

    [Header("Shot Settings")]
    [SerializeField]
    private GameObject shotPrefab;
    [SerializeField]
    private Transform shotSpawn;

    [Header("Bomb Settings")]
    [SerializeField]
    private GameObject bombPrefab;
    [SerializeField]
    private Transform bombSpawn;

    [Header("Audio References")]
    [SerializeField]
    private AudioMixerSnapshot mainThrusterMixerSnapshotOn;
    [SerializeField]
    private AudioMixerSnapshot mainThrusterMixerSnapshotOff;
    [SerializeField]
    private AudioMixerSnapshot backThrusterMixerSnapshotOn;
    [SerializeField]
    private AudioMixerSnapshot backThrusterMixerSnapshotOff;
    #endregion

    #region Variables
    /// <summary>
    /// Each part is one bit, so a set of parts fits in one value; ReceiveDamage picks a part as 1
    /// shifted left by 0 to 5.
    /// </summary>
    [System.Flags]
    [System.Serializable] public enum Controls
    {
        Forward = 1 << 0,
        Back = 1 << 1,
        TurnLeft = 1 << 2,
        TurnRight = 1 << 3,
        Shot = 1 << 4,
        Bomb = 1 << 5
    }

    /// <summary>
    /// Parts the ship currently has; parts not set at start are hidden by InitialDamage.
    /// </summary>
    [SerializeField]
    public Controls availableControls;

    Rigidbody2D rb;
    /// <summary>
    /// Actions queued by Update and cleared by FixedUpdate once applied, so several frames between
    /// physics steps give one push, not several.
    /// </summary>
    Controls controlsToExecute;

    float currentSpeed;
    /// <summary>
    /// Cooldowns count down every frame and may go below zero while idle; only whether they are at
    /// or below zero is checked.
    /// </summary>
    float currentShotCD;
    float currentBombCD;

    bool currentlyColliding;
    ContactPoint2D contact;
    Collider2D col2D;

    LevelManager lvlmngr;
    #endregion

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        col2D = GetComponent<Collider2D>();
        // Requires a scene object named LevelManager that carries that component.
        lvlmngr = GameObject.Find("LevelManager").GetComponent<LevelManager>();
        InitialDamage();
    }

    void Update()
    {
        #region Input
        // The arrow keys work in addition to the configured keys.
        if ((availableControls & Controls.Forward) != 0 && (Input.GetKey(forwardKey) || Input.GetKey(KeyCode.UpArrow))) {
            controlsToExecute |= Controls.Forward;
            SetForwardThruster(true);
        } else if (!Input.GetKey(forwardKey) && !Input.GetKey(KeyCode.UpArrow)) {
            SetForwardThruster(false);
        }
        if ((availableControls & Controls.Back) != 0 && (Input.GetKey(backwardKey) || Input.GetKey(KeyCode.DownArrow))) {
            controlsToExecute |= Controls.Back;
            SetBackThruster(true);
        } else if (!Input.GetKey(backwardKey) && !Input.GetKey(KeyCode.DownArrow)) {
            SetBackThruster(false);
        }
        if ((availableControls & Controls.TurnLeft) != 0 && (Input.GetKey(leftKey) || Input.GetKey(KeyCode.LeftArrow))) {
            // Turning cancels angular velocity, so spin from collisions stops while the player
            // steers.
            rb.angularVelocity = 0f;
            controlsToExecute |= Controls.TurnLeft;
        }
        if ((availableControls & Controls.TurnRight) != 0 && (Input.GetKey(rightKey) || Input.GetKey(KeyCode.RightArrow))) {
            rb.angularVelocity = 0f;
            controlsToExecute |= Controls.TurnRight;
        }

        currentShotCD -= Time.deltaTime;
        if ((availableControls & Controls.Shot) != 0 && Input.GetKey(shotKey) && currentShotCD <= 0f) {
            currentShotCD = shotCD;
            controlsToExecute |= Controls.Shot;
            GameObject rocketGO = Instantiate(shotPrefab, shotSpawn.position, Quaternion.identity);
            rocketGO.transform.up = transform.up;
            // Shots inherit the ship's velocity: a shotSpeed of 20 plus 3 of forward ship speed
            // gives 23.
            rocketGO.GetComponent<Rigidbody2D>().velocity = transform.up * shotSpeed + (Vector3)rb.velocity;
        }

        currentBombCD -= Time.deltaTime;
        if ((availableControls & Controls.Bomb) != 0 && Input.GetKey(bombKey) && currentBombCD <= 0f) {
            currentBombCD = bombCD;
            controlsToExecute |= Controls.Bomb;
            GameObject bombGO = Instantiate(bombPrefab, bombSpawn.position, Quaternion.identity);
            bombGO.transform.up = transform.up;
            // Bombs launch the same way as shots, with their own speed, cooldown and recoil.
            bombGO.GetComponent<Rigidbody2D>().velocity = transform.up * bombSpeed + (Vector3)rb.velocity;
        }
        #endregion
    }

    void FixedUpdate() {
        #region Short Solution
        if ((controlsToExecute & Controls.Forward) != 0) {
            controlsToExecute &= ~Controls.Forward;
            rb.AddForce(accelerationForward * transform.up);
        }
        if ((controlsToExecute & Controls.Back) != 0) {
            controlsToExecute &= ~Controls.Back;
            rb.AddForce(-accelerationBackward * transform.up);
        }
        if ((controlsToExecute & Controls.TurnLeft) != 0) {
            controlsToExecute &= ~Controls.TurnLeft;
            // Rotation is applied to the transform at turnSpeed degrees per second, e.g. 180 ×
            // 0.02 s = 3.6 degrees per step.
            transform.Rotate(0f, 0f, turnSpeed * Time.fixedDeltaTime);
        }
        if ((controlsToExecute & Controls.TurnRight) != 0) {
            controlsToExecute &= ~Controls.TurnRight;
            transform.Rotate(0f, 0f, -turnSpeed * Time.fixedDeltaTime);
        }
        if ((controlsToExecute & Controls.Shot) != 0) {
            controlsToExecute &= ~Controls.Shot;
            // Recoil is skipped when something solid presses against the back of the ship, as
            // decided by shouldRecoil.
            if (shouldRecoil()) {
                rb.AddForce(-transform.up * shotRecoil, ForceMode2D.Impulse);
            }
        }
        if ((controlsToExecute & Controls.Bomb) != 0) {
            controlsToExecute &= ~Controls.Bomb;
            if (shouldRecoil()) {
                rb.AddForce(-transform.up * bombRecoil, ForceMode2D.Impulse);
            }
        }
        #endregion
    }

    /// <summary>
    /// Acts only on a change of state, so the mixer snapshot transition and the particle restart
    /// don't fire every frame while the key is held or released.
    /// </summary>
    void SetBackThruster(bool active) {
        if (!active) {
            if (PsBack1.isPlaying) {
                backThrusterMixerSnapshotOff.TransitionTo(0.5f);
                PsBack1.Stop();
                PsBack2.Stop();
            }
        }
        else {
            if (!PsBack1.isPlaying) {
                backThrusterMixerSnapshotOn.TransitionTo(0.5f);
                PsBack1.Play();
                PsBack2.Play();
            }
        }
    }

    /// <summary>
    /// Uses the same change-only logic as SetBackThruster, for the main thruster's single particle
    /// system.
    /// </summary>
    void SetForwardThruster(bool active) {
        if (!active) {
            if (PsForward.isPlaying) {
                mainThrusterMixerSnapshotOff.TransitionTo(0.5f);
                PsForward.Stop();
            }
        }
        else {
            if (!PsForward.isPlaying) {
                mainThrusterMixerSnapshotOn.TransitionTo(0.5f);
                PsForward.Play();
            }
        }
    }

    /// <summary>
    /// Hides the visuals of parts missing at start, without spawning ejected pieces as DamagePart
    /// does.
    /// </summary>
    void InitialDamage() {
        if ((availableControls & Controls.Forward) == 0) {
            mainThrusters.gameObject.SetActive(false);
        }
        if ((availableControls & Controls.TurnLeft) == 0) {
            leftWing.gameObject.SetActive(false);
        }
        if ((availableControls & Controls.TurnRight) == 0) {
            rightWing.gameObject.SetActive(false);
        }
        if ((availableControls & Controls.Back) == 0) {
            backThrusters.gameObject.SetActive(false);
        }
        if ((availableControls & Controls.Shot) == 0) {
            mainCannon.gameObject.SetActive(false);
        }
        if ((availableControls & Controls.Bomb) == 0) {
            bombCannon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns false if any solid collider overlapping the ship, other than its own, has its
    /// closest point behind the ship's facing (a negative dot product with transform.up);
    /// otherwise, including when there are no contacts, it returns true.
    /// </summary>
    public bool shouldRecoil() {
        List<Collider2D> currentContacts = new List<Collider2D>();
        col2D.OverlapCollider(new ContactFilter2D().NoFilter(), currentContacts);

        foreach (Collider2D contact in currentContacts)
        {
            if (contact != col2D && !contact.isTrigger) {
                // Gives the point on the contact's shape nearest to the ship's pivot.
                Vector2 closestPoint = Physics2D.ClosestPoint(transform.position, contact);
                float dot = Vector2.Dot(closestPoint - (Vector2)transform.position, transform.up);
                if (dot < 0) {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Does nothing if the part is already gone, so repeated calls have no effect; otherwise it
    /// clears the bit, ejects a collectable copy through PlayerPart.Damage, plays the ejection
    /// effect and hides the part.
    /// </summary>
    public void DamagePart(Controls part) {
        if ((availableControls & part) != 0) {
            availableControls &= ~part;
            switch (part)
            {
                case Controls.Forward: {
                    mainThrusters.Damage();
                    // The thruster is switched off here because Update won't switch it off while
                    // the key is still held.
                    SetForwardThruster(false);
                    Instantiate(ejectionAnimation, mainThrusters.transform.position, transform.rotation);
                    mainThrusters.gameObject.SetActive(false);
                    break;
                }
                case Controls.Back: {
                    backThrusters.Damage();
                    SetBackThruster(false);
                    Instantiate(ejectionAnimation, backThrusters.transform.position, transform.rotation);
                    backThrusters.gameObject.SetActive(false);
                    break;
                }
                case Controls.TurnLeft: {
                    leftWing.Damage();
                    Instantiate(ejectionAnimation, leftWing.transform.position, transform.rotation);
                    leftWing.gameObject.SetActive(false);
                    break;
                }
                case Controls.TurnRight: {
                    rightWing.Damage();
                    Instantiate(ejectionAnimation, rightWing.transform.position, transform.rotation);
                    rightWing.gameObject.SetActive(false);
                    break;
                }
                case Controls.Shot: {
                    mainCannon.Damage();
                    Instantiate(ejectionAnimation, mainCannon.transform.position, transform.rotation);
                    mainCannon.gameObject.SetActive(false);
                    break;
                }
                case Controls.Bomb: {
                    bombCannon.Damage();
                    Instantiate(ejectionAnimation, bombCannon.transform.position, transform.rotation);
                    bombCannon.gameObject.SetActive(false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Acts only if the part is missing; thruster effects restart from Update when the key is next
    /// pressed.
    /// </summary>
    public void RegainPart(Controls part) {
        if ((availableControls & part) == 0) {
            availableControls |= part;
            switch (part)
            {
                case Controls.Forward: {
                    mainThrusters.gameObject.SetActive(true);
                    break;
                }
                case Controls.Back: {
                    backThrusters.gameObject.SetActive(true);
                    break;
                }
                case Controls.TurnLeft: {
                    leftWing.gameObject.SetActive(true);
                    break;
                }
                case Controls.TurnRight: {
                    rightWing.gameObject.SetActive(true);
                    break;
                }
                case Controls.Shot: {
                    mainCannon.gameObject.SetActive(true);
                    break;
                }
                case Controls.Bomb: {
                    bombCannon.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Ramming deals bodyDamage to any damageable object that is hit.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col) {
        if (col.gameObject.TryGetComponent(out IDamageable damagable)) {
            damagable.ReceiveDamage(bodyDamage);
        }
    }

    public void ReceiveDamage(int damage) {
        // Shake strength scales with damage and stops growing at 2: damage 1 gives 0.15, and
        // damage 2 or more gives 0.3, for 0.4 s.
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraShaker>().Shake(0.4f, Mathf.Lerp(0, 0.3f, damage / 2f));
        if (damage >= instakillDMG) {
            DamagePart(Controls.Forward);
            DamagePart(Controls.Back);
            DamagePart(Controls.TurnLeft);
            DamagePart(Controls.TurnRight);
            DamagePart(Controls.Shot);
            DamagePart(Controls.Bomb);
            lvlmngr.Retry();
            return;
        }
        // Chance of losing a part: damage 1 with certainDamage 5 gives 0.2, while damage 5 or more
        // gives 1.
        float prob = damage / (float) certainDamage;
        if (Random.value < prob) {
            // The int overload of Random.Range excludes its max, so any of the six flags from
            // Forward to Bomb can be picked. A part that is already gone is left unchanged.
            Controls randomPart = (Controls) (1 << Random.Range(0, 6));
            DamagePart(randomPart);
            // Losing the last part restarts the level.
            if (availableControls == 0) {
                lvlmngr.Retry();
            }
        }
    }
}
