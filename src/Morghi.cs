/*
 * When this object hits something tagged sabad, it scores the basket by a digit in the basket's
 * name and credits player 1 or 2. It then shows the points and a particle effect at the hit point,
 * and messages Ctrl to change turn and play a sound.
 */
using UnityEngine;

public class Morghi : MonoBehaviour
{
    public GameObject Ctrl;
    public GameObject Par;
    public GameObject Txt;
    public GameObject P1_S;
    public GameObject P2_S;
    public AudioClip QodQod;

    int ind; 
    int Score;


    void OnCollisionEnter2D(Collision2D coll)
    {

        if (coll.collider.tag == "sabad")
        {
            Ctrl.SendMessage("ChangeTurn");
            // The character at index 7 of the collider's name is the basket index; for example,
            // '4' gives 20 points to player 2. A shorter name or a non-digit throws, and an index
            // above 5 leaves Score at its previous value.
            ind = int.Parse((coll.collider).name.Substring(7, 1));
            if (ind == 0 || ind == 5) { Score = 30; }
            else if (ind == 1 || ind == 4) { Score = 20; }
            else if (ind == 2 || ind == 3) { Score = 10; }

            if (ind <= 2)
            {
                StaticVars.Score1 += Score;
                P1_S.GetComponent<TextMesh>().text = StaticVars.Score1.ToString();
            }
            else
            {
                StaticVars.Score2 += Score;
                P2_S.GetComponent<TextMesh>().text = StaticVars.Score2.ToString();
            }


            Txt.transform.position = coll.transform.position;
            Txt.transform.GetChild(0).GetComponent<TextMesh>().text = Score.ToString();
            Txt.transform.GetChild(0).GetComponent<Animation>().Play();
            Par.transform.position = coll.transform.position;
            Par.GetComponent<Animator>().SetTrigger("Par");
            Ctrl.SendMessage("play_sound", QodQod);
            
        }

    }
}
