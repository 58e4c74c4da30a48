/*
 * Runs the main menu. Awake caps the frame rate at 240 and, when the flag is set, deletes all
 * saved PlayerPrefs. Start then loads the saved volume (0.4 if none) into the slider and logs
 * level progress. The slider callback saves the volume and applies it to GlobalSettings.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    public bool clearPlayerPrefs; //optionally delete savegame
    public Slider soundSlider;
    float soundValue;

    private void Awake()
    {
        Application.targetFrameRate = 240;
        if (clearPlayerPrefs)
        {
            PlayerPrefs.DeleteAll();
        }
    }

    // Start is called before the first frame update
    public void Start()
    {
        soundValue = PlayerPrefs.GetFloat("sound", 0.4f);
        soundSlider.value = soundValue;

        PrintLevelSavedata();
    }

    public void Play()
    {
        SceneManager.LoadScene("Level-1", LoadSceneMode.Single);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void OnSoundValueChanged(float value)
    {
        soundValue = value;
        PlayerPrefs.SetFloat("sound", value);
        GlobalSettings.VolumeMultiplier = value;
    }

    public void PrintLevelSavedata()
    {
        // Only levels 1 through 10 are logged; levels without a saved status show 0.
        for (int i = 1; i <= 10; i++)
        {
            Debug.Log("level-" + i + ": " + PlayerPrefs.GetInt("level-" + i.ToString(), 0));
        }
    }
}
