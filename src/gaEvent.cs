/*
 * Holds a version number and a GameObject reference; Start and SendSubEven are empty.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class gaEvent : MonoBehaviour
{
    public int version;

    public GameObject adjustGameobject;

    // Use this for initialization
    void Start()
    {

    }

    public void SendSubEven()
    {

    }





}
