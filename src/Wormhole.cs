/*
 * When a Player-tagged object enters the trigger, it is moved to the exit's position and the
 * exit's animation is played.
 */
using UnityEngine;

public class Wormhole : MonoBehaviour
{
    public GameObject wormholeExit;
    public bool launchPlayerWithForce;

    public Vector2 force = new Vector2(5, 0);

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "Player") //teleport player
        {
            Debug.Log("teleporting through wormhole...");
            other.gameObject.transform.position = wormholeExit.transform.position;
            
            wormholeExit.GetComponent<Animation>().Play();
            // The impulse is applied after the move and in world space; by default it pushes 5
            // units to the right.
            if (launchPlayerWithForce)
                other.gameObject.GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
        }
    }
}
