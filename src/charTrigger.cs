/*
 * Reports an enemy entering this trigger to the manager object as Enemy1 or Enemy2, depending on
 * id; any other id sends nothing.
 */
using UnityEngine;

public class charTrigger : MonoBehaviour
{
    public int id;
    void Start ()
    {
    }

    void OnTriggerEnter (Collider obj)
    {
        if(obj.tag == "enemy")
        {
            if(id==1)
            {
                GameObject.Find("manager").SendMessage("Enemy1");
            }
            if(id==2)
            {
                GameObject.Find("manager").SendMessage("Enemy2");
            }
        }
    }
}
