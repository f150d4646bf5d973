/*
 * Works as a back action. A call first closes every window in uiWindows. Only when none were open,
 * and SpinWheel.isZoom is false, does it hide the Canvas and load another scene: M_Map leads to
 * m_main, and any other scene leads to M_Map.
 */
using UnityEngine;


public class exitMap : MonoBehaviour
{
    public GameObject[] uiWindows;
    int openWindows;
    void Update()
    {

    }

    public void Exit()
    {
        openWindows = 0;
        foreach (var item in uiWindows)
        {
            if (item.activeSelf)
            {
                openWindows++;
            }
            item.SetActive(false);
        }
        // Counting the windows before closing them means one press closes the open windows and a
        // later press leaves the scene.
        if (!(openWindows > 0))
        {
            if (SpinWheel.isZoom == false)
            {
                GameObject.Find("Canvas").SetActive(false);
                if (Application.loadedLevelName == "M_Map")
                    GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "m_main");
                else
                    GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
            }
        }
    }

}
