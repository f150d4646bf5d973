/*
 * Escape first closes levelUI when levelUIIsopen is set. Otherwise it hides Canvas and loads a
 * level through LoadingObject: m_main when on M_Map, and M_Map from anywhere else.
 */
using UnityEngine;

public class exitGhasr : MonoBehaviour
{
    public GameObject levelUI;
    public bool levelUIIsopen;
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Exit();
        }
    }

    public void Exit()
    {

        if (!levelUIIsopen)
        {
			if (Application.loadedLevelName == "M_Map"){
                    GameObject.Find("Canvas").SetActive(false);
					GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "m_main");
			}
			else{
			 GameObject.Find("Canvas").SetActive(false);
			  GameObject.Find("LoadingObject").SendMessage("LoadNextLevelWithName", "M_Map");
			}
        }
        else
        {
            levelUI.SetActive(false);
            levelUIIsopen = false;
        }

    }

}
