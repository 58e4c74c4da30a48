/*
 * A timed bomb: once detonationTime seconds pass it explodes, pushing every damageable body within
 * its radius away and damaging all of them but the player, then spawns an explosion effect and
 * removes itself two seconds later.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {
    public int damage = 2;
    public float explosionRadius = 5f;
    public float explosionKnockback = 5f;
    public float detonationTime = 3f;
    public GameObject explosion;

    float timeSinceStart;
    bool exploded;

    void Start() {
        timeSinceStart = 0f;
    }

    void Update() {
        timeSinceStart += Time.deltaTime;
        // The exploded flag keeps the blast from repeating during the two seconds before the
        // object is destroyed.
        if (timeSinceStart >= detonationTime && !exploded) {
            Explode();
            exploded = true;
        }
    }

    public void Explode() {
        Collider2D[] objectsForDamage = Physics2D.OverlapCircleAll(transform.position, explosionRadius);
        foreach(Collider2D col in objectsForDamage) {
            if (col.TryGetComponent(out IDamageable damagable)) {
                Vector2 forceDir = (col.ClosestPoint(col.transform.position)) - (Vector2)transform.position;
                float colDist = forceDir.magnitude;
                if (col.TryGetComponent(out Rigidbody2D rb)) {
                    // Knockback fades linearly with distance, and Lerp clamps past the radius:
                    // with knockback 5 and radius 5, a body 2.5 away gets an impulse of 2.5.
                    rb.AddForce(forceDir.normalized * Mathf.Lerp(explosionKnockback, 0, colDist / explosionRadius), ForceMode2D.Impulse);
                }
                if (col.gameObject.tag != "Player") {
                    damagable.ReceiveDamage(damage);
                }
            }
        }
        Destroy(Instantiate(explosion, transform.position, Quaternion.identity), 2f);
        GetComponentInChildren<SpriteRenderer>().gameObject.SetActive(false);
        GetComponent<SpriteRenderer>().enabled = false;
        Destroy(gameObject, 2f);
    }

    /// <summary>
    /// Stays a trigger until the player leaves it, then turns solid.
    /// </summary>
    void OnTriggerExit2D(Collider2D collider2D) {
        if (collider2D.tag == "Player") {
            GetComponent<Collider2D>().isTrigger = false;
        }
    }
}
