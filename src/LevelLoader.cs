using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The loading screen on "LoadingObject". Every scene change goes through it: it shows its
/// loading page and loads the scene by name, by build index, or the next one in build order.
/// </summary>
public class LevelLoader : MonoBehaviour
{
    public GameObject loadingPage;

    public void LoadNextLevelWithName(string levelName)
    {
        ShowLoadingPage();
        SceneManager.LoadScene(levelName);
    }

    public void LoadNextLevel(int levelIndex)
    {
        ShowLoadingPage();
        SceneManager.LoadScene(levelIndex);
    }

    public void LoadNextLevel()
    {
        LoadNextLevel(SceneManager.GetActiveScene().buildIndex + 1);
    }

    void ShowLoadingPage()
    {
        if (loadingPage != null)
            loadingPage.SetActive(true);
    }
}
