/*
 * Scrolls its object left at speed units per second and jumps it right by distance once its X
 * drops below end, so it loops without end.
 */
using UnityEngine;

public class abrMoveMenu : MonoBehaviour
{

    public float speed;
    public float end;
    public float distance;
    void Start()
    {
       
    }

    void Update()
    {
        transform.Translate(Vector2.left * Time.deltaTime * speed);
        if (transform.position.x < end)
        {
            transform.Translate(Vector2.right * distance);
        }
    }
}
