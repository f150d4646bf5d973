/*
 * Contains only an empty Start, so it adds no behaviour.
 */
using UnityEngine;


public class notif : MonoBehaviour
{

    void Start()
    {

    }

}
