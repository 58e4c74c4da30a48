/*
 * Knocks a part off the ship: it spawns the ejected piece at the part, pushes it outward from the
 * parent's position with an impulse of 3, and marks it not yet collectable.
 */
using UnityEngine;

public class PlayerPart : MonoBehaviour
{
    public GameObject ejectedPartPrefab;
    private float ejectionForce = 3f;

    public void Damage() {
        GameObject part = Instantiate(ejectedPartPrefab, transform.position, transform.rotation);
        Vector2 forceDirection = (part.transform.position - transform.parent.transform.position).normalized;
        part.GetComponent<Rigidbody2D>().AddForce(forceDirection * ejectionForce, ForceMode2D.Impulse);
        part.GetComponent<EjectedPart>().collectable = false;
    }
}
