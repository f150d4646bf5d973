/*
 * On each left mouse press, this asks the object's own components to run LoadNextLevel.
 */
using UnityEngine;

public class LoadLevelOnClick : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            gameObject.SendMessage("LoadNextLevel");
        }
    }
}
