/*
 * Advances one leg through points for each Move message and ignores Move while a leg is running.
 * It lerps toward the next point for two seconds, then plays the retreat animation, advances the
 * index and signals the manager for the next turn.
 */
using UnityEngine;

public class enemyMove : MonoBehaviour
{
    public Vector2[] points;
    int nextIndex;
    bool canMove;

    void Start ()
    {
        nextIndex = 1;
        transform.position = points[0];
    }
    void Move()
    {
        if(!canMove)
        {
            canMove = true;
            GetComponent<Animator>().CrossFade("comeout",0);
            Invoke("EndMove",2);
        }
    }
    void EndMove()
    {
        canMove = false;
        GetComponent<Animator>().CrossFade("goin",0);
        // With four points, the index runs 1, 2, 3 and then back to 1, and the object snaps to
        // points[0] one second later.
        if(nextIndex < points.Length-1)
        {
            nextIndex++;
        }
        else
        {
            nextIndex = 1;
            Invoke("ResetPosition",1);
        }
        GameObject.Find("manager").SendMessage("NextTurn");
    }
    void ResetPosition()
    {
        transform.position = points[0];
    }
    void Update ()
    {
        if(canMove)
        {
            transform.position = Vector3.Lerp(transform.position,points[nextIndex],0.05f);
        }
    }
}
