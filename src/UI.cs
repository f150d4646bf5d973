/*
 * Sends menu buttons to scenes. GotoRoom maps a button index to a scene. For indexes 0, 2, 3, 4, 8
 * and 11, it stores the target game scene in the static gameScene and loads "login" instead. Other
 * listed indexes load their scene directly and leave gameScene as it was. An unlisted index does
 * nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UI : MonoBehaviour
{
    /// <summary>
    /// Being static, gameScene keeps its value after LoadScene replaces this scene's objects.
    /// </summary>
    public static string gameScene;

    

    public void Exit()
    {
        // Application.Quit has no effect in the Unity editor, only in a built player.
        Application.Quit();
    }

    public void GotoRoom(int Room)
    {
        switch (Room)
        {
            case 0:
                gameScene = "Duel";
                // "login" is loaded while gameScene holds the destination chosen just above.
                SceneManager.LoadScene("login");
                break;
            case 1:
                SceneManager.LoadScene("Morq_Par");
                break;
            case 2:
                gameScene = "m_risk";
                SceneManager.LoadScene("login");
                break;
            case 3:
                gameScene = "m_ashghal";
                SceneManager.LoadScene("login");
                break;
            case 4:
                gameScene = "m_nado";
                SceneManager.LoadScene("login");
                break;
            case 5:
                SceneManager.LoadScene("MajoonSazzi");
                break;
            case 6:
                SceneManager.LoadScene("Yoga");
                break;
            case 7:
                SceneManager.LoadScene("SoccerDirinDirin");
                break;
            case 8:
                gameScene = "m_eshghholaneh";
                SceneManager.LoadScene("login");
                break;
            case 9:
                SceneManager.LoadScene("PiazKhori");
                break;
            case 10:
                SceneManager.LoadScene("DoNaEmdadi");
                break;
            case 11:
                gameScene = "m_motakka";
                SceneManager.LoadScene("login");
                break;
            case 20:
                // Indexes 20 to 22 lead to navigation scenes, not to the games.
                SceneManager.LoadScene("M_Map");
                break;
            case 21:
                SceneManager.LoadScene("MainMenu");
                break;
			case 22:
				SceneManager.LoadScene("sn1");
				break;
        }
    }
}
