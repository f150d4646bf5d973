/*
 * When the mouse is released over this object's collider, asks Canvas to run GotoRoom with this
 * button's number.
 */
using UnityEngine;

public class levelButton : MonoBehaviour
{
    public int number;

    void Start()
    {

    }
    void OnMouseUp()
    {
        GameObject.Find("Canvas").SendMessage("GotoRoom", number);

    }

}
