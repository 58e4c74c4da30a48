/*
 * Destroys any object that collides with it unless tagged Player.
 */
using UnityEngine;

public class Blackhole : MonoBehaviour
{
    void OnCollisionEnter2D(Collision2D other) {
        if (other.gameObject.tag != "Player") {
            Destroy(other.gameObject);
        }
    }
}
