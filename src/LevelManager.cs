/*
 * Runs a level: it keeps a run timer shown in the UI, loads scenes for retry, next level and menu,
 * and, when the player touches its trigger, shows the end screen and stores progress and best time
 * in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour
{
    [SerializeField]
    private int level;
    [SerializeField]
    private bool isLastLevel;

    [SerializeField]
    private GameObject postGameScreen;

    [SerializeField]
    private Text timer;
    private float startTime;
    private float currentTime;

    void Awake() {
        // Set in Awake so the value is ready before AudioControl scales its sources in Start.
        GlobalSettings.VolumeMultiplier = PlayerPrefs.GetFloat("sound", 0.4f);
    }

    void Start() {
        startTime = Time.time;
        currentTime = 0f;
    }

    public void Retry()
    {
        SceneManager.LoadScene (SceneManager.GetActiveScene ().name);
    }

    public void LoadNextLevel() {
        if (!isLastLevel) {
            // For level 3, this loads the scene named Level-4.
            SceneManager.LoadScene ("Level-" + (level + 1));
        } else {
            LoadMenu();
        }
    }

    public void LoadMenu() {
        SceneManager.LoadScene ("MainMenu");
    }

    void OnTriggerEnter2D(Collider2D other) {
        if (other.gameObject.tag == "Player") {
            postGameScreen.SetActive(true);
            PlayerPrefs.SetInt("level-" + level, 2);
            float bestTime = PlayerPrefs.GetFloat("time-" + level, 1000f);
            if (currentTime <= bestTime) {
                PlayerPrefs.SetFloat("time-" + level, currentTime);
            }
            // The next level is set to 1 only if it has no non-zero value, so a stored 2 is never
            // lowered.
            if (PlayerPrefs.GetInt("level-" + (level + 1), 0) == 0) {
                PlayerPrefs.SetInt("level-" + (level + 1), 1);
            }
        }
    }

    void Update() {
        currentTime = Time.time - startTime;
        // Formats to one decimal, e.g. 12.34 shows as 12.3, with any comma decimal separator
        // turned into a dot.
        timer.text = currentTime.ToString("0.0").Replace(',', '.');
        if (Input.GetKey(KeyCode.Escape)) {
            LoadMenu();
        }
    }
}
