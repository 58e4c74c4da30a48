/*
 * Pulls every object inside its trigger toward its centre each physics step with a fixed-size
 * force, and sets an animator flag while anything is inside.
 */
using System.Collections.Generic;
using UnityEngine;

public class GravityField : MonoBehaviour
{
    [SerializeField] private Animator gravityAnimator;
    [SerializeField] private float force = 1f;

    private List<GameObject> objectsInOrbit;

    void Start() {
        objectsInOrbit = new List<GameObject>();
    }

    void FixedUpdate() {
        Vector2 gravitySource = gameObject.transform.position;

        foreach (GameObject obj in objectsInOrbit) {
            Vector2 objPosition = obj.transform.position;
            Vector2 actForce = gravitySource - objPosition;

            if (obj.GetComponent<Rigidbody2D>() != null) {
                // The force does not depend on distance; only its direction changes.
                obj.GetComponent<Rigidbody2D>().AddForce(actForce.normalized * force);
            }
        }
    }

    void Update() {
        if (objectsInOrbit.Count > 0) {
            gravityAnimator.SetBool("gravityActive", true);
        } else {
            gravityAnimator.SetBool("gravityActive", false);
        }
    }

    void OnTriggerEnter2D(Collider2D col) {
        // An object with two colliders is listed twice and pulled twice; each exit removes one
        // entry.
        objectsInOrbit.Add(col.gameObject);
    }

    void OnTriggerExit2D(Collider2D col) {
        objectsInOrbit.Remove(col.gameObject);
    }
}
