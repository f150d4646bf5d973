/*
 * Handles leaving a level, from the Escape key or a button. Exit shows popupExit if one is
 * assigned; otherwise it hides Canvas and asks LoadingObject to load M_Map. ExitYes does the same
 * without the popup. RetryLevel clears three myBacktory power flags and reloads the current level.
 */
using UnityEngine;

public class exit : MonoBehaviour
{
	public bool isBonusLevel;
    public GameObject popupExit;


    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Exit();
        }
    }

    public void Exit()
    {
        // Both branches behave the same way, so isBonusLevel does not change what Exit does.
        if (isBonusLevel == false)
        {
            if (popupExit)
            {
                popupExit.SetActive(true);
            }
            else
            {
                
                // GameObject.Find returns only active objects, so Canvas has to be found before it
                // is hidden; a second exit after hiding it would get null here.
                GameObject.Find("Canvas").SetActive(false);
				GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
            }
        }
        else
        {
            if (popupExit)
            {
                popupExit.SetActive(true);
            }
            else
            {
                GameObject.Find("Canvas").SetActive(false);
                GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
            }
        }
    }

    public void ExitYes()
    {
        GameObject.Find("Canvas").SetActive(false);

        if (isBonusLevel)
        {
            GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
        }
        else
        {
            GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
        }
    }
    public void RetryLevel()
    {
	    myBacktory.power1Active = false;
	    myBacktory.power2Active = false;
	    myBacktory.power3Active  = false;
        GameObject.Find("Canvas").SetActive(false);
        GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", Application.loadedLevelName);
    }

}
