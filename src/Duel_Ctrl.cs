/*
 * Runs a turn-based duel between two animated fighters. It equips the player skeleton's slots from
 * Duel_init, plays run and clash animations, applies damage chosen from the two selections held by
 * manager, and finally scores the match. Control passes from Start_Fight to DO_Fight, which shows
 * the clash with Fight_Show, waits until both animators report ready through P1_ready and
 * P2_ready, then calls Fight_Calc. Fight_Calc schedules NextTurn, which either reopens selection
 * on manager or calls EndGame. Duel_UI reaches init_Fight and Play_Sound by SendMessage, so
 * renaming them breaks those calls.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Spine;

public class Duel_Ctrl : MonoBehaviour
{
    #region variables
    /// <summary>
    /// Card indices picked by player 1, filled in order by Duel_UI.SelectKard; at least three
    /// entries are needed.
    /// </summary>
    [Header("Items")]
    public int[] P1_Item;
    public int[] P2_Item;

    /// <summary>
    /// Item_ind counts cards picked so far, from 0 to 3, and is also the next free slot in P1_Item.
    /// </summary>
    [Header("variables")]
    public int Item_ind;
    public int Fight_Num;
    public int Turn_Num;

    /// <summary>
    /// Health for each player. It starts at 100 in Start, and Fight_Calc clamps it at 0, which
    /// EndGame relies on.
    /// </summary>
    public int P1_H;
    public int P2_H;
    /// <summary>
    /// Damage table read by Fight_Calc at indices 0 to 2, so it needs at least three entries.
    /// </summary>
    public int[] WD;

    [Header("Refrences")]
    public Animator P1_Anim;
    public Animator P2_Anim;
    /// <summary>
    /// Cleared by Fight_Show and set to true by the Anim state behaviours; DO_Fight waits for both.
    /// </summary>
    public bool P1_ready;
    public bool P2_ready;
    public Text P1_Joon;
    public Text P2_Joon;
    public Transform Panel1;
    public Transform Panel2;
    public Transform Btns;
    public Transform Res;
    public GameObject Panel_2;

    public Animation Items_Anim;
    public Animation JoonML;
    public Animation JoonMR;
    public Sprite[] Items_SPs;
    public SpriteRenderer ItemL;
    public SpriteRenderer ItemR;

    public Material[] Items;

    public AudioClip Horn;
    public AudioClip Tashviq;

    /// <summary>
    /// Supplies currentSelect1 and currentSelect2 for each clash, plus the turn counter and
    /// selection flags that NextTurn resets.
    /// </summary>
    public duel manager;

    private Slot Separ;
    private Slot Neyze;
    private Slot Zereh;
    private Slot Sholder;

    private SkeletonAnimator SK_A;

    private TextMesh TXTjoonL;
    private TextMesh TXTjoonR;
    /// <summary>
    /// Shared counter: DO_Fight passes its value to Fight_Show and Fight_Calc, and NextTurnReset
    /// reuses it as a loop index, leaving it at 3.
    /// </summary>
    private int i;
    AudioSource AudioS;

    /// <summary>
    /// Health bars shift 2 units per point of damage in Fight_Calc.
    /// </summary>
    public Transform bar1;
    public Transform bar2;
#endregion

    // Start a fight
    void Start()
    {

        // PL_Num is forced to 1, so the skeleton is taken from child 1 of this object.
        Duel_init.PL_Num = 1;

        // Both flags must start false, otherwise DO_Fight's wait could pass before any clash
        // animation runs.
        P1_ready = false;
        P2_ready = false;

        P1_H = 100;
        P2_H = 100;

        Item_ind = 0;

        AudioS = GetComponent<AudioSource>();

        TXTjoonL = JoonML.gameObject.transform.GetChild(0).GetComponent<TextMesh>();
        TXTjoonR = JoonMR.gameObject.transform.GetChild(0).GetComponent<TextMesh>();

        SK_A = transform.GetChild(Duel_init.PL_Num).GetChild(0).GetComponent<SkeletonAnimator>();

        Separ = SK_A.Skeleton.FindSlot("separ");
        Neyze = SK_A.Skeleton.FindSlot("nize");
        Zereh = SK_A.Skeleton.FindSlot("zereh");
        Sholder = SK_A.Skeleton.FindSlot("sholder");

        // A slot's material is replaced only when its Duel_init flag is set, using that item's
        // index into Items.
        if (Duel_init.F_Separ)
        {
            SK_A.CustomSlotMaterials[Separ] = Items[Duel_init.Separ];
        }
        if (Duel_init.F_Neyze)
        {
            SK_A.CustomSlotMaterials[Neyze] = Items[Duel_init.Neyze];
        }
        if (Duel_init.F_Zereh)
        {
            // The zereh item is applied to both the zereh and sholder slots.
            SK_A.CustomSlotMaterials[Zereh] = Items[Duel_init.Zereh];
            SK_A.CustomSlotMaterials[Sholder] = Items[Duel_init.Zereh];
        }
    }
    void Update()
    {
        

    }
    void StartRunAnim()
    {
        P1_Anim.SetBool("Run", true);
        P2_Anim.SetBool("Run", true);
    }

    #region Fight
    void Start_Fight()
    {
        P1_Anim.SetBool("Run", false);
        P2_Anim.SetBool("Run", false);
        StartCoroutine(DO_Fight());
    }
    IEnumerator DO_Fight()
    {
        // The 2-second pause comes before the clash triggers fire.
        yield return new WaitForSeconds(2f);
        Fight_Show(i);
        // Resumes only once both animators have entered their ready states; if either never does,
        // Fight_Calc is never reached.
        yield return new WaitUntil(() => P1_ready && P2_ready);
        Fight_Calc(i);
    }
    void init_Fight()
    {
        GetComponent<Animation>().Play("Cam_Duel");
        P1_Anim.SetBool("Run", true);
        P2_Anim.SetBool("Run", true);
        AudioS.PlayOneShot(Horn);
        Panel_2.SetActive(true);
    }
    void Fight_Show(int Ind)
    {
        // Clearing both flags before triggering ensures readiness from an earlier clash isn't
        // counted.
        P1_ready = false;
        P2_ready = false;
        string p1Trigger = string.Empty;
        string p2Trigger = string.Empty;
        // The two selections are joined into a key; for example, selections 0 and 2 give "02". If
        // the key matches no case, both triggers stay empty.
        string choice = string.Empty + manager.currentSelect1 + manager.currentSelect2;
        Debug.Log(choice);
        switch (choice)
        {
            case "00":
                p1Trigger = "Neyz_Neyz";
                p2Trigger = "Neyz_Neyz";
                //winner is nobody
                break;
            case "01":
                p1Trigger = "Neyz_Dmg";
                p2Trigger = "Separ_Def";
                //player 2 winner
                break;
            case "02":
                p1Trigger = "Neyz_Def";
                p2Trigger = "Mag_Dmg";
                //player 1 winner
                break;
            case "10":
                p1Trigger = "Separ_Def";
                p2Trigger = "Neyz_Dmg";
                //player 1 winner
                break;
            case "11":
                p1Trigger = "Separ_Separ";
                p2Trigger = "Separ_Separ";
                //winner is nobody
                break;
            case "12":
                p1Trigger = "Separ_Dmg";
                p2Trigger = "Mag_Def";
                //player 2 winner
                break;
            case "20":
                p1Trigger = "Mag_Dmg";
                p2Trigger = "Neyz_Def";
                //player 2 winner
                break;
            case "21":
                p1Trigger = "Mag_Def";
                p2Trigger = "Separ_Dmg";
                //player 1 winner
                break;
            case "22":
                p1Trigger = "Mag_Mag";
                p2Trigger = "Mag_Mag";
                //winner is nobody
                break;
        }
        P1_Anim.SetTrigger(p1Trigger);
        P2_Anim.SetTrigger(p2Trigger);
    }
    void Fight_Calc(int Ind)
    {
        // Uses the same key as Fight_Show, so the damage matches the clash shown. For example,
        // with "01" and WD[1] = 20, P1_H drops from 100 to 80 and bar1 moves 40 units left.
        switch (string.Empty + manager.currentSelect1 + manager.currentSelect2)
        {
            // Equal picks 0 and 0 hurt both players by WD[0]; picks 11 and 22 change nothing.
            case "00":
                P1_H -= WD[0];
                P2_H -= WD[0];
                bar1.Translate(Vector2.left * WD[0] * 2);
                bar2.Translate(Vector2.right * WD[0] * 2);
                TXTjoonL.text = "-" + WD[0];
                JoonML.Play();
                TXTjoonR.text = "-" + WD[0];
                JoonMR.Play();
                break;
            case "01":
                P1_H -= WD[1];
                bar1.Translate(Vector2.left * WD[1] * 2);
                // Damage taken by player 1 is shown on the right-hand popup (TXTjoonR), and damage
                // to player 2 on the left.
                TXTjoonR.text = "-" + WD[1];
                JoonMR.Play();
                break;
            case "02":
                P2_H -= WD[0];
                bar2.Translate(Vector2.right * WD[0] * 2);
                TXTjoonL.text = "-" + WD[0];
                JoonML.Play();
                break;
            case "10":
                P2_H -= WD[1];
                bar2.Translate(Vector2.right * WD[1] * 2);
                TXTjoonL.text = "-" + WD[1];
                JoonML.Play();
                break;
            case "11":
                break;
            case "12":
                P1_H -= WD[2];
                bar1.Translate(Vector2.left * WD[2] * 2);
                TXTjoonR.text = "-" + WD[2];
                JoonMR.Play();
                break;
            case "20":
                P1_H -= WD[0];
                bar1.Translate(Vector2.left * WD[0] * 2);
                TXTjoonR.text = "-" + WD[0];
                JoonMR.Play();
                break;
            case "21":
                P2_H -= WD[2];
                bar2.Translate(Vector2.right * WD[2] * 2);
                TXTjoonL.text = "-" + WD[2];
                JoonML.Play();
                break;
            case "22":
                break;

        }
        // Health is clamped so it never shows below zero; for example, 10 minus 30 becomes 0
        // rather than -20.
        if (P1_H < 0) { P1_H = 0; }
        if (P2_H < 0) { P2_H = 0; }

        P1_Joon.text = P1_H.ToString();
        P2_Joon.text = P2_H.ToString();

        // Each clash ends by scheduling the next turn, so the turn loop continues through
        // NextTurn.
        StartCoroutine(NextTurn());
    }
    IEnumerator NextTurn()
    {
        yield return new WaitForSeconds(2);
        // Turns continue while currentTurn is below 2; otherwise the match ends.
        if (manager.currentTurn < 2)
        {
            manager.currentTurn++;
            manager.canSelect = true;
            manager.inputCount = 0;
            // Puts children 0 to 2 back at fixed positions and resets the main camera zoom to 10
            // before the next selection.
            transform.GetChild(0).position = new Vector3(0, 0, -10);
            transform.GetChild(1).position = new Vector3(14.48f, -5.67f, -10);
            transform.GetChild(2).position = new Vector3(-14.48f, -5.67f, -10);
            Camera.main.orthographicSize = 10f;
        }
        else
        {
            EndGame();
        }
    }
    void NextTurnReset()
    {
        Item_ind = 0;
        Panel_2.SetActive(false);
        Btns.gameObject.SetActive(true);

        // Clears the three P1_Item entries and hides Panel1 children 3 to 8 and Panel2 children 6
        // to 8.
        for (i = 0; i < 3; i++)
        {
            P1_Item[i] = 0;
            Panel1.GetChild(i + 3).gameObject.SetActive(false);
            Panel1.GetChild(i + 6).gameObject.SetActive(false);
            Panel2.GetChild(i + 6).gameObject.SetActive(false);
        }

        transform.GetChild(0).position = new Vector3(0, 0, -10);
        transform.GetChild(1).position = new Vector3(14.48f, -5.67f, -10);
        transform.GetChild(2).position = new Vector3(-14.48f, -5.67f, -10);
        Camera.main.orthographicSize = 10f;

        // Turn_Num only counts resets here; nothing else in this class reads it.
        Turn_Num++;
    }
    #endregion
    #region End
    void EndGame()
    {

        // Scoring: a tie gives 0 to both. The winner gets 4 if still at 100 with the loser at 0,
        // and 3 otherwise. The loser gets 1 only when both are above 0 and the winner is below
        // 100. For example, 60 against 20 scores 3 to 1.
        if (P1_H == P2_H)
        {
            StaticVars.Score1 = 0;
            StaticVars.Score2 = 0;
        }
        else if (P1_H > P2_H)
        {
            P1_Anim.SetTrigger("Win");
            if (P1_H == 100)
            {
                if (P2_H == 0)
                {
                    // The Lose trigger fires only when the loser's health has reached exactly 0.
                    P2_Anim.SetTrigger("Lose");
                    StaticVars.Score1 = 4;
                    StaticVars.Score2 = 0;
                }
                else if (P2_H > 0)
                {
                    StaticVars.Score1 = 3;
                    StaticVars.Score2 = 0;
                }
            }

            else if (P1_H < 100)
            {
                if (P2_H == 0)
                {
                    P2_Anim.SetTrigger("Lose");
                    StaticVars.Score1 = 3;
                    StaticVars.Score2 = 0;
                }
                else if (P2_H > 0)
                {
                    StaticVars.Score1 = 3;
                    StaticVars.Score2 = 1;
                }
            }
            // Shows the result children that correspond to a player 1 win.
            Res.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
            Res.transform.GetChild(1).GetChild(1).gameObject.SetActive(true);
            AudioS.PlayOneShot(Tashviq);
        }
        else if (P1_H < P2_H)
        {
            P2_Anim.SetTrigger("Win");
            if (P2_H == 100)
            {
                if (P1_H == 0)
                {
                    P1_Anim.SetTrigger("Lose");
                    StaticVars.Score1 = 0;
                    StaticVars.Score2 = 4;
                }
                else if (P1_H > 0)
                {
                    StaticVars.Score1 = 0;
                    StaticVars.Score2 = 3;
                }
            }
            else if (P2_H < 100)
            {
                if (P1_H == 0)
                {
                    P1_Anim.SetTrigger("Lose");
                    StaticVars.Score1 = 0;
                    StaticVars.Score2 = 3;
                }
                else if (P1_H > 0)
                {
                    StaticVars.Score1 = 1;
                    StaticVars.Score2 = 3;
                }
            }
            Res.transform.GetChild(0).GetChild(1).gameObject.SetActive(true);
            Res.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
            AudioS.PlayOneShot(Tashviq);
        }

        // The result panel opens even on a tie, though a tie shows no winner children and plays no
        // sound.
        Res.gameObject.SetActive(true);
        // Only Score1 is added to the stored Score preference, so a tie or a player 2 win adds at
        // most 1.
        PlayerPrefs.SetInt("Score", StaticVars.Score1 + PlayerPrefs.GetInt("Score"));
    }
    #endregion
    /// <summary>
    /// Target of Duel_UI's SendMessage for button clicks.
    /// </summary>
    void Play_Sound(AudioClip AC)
    { AudioS.PlayOneShot(AC); }
}
