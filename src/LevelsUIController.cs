/*
 * Takes the player from a level button to sign-in. It stores the chosen level index on myBacktory.
 * It shows the login panel, filled from saved preferences, when the registered flag is 1, and the
 * register panel otherwise. It then shows botUI and hides its own panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelsUIController : MonoBehaviour
{
    public GameObject registerUI, loginUI, botUI;
    public InputField usernameLoginInput, passwordLoginInput;


    // Use this for initialization
    void Start()
    {

    }

    public void OpenLevelUI(int levelIndex)
    {
        myBacktory.gameLevelIndex = levelIndex;

        if (PlayerPrefs.GetInt("registered") == 1) //had registered
        {
            loginUI.SetActive(true);

            if (!string.IsNullOrEmpty(PlayerPrefs.GetString("myUsername")))
            {
                usernameLoginInput.text = PlayerPrefs.GetString("myUsername");
                passwordLoginInput.text = PlayerPrefs.GetString("myPass");
            }
        } else
        {
            registerUI.SetActive(true);
        }

        
        botUI.SetActive(true);

        gameObject.SetActive(false);
    }
}
