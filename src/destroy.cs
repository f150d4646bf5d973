using UnityEngine;

public class destroy : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Removes this object two seconds after it starts.
        Destroy(gameObject, 2f);
    }
}
