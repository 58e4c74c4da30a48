/*
 * Shakes the camera by adding a random offset each frame whose size fades linearly to zero over
 * the shake length.
 */
using UnityEngine;

public class CameraShaker : MonoBehaviour
{
    float length;
    float timeSinceStart;
    float startingPower;

    void LateUpdate()
    {
        if (timeSinceStart <= length) {
            timeSinceStart += Time.deltaTime;
            float relativeTimeSinceStart = timeSinceStart / length;

            float dx = startingPower * Mathf.Lerp(Random.Range(-1f, 1f), 0f, relativeTimeSinceStart);
            float dy = startingPower * Mathf.Lerp(Random.Range(-1f, 1f), 0f, relativeTimeSinceStart);
            transform.position += new Vector3(dx, dy);
        }
    }

    /// <summary>
    /// Restarts any running shake; for example, 0.2 s into a 0.4 s shake the offsets fall within
    /// half of startingPower.
    /// </summary>
    public void Shake(float length, float startingPower) {
        this.length = length;
        this.startingPower = startingPower;
        timeSinceStart = 0f;
    }
}
