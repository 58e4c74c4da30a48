/*
 * Drives one entry on the level-select screen. On Start it reads this level's status and best time
 * from PlayerPrefs, then sets the label, shows one of the locked, unlocked or done icons, and
 * fills in the time text. StartLevel loads the scene named after the level number.
 */
using UnityEngine;

using UnityEngine.UI;

using UnityEngine.SceneManagement;



public class LevelBox : MonoBehaviour

{

    public int level; //levelnr.

    public Text uiLevel;

    public GameObject uiIconLocked;

    public GameObject uiIconUnlocked;

    public GameObject uiIconDone;

    public Text uiTime;



    void Start()

    {

        int levelStatus = PlayerPrefs.GetInt("level-" + level.ToString(), 0);
        // Level 1 counts as unlocked even with no saved status, so a fresh save still has a
        // playable first level.
        if (level == 1 && levelStatus == 0)
        {
            levelStatus = 1;
        }

        // The -1 default marks a missing best time; SetStatusVisuals checks for exactly that value
        // and blanks the time text.
        float bestTime = PlayerPrefs.GetFloat("time-" + level.ToString(), -1);

        SetStatusVisuals(levelStatus, bestTime);

    }



    public void StartLevel()

    {

        // The scene name is built from the number, for example level 3 loads "Level-3", so a scene
        // with that name must exist in the build.
        SceneManager.LoadScene("Level-" + level.ToString(), LoadSceneMode.Single);

    }



    private void SetStatusVisuals(int status, float bestTime)

    {

        uiLevel.text = "Level " + level.ToString();



        SetActiveIcon(status);



        if (bestTime != -1)

        {

            // The time is shown with two decimals, and a comma decimal separator from the current
            // culture is turned into a dot, so 7.5 shows as "7.50".
            string timeString = bestTime.ToString("0.00").Replace(',', '.');

            uiTime.text = timeString;

        }

        else

        {

            uiTime.text = "";

        }



    }



    /// <summary>
    /// Any status other than 0, 1 or 2 leaves all three icons as they were.
    /// </summary>
    private void SetActiveIcon(int status) //0 - locked, 1 - unlocked, 2 - solved
    {

        if (status == 0)

        {

            uiIconLocked.SetActive(true);

            uiIconUnlocked.SetActive(false);

            uiIconDone.SetActive(false);

        }

        else if (status == 1)

        {

            uiIconLocked.SetActive(false);

            uiIconUnlocked.SetActive(true);

            uiIconDone.SetActive(false);

        }

        else if (status == 2)

        {

            uiIconLocked.SetActive(false);

            uiIconUnlocked.SetActive(false);

            uiIconDone.SetActive(true);

        }

    }









}
