/*
 * Runs a three-round timing game on a circle. Action moves the circle to a new position and
 * restarts its animation faster each round. A tap on the circle's own collider freezes it and
 * scores the round, while C_Fail records a miss. After the third round, Ctrl receives Win or Lose.
 */
using UnityEngine;

public class Handle_Sc : MonoBehaviour
{
	Vector3 TouchPos;
	RaycastHit2D hit;
	AnimationState anim_S;
	SpriteRenderer Circle_S;

	public GameObject Ctrl;
	public Animation Cam;
	public Vector3[] Poses;
	public Sprite[] Circles;
	int Moment;

	float Circle_Speed = 1f;
	float[] Scores;

	void Start()
	{
		anim_S = GetComponent<Animation>()["Circle"];
		Circle_S = transform.GetChild(0).GetComponent<SpriteRenderer>();
		Scores = new float[3];

	}

	void Update ()
	{
		if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
		{
			TouchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			hit = Physics2D.Raycast(TouchPos, Vector2.zero);
			
			// Counts only taps that land on this circle's own collider while it runs.
			if(hit.collider != null && (hit.collider).name == name && anim_S.speed > 0)
			{
				
				anim_S.speed = 0;
				if(Moment == 0){Cam.Play();}
				// The score is closeness of the child's x scale to 1; for example, a scale of 0.8
				// or 1.2 gives 0.8, and a scale of exactly 1 gives 1.
				Scores[Moment] = 1 - Mathf.Abs(Circle_S.gameObject.transform.localScale.x-1);
				print (Scores[Moment]);
				Moment++;
				if (Moment == 3)
				{
					// Only the third round's score decides the result, and it must exceed 0.5.
					if(Scores[2] > 0.5f)
					{
						Ctrl.SendMessage("Win");
					}
					else
					{
						Ctrl.SendMessage("Lose");
					}
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	public void Action (int ind)
	{
		transform.position = Poses[ind];
		Circle_S.sprite = Circles[ind];
		anim_S.time = 0;
		// The speed rises before it is applied, so the first Action runs at speed 2.
		Circle_Speed ++;
		anim_S.speed = Circle_Speed;
	}

	void C_Fail()
	{
		if(Moment == 0){Cam.Play();}
		else if (Moment == 2){Ctrl.SendMessage("Lose");}
		anim_S.speed = 0;
		Scores[Moment] = 0;
		Moment++;
	}
}
