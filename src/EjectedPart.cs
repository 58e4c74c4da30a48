/*
 * A detached ship part that waits a delay before it can be picked up, then hands its part type
 * back to a PlayerController it touches and destroys itself.
 */
using UnityEngine;

public class EjectedPart : MonoBehaviour
{
    public PlayerController.Controls partType;
    public bool collectable = true;
    public float timeToCollectable = 0.5f;

    Collider2D col;
    float t;

    void Awake()
    {
        // Awake runs inside Instantiate, so the countdown is already set when PlayerPart.Damage
        // marks the piece not collectable.
        t = timeToCollectable;
        col = GetComponent<Collider2D>();
    }

    void Update() {
        if (!collectable) {
            if (t < 0f) {
                collectable = true;
            } else {
                t -= Time.deltaTime;
            }
        }
        else {
            // Once collectable, the part and its direct children are moved to the Default layer,
            // and this repeats every frame.
            gameObject.layer = LayerMask.NameToLayer("Default");
            for (int childCount = transform.childCount, i = 0; i < childCount; i++) {
                transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Default");
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider2D) {
        if (collectable && collider2D.gameObject.TryGetComponent(out PlayerController player)) {
            player.RegainPart(partType);
            Destroy(gameObject);
        }
    }

    void OnTriggerExit2D(Collider2D collider2D) {
        if (collider2D.tag == "Player") {
            GetComponent<Collider2D>().isTrigger = false;
        }
    }
}
