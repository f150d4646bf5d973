/*
 * Holds a reference to an effect object; Start does nothing.
 */
using UnityEngine;

public class abrParticle : MonoBehaviour
{
    public GameObject effect;

    void Start ()
    {
    }
}
