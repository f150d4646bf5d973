/*
 * A clickable board tile that, on mouse release during an online game, passes its position and
 * itself to the mini6 component on the scene object "manager"; the manager then calls EndMove with
 * turn 1 or 2. EndMove plays the "jumpon" animation and branches on type: 1 calls makeSoosi,
 * destroys the tile and ends the move with (0, 1); 0 ends it with the tile's row; 2 also grants
 * that player's reward. A tile named "bl0" also ends the game. Show hides the mesh behind a
 * spawned prefab for three seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class block : MonoBehaviour
{
    private mini6 manager;
    public int type;
    public GameObject losePrefab;
    bool done;
    public int row;
    public int id;

    public GameObject soosi;
    public GameObject rewardPrefab;
    private GameObject newSoosi;
    private GameObject newReward;
    void Start()
    {
        // Needs a scene object named exactly "manager" with a mini6 component; if none exists,
        // Find returns null and this line throws.
        manager = GameObject.Find("manager").GetComponent<mini6>();
    }
    void OnMouseDown()
    {
        if (!done && mini6.onlineGameStarted && !manager.selected)
        {

        }
    }
    void OnMouseUp()
    {
        // The move is sent only on release, only while the static online flag is set and the
        // manager has no selection pending.
        if (!done && mini6.onlineGameStarted && !manager.selected)
        {
            manager.SendPos(transform.position, gameObject);
        }
    }
    public void EndMove(int turn)
    {
        GetComponent<Animator>().CrossFade("jumpon", 0.0f);
        if (type == 1)
        {
            manager.makeSoosi(this.transform.position);
            // Destroy takes effect at the end of the frame, so the EndMove calls below still run.
            Destroy(gameObject);
            if (turn == 1)
            {
                manager.EndMove1(0, 1);
            }
            else
            {
                if (turn == 2)
                {
                    manager.EndMove2(0, 1);
                }
            }
        }
        else
        {
            if(type == 0)
            {
                if (turn == 1)
                {
                    manager.EndMove1(row, 0);
                }
                if (turn == 2)
                {
                    manager.EndMove2(row, 0);
                }
            }
            else if(type == 2)
            {
                if (turn == 1)
                {
                    manager.GetReward1();
                }
                if (turn == 2)
                {
                    manager.GetReward2();
                }
                if (turn == 1)
                {
                    manager.EndMove1(row, 0);
                }
                if (turn == 2)
                {
                    manager.EndMove2(row, 0);
                }
                // Resetting type to 0 after half a second makes a later EndMove on this tile take
                // the plain branch instead of granting the reward again.
                Invoke("RemoveReward", 0.5f);
            }
            
        }
        
        
        // Checked after every branch, including type 1 where the tile is already queued for
        // destruction.
        if (gameObject.name == "bl" + "0")
        {
            manager.EndGame();
            Debug.Log("END ROUND!");
        }
    }

    void RemoveReward()
    {
        type = 0;
    }

    void GetRow(int r)
    {
        row = r;
    }

    void GetName(string name)
    {
        gameObject.name = name;
    }

    void GetType(int t)
    {
        type = t;
    }
    void Show()
    {
        if (type == 1)
        {
            GetComponent<MeshRenderer>().enabled = false;
            newSoosi = Instantiate(soosi, transform.position, Quaternion.identity);
            StartCoroutine(EndShow());
        }
        else if (type == 2)
        {
            GetComponent<MeshRenderer>().enabled = false;
            newReward = Instantiate(rewardPrefab, transform.position, Quaternion.identity);
            StartCoroutine(EndShow());
        }
    }
    IEnumerator EndShow()
    {
        yield return new WaitForSeconds(3.0f);
        // Unity's bool check is false both when the field was never set and when its object is
        // already destroyed.
        if (newSoosi)
        {
            Destroy(newSoosi);
        }
        if (newReward)
        {
            Destroy(newReward);
        }
        GetComponent<MeshRenderer>().enabled = true;
    }
}
