/*
 * Moves back and forth between its starting local position and start plus (deltaX, deltaY),
 * pausing delayTime at each end. A player that enters from above is carried by being parented to
 * the platform.
 */
using UnityEngine;

public class movingPlatform : MonoBehaviour
{
    Transform thisTransform;
    
    public float deltaX;
    public float deltaY;
    bool moving;
    Vector2 startPos;
    Vector2 endPos;
    Vector2 centerPos;
    public float speed;
    float speedMulti;
    public float delayTime;
    bool switched;
    
    void Start ()
    {
        thisTransform = GetComponent<Transform>();
        startPos = transform.localPosition;
        endPos = startPos + new Vector2(deltaX,deltaY);
        centerPos = (startPos+endPos)/2;
        moving = true;
    }

    void Update ()
    {
        if(moving)
        {
            // speedMulti goes from 1 at the midpoint to 2 at either end. The step of
            // speed/(3*speedMulti) is therefore speed/3 in the middle and speed/6 near the ends,
            // which slows the platform as it approaches each end.
            speedMulti = 1+Vector2.Distance(thisTransform.localPosition,centerPos)/Vector2.Distance(centerPos,endPos);
            if(Vector2.Distance(thisTransform.localPosition,endPos)>0.1f)
            {
                thisTransform.localPosition = Vector2.MoveTowards(thisTransform.localPosition,endPos,Time.deltaTime*(speed/(speedMulti*3)));
            }
            else
            {
                // switched keeps only one switchPos invoke pending while the platform sits within
                // 0.1 of the end, instead of queuing one every frame.
                if(!switched)
                {
                    Invoke("switchPos",delayTime);
                }
                switched = true;
                
            }
        }
    }
    void switchPos()
    {
        Vector2 tempPos = startPos;
        startPos = endPos;
        endPos = tempPos;
        switched = false;
    }
    void OnTriggerEnter (Collider obj)
    {
        if(obj.tag == "Player")
        {
            if(obj.transform.position.y > transform.position.y)
            {
                obj.transform.parent = transform;
            }
        }
    }
    void OnTriggerExit (Collider obj)
    {
        if(obj.tag == "Player")
        {
            obj.transform.parent = null;
        }
    }

}
