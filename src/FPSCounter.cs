/*
 * Shows frames per second, refreshed every _hudRefreshRate seconds of unscaled time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FPSCounter : MonoBehaviour
{
    [SerializeField] private Text _fpsText;
    [SerializeField] private float _hudRefreshRate = 1f;

    private float _timer;

    void Update() {
        if (Time.unscaledTime > _timer) {
            // Uses only the last frame: a 0.016 s frame gives 62 after truncation.
            int fps = (int)(1f / Time.unscaledDeltaTime);
            _fpsText.text = "FPS: " + fps;
            _timer = Time.unscaledTime + _hudRefreshRate;
        }
    }
}
