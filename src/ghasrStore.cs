/*
 * Sends a buyPack message named by id; for example, id 2 sends buyPack2.
 */
using UnityEngine;

public class ghasrStore : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public void BuyItem(int id)
    {
        GameObject.Find("").SendMessage("buyPack"+id);
    }
}
