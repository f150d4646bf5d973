/*
 * Launches a physics body with a fixed impulse when a touch begins or the Q key is pressed, with
 * the sideways direction chosen by the shared StaticVars.Player1 flag. Start resets the shared
 * turn and scores. Update pushes left and up for player one or right and up for player two, fires
 * that side's "clap" trigger and plays the launch sound. When a collider named "Morgh" hits this
 * object, OnCollisionEnter2D freezes it and calls ChangeTurn. ChangeTurn flips the turn and
 * mirrors and repositions Morgh for the new side.
 */
using UnityEngine;

public class MorQ_Controller : MonoBehaviour
{
    private Vector3 TouchPos;
    private RaycastHit2D hit;

    public bool debug;
    private bool Touched;

    private float Morgh_Sc, DY, DX, force;


    public Rigidbody2D MorQ_Rigid;
    public Animator Anim1;
    public Animator Anim2;

    public GameObject Morgh;

    public AudioClip S_Morq;
    AudioSource AudioS;



    // Start is called before the first frame update
    void Start()
    {
        // StaticVars is static and keeps its values across scene loads, so each load of this scene
        // resets the turn to player one and zeroes both scores.
        StaticVars.Player1 = true;
        StaticVars.Score1 = 0;
        StaticVars.Score2 = 0;
        // Needs an AudioSource on this same GameObject; without one, AudioS stays null and the
        // PlayOneShot calls below fail.
        AudioS = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.touchCount > 0)
        {
            // Only the first touch counts, and only in its Began phase, so a held finger launches
            // once rather than every frame.
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                // A kinematic body ignores AddForce, so it is made non-kinematic before the
                // impulse.
                MorQ_Rigid.isKinematic = false;
                if (StaticVars.Player1)
                {
                    MorQ_Rigid.AddForce(new Vector2(-1, 7), ForceMode2D.Impulse);
                    Anim1.SetTrigger("clap");
                }
                else
                {
                    MorQ_Rigid.AddForce(new Vector2(1, 7), ForceMode2D.Impulse);
                    Anim2.SetTrigger("clap");
                }
                AudioS.PlayOneShot(S_Morq);
            }

        }
        // This repeats the touch branch exactly, so a change to one launch path should be copied
        // to the other.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            MorQ_Rigid.isKinematic = false;
            if (StaticVars.Player1)
            {
                MorQ_Rigid.AddForce(new Vector2(-1, 7), ForceMode2D.Impulse);
                Anim1.SetTrigger("clap");
            }
            else
            {
                MorQ_Rigid.AddForce(new Vector2(1, 7), ForceMode2D.Impulse);
                Anim2.SetTrigger("clap");
            }
            AudioS.PlayOneShot(S_Morq);
        }
    }

    public void ChangeTurn()
    {
        // The turn is flipped first, so the branch below places Morgh for the player whose turn
        // now starts.
        StaticVars.Player1 = !StaticVars.Player1;
        MorQ_Rigid.isKinematic = true;
        MorQ_Rigid.bodyType = RigidbodyType2D.Static;
        // The y scale is read because only x is ever negated. For example, (s,s,s) becomes
        // (-s,s,s) and then back to (s,s,s), and the sign never compounds.
        Morgh_Sc = Morgh.transform.localScale.y;
        if (StaticVars.Player1)
        {
            Morgh.transform.localScale = new Vector3(Morgh_Sc, Morgh_Sc, Morgh_Sc);
            Morgh.transform.localPosition = StaticVars.MorQ_Par_P1;
        }
        else
        {
            Morgh.transform.localScale = new Vector3(-Morgh_Sc, Morgh_Sc, Morgh_Sc);
            Morgh.transform.localPosition = StaticVars.MorQ_Par_P2;
        }
        Morgh.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 2.193f));

    }

    private void OnCollisionEnter2D(Collision2D coll)
    {
        // Only a collider named exactly "Morgh" ends the turn; any other collision is ignored.
        if (coll.collider.name == "Morgh")
        {
            Debug.Log("Collision2D");
            coll.rigidbody.isKinematic = true;
            ChangeTurn();
        }
    }


    void play_sound(AudioClip AC)
    {
        AudioS.PlayOneShot(AC);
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
