using UnityEngine;

public class motakkaAbr : MonoBehaviour {

    public float speed;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        transform.Translate(Vector2.left * Time.deltaTime * speed);
        // Past x -12 the cloud jumps 25 right, looping it across the screen.
        if(transform.position.x < -12f)
        {
            transform.Translate(Vector2.right * 25f);
        }
	}
}
