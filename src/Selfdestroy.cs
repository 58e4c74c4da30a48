using UnityEngine;

public class Selfdestroy : MonoBehaviour
{
    [SerializeField]
    private float lifetime;

    private float started;
    // Start is called before the first frame update
    void Start()
    {
        started = Time.time;
    }

    void FixedUpdate()
    {
        // Time.time counts seconds from game start, so the object is removed once lifetime seconds
        // have passed since Start.
        if(Time.time > started+lifetime){
            Destroy(gameObject);
        }
    }
}
