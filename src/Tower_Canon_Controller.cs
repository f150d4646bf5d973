/*
 * Runs one catapult turn with touch: aim by dragging, release to fire, then hand over when the
 * chicken lands. When a touch begins, a preview body under the arm is reset, and a raycast picks
 * the touched "Morgh". While dragging, the base turns with vertical motion and the arm with
 * horizontal motion, each held near 270 to 360 degrees. On release, the arm angle sets the
 * strength and the base angle sets the direction of an impulse, and the arm then springs back.
 * While aiming, the preview is relaunched every 30 frames so it shows the path. ChangeTurn rebinds
 * base, arm and preview to the other tower.
 */
using UnityEngine;

public class Tower_Canon_Controller : MonoBehaviour
{
    public Transform M1, M2;
    public GameObject Morgh;

    public bool debug;
    private bool Part, Touched;
    private float Morgh_Sc, Rot, DY, DX, force;


    public Rigidbody2D MorQ_Rigid;
    public Animator Anim1;
    public Animator Anim2;

    public AudioClip S_Manjeneq;


    private Transform Neshane;
    private Vector3 TouchPos;
    private RaycastHit2D hit;
    /// <summary>
    /// This is the resting angle for base and arm. It lies inside the 270 to 360 range the drag
    /// clamp keeps.
    /// </summary>
    private Vector3 Def_Rot = new Vector3(0, 0, 318);

    private Transform M_Part, M_Base;

	private Rigidbody2D MorQ_Neshan_Rigid;
	private SpriteRenderer MorQ_Neshan_SP;
	private AudioSource AudioS;

	/// <summary>
	/// The timer counts frames, not seconds, so the preview's cycle speed depends on the frame
	/// rate.
	/// </summary>
	private int timer;
	private float Alpha = 1.0f;
	/// <summary>
	/// Touch deltas in pixels are divided by this value, so a 10-pixel drag turns 5 degrees.
	/// </summary>
	private float Zarib_Delta = 2.0f;
	private bool morqak;

	private Vector2 startPos;
	private Vector2 endPos;
	
    // Start is called before the first frame update
    void Start()
    {
        StaticVars.Score1 = 0;
        StaticVars.Score2 = 0;
        // Child order matters: child 1 of a tower is its base and child 2 is its arm. Start binds
        // tower M1.
        M_Base = M1.GetChild(1);
        M_Part = M1.GetChild(2);
        AudioS = GetComponent<AudioSource>();
        // The preview's rigidbody and sprite sit on child 0 of the arm's child 0.
        Neshane = M_Part.GetChild(0);
        MorQ_Neshan_Rigid = Neshane.GetChild(0).GetComponent<Rigidbody2D>();
		MorQ_Neshan_SP = Neshane.GetChild(0).GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.touches[0].phase == TouchPhase.Began)
            {
				// Every new touch resets the preview and starts its loop, even one that misses
				// Morgh. morqak stays true until a release that follows a touch on Morgh.
				Alpha = 1f;
				MorQ_Neshan_SP.color = Color.white;
				MorQ_Neshan_Rigid.gameObject.transform.localPosition = new Vector3(0,0);
				MorQ_Neshan_Rigid.velocity = new Vector2(0,0);
				MorQ_Neshan_Rigid.isKinematic = false;
				Neshane.gameObject.SetActive(true);
				timer = 0;
				morqak = true;
				TouchPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                // A raycast with a zero direction only finds colliders under the touch point.
                hit = Physics2D.Raycast(TouchPos, Vector2.zero);
                if (hit.collider != null && hit.collider.name == "Morgh")
                {
                    MorQ_Rigid = hit.collider.GetComponent<Rigidbody2D>();
                    Touched = true;
                }
            }
            else if (Input.touches[0].phase == TouchPhase.Moved && Touched)
            {
                DY = Input.touches[0].deltaPosition.y / Zarib_Delta;
                // eulerAngles.z is read in the range 0 to 360. At 270 or more the base turns
                // freely. A wrap past 360 into the 0 to 90 range snaps it to 359.9, and a drop
                // into the 180 to 270 range snaps it to 270. The correction happens on the next
                // Moved frame. For example, at 355 a +8 step reads as 3 and is then set to 359.9.
                if(M_Base.localRotation.eulerAngles.z>=270)
                {
                    M_Base.localRotation *= Quaternion.Euler(0, 0, DY);
                }
                else if ((M_Base.localRotation.eulerAngles.z >= 0 && M_Base.localRotation.eulerAngles.z < 90) || M_Base.localRotation.eulerAngles.z < 0)
                {
                    M_Base.localRotation = Quaternion.Euler(0, 0, 360-0.1f);
                }
                else if (M_Base.localRotation.eulerAngles.z < 270)
                {
                    if(M_Base.localRotation.eulerAngles.z > 180)
                    {
                        M_Base.localRotation = Quaternion.Euler(0, 0, 270);
                    }
                }

                // DX is negated for player two, so the mirrored tower's arm follows the drag the
                // same way on screen.
                if (StaticVars.Player1)
                {
                    DX = Input.touches[0].deltaPosition.x / Zarib_Delta;
                }
                else
                {
                    DX = -Input.touches[0].deltaPosition.x / Zarib_Delta;
                }

                if (M_Part.localRotation.eulerAngles.z >= 270)
                {
                    M_Part.localRotation *= Quaternion.Euler( 0,0,-DX);
                }
                else if ((M_Part.localRotation.eulerAngles.z >= 0 && M_Part.localRotation.eulerAngles.z < 90) || M_Part.localRotation.eulerAngles.z < 0)
                {
                    M_Part.localRotation = Quaternion.Euler(0, 0, 360 - 0.1f);
                }
                else if (M_Part.localRotation.eulerAngles.z < 270)
                {
                    if (M_Part.localRotation.eulerAngles.z > 180)
                    {
                        M_Part.localRotation = Quaternion.Euler(0, 0, 270);
                    }
                }
            }
            else if (Input.touches[0].phase == TouchPhase.Ended && Touched)
            {

                Neshane.gameObject.SetActive(false);

                // The strength grows as the arm nears 270: 270 gives 90 and then 25, 318 gives 42
                // and then about 11.7, and 359.9 gives about 0.03. The factor 5/18 maps 90 to 25.
                force = 90 - Mathf.Abs(M_Part.localRotation.eulerAngles.z - 270);
                force = force * 5 / 18;
                MorQ_Rigid.isKinematic = false;
                if (StaticVars.Player1)
                {
                    
                    // The direction is the base angle minus 180. A base at 318 gives 138 degrees,
                    // which is up and to the left. Player two negates x, which gives up and to the
                    // right.
                    MorQ_Rigid.AddForce(new Vector2(Mathf.Cos((M_Base.localRotation.eulerAngles.z - 180) * Mathf.Deg2Rad) * force, Mathf.Sin((M_Base.localRotation.eulerAngles.z - 180) * Mathf.Deg2Rad) * force), ForceMode2D.Impulse);
                    Anim1.SetTrigger("fight");
                }
                else
                {
                    MorQ_Rigid.AddForce(new Vector2(Mathf.Cos((M_Base.localRotation.eulerAngles.z - 180) * Mathf.Deg2Rad) * -force, Mathf.Sin((M_Base.localRotation.eulerAngles.z - 180) * Mathf.Deg2Rad) * force), ForceMode2D.Impulse);
                    Anim2.SetTrigger("fight");
                }
                AudioS.PlayOneShot(S_Manjeneq);
                // Unparenting lets the body fly in world space instead of following the arm's
                // spring-back.
                MorQ_Rigid.gameObject.transform.SetParent(null);
                // The release angle is where the spring-back starts.
                Rot = M_Part.localRotation.eulerAngles.z;
                Touched = false;
                Part = true;
                MorQ_Neshan_Rigid.isKinematic = true;
				morqak = false;
            }
        }
        if (Part)
        {
            M_Part.localRotation = Quaternion.Euler(0, 0, Rot);
            // The arm moves 3 degrees per frame until it passes 359 and is then set to 359.9. From
            // 318 this takes about 14 frames.
            Rot = Rot + 3;
            if (Rot > 359)
            {
                M_Part.localRotation = Quaternion.Euler(0, 0, 360 - 0.1f);
                Part = false;
            }
        }
		
		if(morqak)
		{
			timer++;
			// From frame 21 the alpha drops by 0.1 per frame, so the lowest value seen is 0.1 at
			// frame 29. At frame 30 it reaches 0 and is reset to 1 in the same frame.
			if(timer>20)
			{
				Alpha -= 0.1f;
				MorQ_Neshan_SP.color = new Color(1f, 1f, 1f, Alpha);
			}
			if(timer==30)
			{
				timer=0;
				Alpha = 1f;
				MorQ_Neshan_SP.color = Color.white;
				MorQ_Neshan_Rigid.gameObject.transform.localPosition = new Vector3(0,0);
				MorQ_Neshan_Rigid.velocity = new Vector2(0,0);
				// This uses the same strength and direction formulas as the real launch, so the
				// preview follows the path the body would take from its point under the arm.
				force = 90 - Mathf.Abs(M_Part.localRotation.eulerAngles.z - 270);
				force = force * 5 / 18;
                if (StaticVars.Player1)
                {
                    
                    MorQ_Neshan_Rigid.AddForce(new Vector2(Mathf.Cos((M_Base.localRotation.eulerAngles.z - 180) * Mathf.Deg2Rad) * force, Mathf.Sin((M_Base.localRotation.eulerAngles.z - 180) * Mathf.Deg2Rad) * force), ForceMode2D.Impulse);
                }
                else
                {
                    MorQ_Neshan_Rigid.AddForce(new Vector2(Mathf.Cos((M_Base.localRotation.eulerAngles.z - 180) * Mathf.Deg2Rad) * -force, Mathf.Sin((M_Base.localRotation.eulerAngles.z - 180) * Mathf.Deg2Rad) * force), ForceMode2D.Impulse);
                }
			}
		}
    }

    /// <summary>
    /// Hands play to the other tower: stops the chicken, resets the tower's base and arm to 318,
    /// puts the chicken on its arm, and rebinds the preview that lives under that arm.
    /// </summary>
    public void ChangeTurn()
    {
        // The turn is flipped first, so the branch binds the tower of the player whose turn now
        // starts.
        StaticVars.Player1 = !StaticVars.Player1;
        MorQ_Rigid.isKinematic = true;
        // The velocity is cleared so the next launch starts from rest.
        MorQ_Rigid.velocity = new Vector2(0, 0);
        Morgh_Sc = Morgh.transform.localScale.y;
        if (StaticVars.Player1)
        {
            M_Base = M1.GetChild(1);
            M_Part = M1.GetChild(2);
            Morgh.transform.localScale = new Vector3(Morgh_Sc, Morgh_Sc, Morgh_Sc);
        }
        else
        {
            M_Base = M2.GetChild(1);
            M_Part = M2.GetChild(2);
            Morgh.transform.localScale = new Vector3(-Morgh_Sc, Morgh_Sc, Morgh_Sc); 
        }
        M_Base.localRotation = Quaternion.Euler(Def_Rot);
        M_Part.localRotation = Quaternion.Euler(Def_Rot);
        // Parenting to the arm makes Morgh follow the arm while aiming. MorQ_Pos is a position
        // relative to the arm.
        Morgh.transform.SetParent(M_Part);
        Morgh.transform.localPosition = StaticVars.MorQ_Pos;
        Morgh.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 44.751f));
        // Each arm owns its own preview, so the preview references are rebound to the new arm.
        Neshane = M_Part.GetChild(0);
        MorQ_Neshan_Rigid = Neshane.GetChild(0).GetComponent<Rigidbody2D>();
        MorQ_Neshan_SP = Neshane.GetChild(0).GetComponent<SpriteRenderer>();


    }

    /// <summary>
    /// Fires "win" on the winner's animator and "loose" on the other.
    /// </summary>
    void Win(bool P1)
    {
        if (P1)
        {
            Anim1.SetTrigger("win");
            Anim2.SetTrigger("loose");
        }
        else
        {
            Anim1.SetTrigger("loose");
            Anim2.SetTrigger("win");
        }
    }

    void play_sound(AudioClip AC)
    {
        AudioS.PlayOneShot(AC);
    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (coll.collider.name == "Morgh")
        {
            // coll.rigidbody is the other body, the chicken, which is frozen before control
            // passes.
            coll.rigidbody.isKinematic = true;
            ChangeTurn();
        }
    }

    void OnGUI()
    {
        if (debug)
        {
            GUI.color = Color.white;
            GUI.backgroundColor = Color.white;
            GUI.contentColor = Color.green;
            GUI.Box(new Rect(10, 10, Screen.width - 10, 50), "Debug:\n" + debuger.MSG);
        }
    }
}
