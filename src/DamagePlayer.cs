/*
 * Deals damage to the player on contact, through either collision or trigger events, as selected
 * by withTrigger.
 */
using UnityEngine;

public class DamagePlayer : MonoBehaviour
{
    public int damage = 1;
    /// <summary>
    /// When true, only OnTriggerEnter2D deals damage; when false, only OnCollisionEnter2D does.
    /// </summary>
    public bool withTrigger;

    void OnCollisionEnter2D(Collision2D col) {
        if (!withTrigger && col.gameObject.tag == "Player" && col.gameObject.TryGetComponent(out IDamageable player)) {
            player.ReceiveDamage(damage);
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        if (withTrigger && col.tag == "Player" && col.TryGetComponent(out IDamageable player)) {
            player.ReceiveDamage(damage);
        }
    }
}
