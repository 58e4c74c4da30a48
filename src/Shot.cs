/*
 * A projectile that starts as a trigger, turns solid once it leaves the player, faces along its
 * velocity, and on any collision damages a damageable target and destroys itself.
 */
using UnityEngine;

public class Shot : MonoBehaviour
{
    public int damage = 1;

    Rigidbody2D rb;
    Collider2D col;

    private void Start() {
        rb = GetComponent<Rigidbody2D>();
        col = GetComponent<Collider2D>();
        col.isTrigger = true;
    }

    private void FixedUpdate() {
        // Re-aimed every physics step so the sprite follows curved paths, such as those inside a
        // gravity field.
        transform.up = rb.velocity;
    }

    void OnCollisionEnter2D(Collision2D col) {
        if (col.gameObject.TryGetComponent(out IDamageable damagable)) {
            damagable.ReceiveDamage(damage);
        }
        Destroy(gameObject);
    }

    void OnTriggerExit2D(Collider2D collider2D) {
        if (collider2D.tag == "Player") {
            col.isTrigger = false;
        }
    }
}
