/*
 * Runs one race between the player and a bot. After a two-second pause and a ready animation it
 * starts both runners and three spawner coroutines that place clouds, houses and obstacles at x =
 * 9. Update counts game time, and once GameTime has passed it stops spawning and places a finish
 * line. From then on it checks each frame which runner passes the line first. Throughout the race
 * the runner who is behind holds the flower, and when someone crosses, the bot is stopped and
 * every SpriteScroller is marked finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NaEmdadiController : MonoBehaviour
{
    public Transform SpawnPointLeft;
    public Transform SpawnPointRight;
    public GameObject Ground;
    public GameObject Mountain;
    public GameObject Cloud;
    public GameObject FLine;
    public GameObject[] Houses;
    public GameObject[] Obstacles;
    public GameObject player;
    public GameObject bot;
    public GameObject readyText;
    public GameObject winStatus;
    public float GameTime = 45;

    private float timer;
    private bool finished;
    private bool crossedFline;
    /// <summary>
    /// A cloud spawn waits one of these three pauses, chosen at random: 2, 3 or 4.5 seconds. wfs3
    /// alone also paces houses and obstacles.
    /// </summary>
    private WaitForSeconds wfs1 = new WaitForSeconds(2f);
    private WaitForSeconds wfs2 = new WaitForSeconds(3f);
    private WaitForSeconds wfs3 = new WaitForSeconds(4.5f);
    private bool generate = true;
    private int readyAnimHash = Animator.StringToHash("Base Layer.ready");
    private WaitForSeconds[] wfss;

    // Start is called before the first frame update
    void Start()
    {
        wfss = new []{wfs1, wfs2, wfs3};
        StartCoroutine(StartRace());
    }

    IEnumerator StartRace()
    {
        yield return new WaitForSeconds(2f);
        readyText.GetComponent<Animator>().SetTrigger("ready");
        // The first loop waits for the animator to enter the ready state and the second waits for
        // it to leave, so the runners start only after the whole animation has played.
        while (!readyText.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ready"))
        {
            Debug.Log("yea");
            yield return null;
        }

        while (readyText.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ready"))
        {
            Debug.Log("yea");
            yield return null;
        }
        
        bot.GetComponentInParent<NaEmdadi_bot>().StartMoving();
        player.GetComponentInParent<NaEmdadi_player>().StartMoving();
        StartCoroutine(CloudGenerator());
        StartCoroutine(HouseGenerator());
        StartCoroutine(ObstacleGenerator());
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if (timer > GameTime && !finished)
        {
            finished = true;
            // Clearing generate ends each spawner loop once its current pause is over.
            generate = false;
            Debug.Log("finished");
            // FLine is replaced by the spawned instance, so checkForWinner reads the live line's
            // x. The finished flag keeps this branch to a single spawn.
            FLine = Instantiate(FLine, new Vector3(9, -3.5f, -4), Quaternion.identity);
        }

        flowerChange();
        if (finished)
        {
            checkForWinner();
        }

        if (crossedFline)
        {
            bot.GetComponentInParent<NaEmdadi_bot>().Stop();
            var scrollers = FindObjectsOfType<SpriteScroller>();

            foreach (var scroller in scrollers)
            {
                scroller.finished = true;
            }
        }
    }

    private void FixedUpdate()
    {
        
    }

    /// <summary>
    /// The runner with the smaller x, the one behind, shows the flower. At equal x neither branch
    /// runs and both flowers stay as they were.
    /// </summary>
    void flowerChange()
    {
        if (player.transform.position.x > bot.transform.position.x)
        {
            player.GetComponentInParent<NaEmdadi_player>().clearFlower();
            bot.GetComponentInParent<NaEmdadi_bot>().hasFlower();
        }
        else if (player.transform.position.x < bot.transform.position.x)
        {
            player.GetComponentInParent<NaEmdadi_player>().hasFlower();
            bot.GetComponentInParent<NaEmdadi_bot>().clearFlower();
        }
    }

    void checkForWinner()
    {
        if(FLine == null)
            return;
        // The player is tested first, so if both runners are past the line in the same frame the
        // player wins. crossedFline then freezes the result.
        if (!crossedFline)
        {
            if (player.transform.position.x > FLine.transform.position.x)
            {
                crossedFline = true;
                winStatus.GetComponent<Text>().text = "you won!";
            }
            else if (bot.transform.position.x > FLine.transform.position.x)
            {
                winStatus.GetComponent<Text>().text = "you Lost!";
                crossedFline = true;
            }
        }
    }

    IEnumerator CloudGenerator()
    {
        while (generate)
        {
            // The int overload of Random.Range(2, 4) places a cloud at a height of 2 or 3.
            Instantiate(Cloud, new Vector3(9, Random.Range(2, 4), -2), Quaternion.identity);
            yield return wfss[Random.Range(0, 3)];
        }
    }

    IEnumerator HouseGenerator()
    {
        while (generate)
        {
            // The int overload of Random.Range excludes 7, so Houses needs at least seven prefabs,
            // at indexes 0 to 6.
            Instantiate(Houses[Random.Range(0, 7)], new Vector3(9, Random.Range(-1.8f, -0.5f), -3f), Quaternion.identity);
            yield return wfs3;
        }
    }

    IEnumerator ObstacleGenerator()
    {
        var rand = 0;
        while (generate)
        {
            // Each of 0, 1 and 2 picks one obstacle prefab, so Obstacles needs three entries. The
            // first goes at y -3.4, z -6 and the other two at y -3.75, z -4.
            rand = Random.Range(0, 3);
            if (rand == 0)
            {
                Instantiate(Obstacles[0], new Vector3(9, -3.4f, -6f), Quaternion.identity);
            }
            else if (rand == 1)
            {
                Instantiate(Obstacles[1], new Vector3(9, -3.75f, -4f), Quaternion.identity);
            }
            else if (rand == 2)
            {
                Instantiate(Obstacles[2], new Vector3(9, -3.75f, -4f), Quaternion.identity);
            }
            yield return wfs3;
        }
    }

    IEnumerator FinishLine()
    {
        yield return null;
    }

    public void SpawnGround()
    {
        Instantiate(Ground, SpawnPointLeft.position, Quaternion.identity);
    }
    
    public void SpawnMountain()
    {
        // Random.Range(-1, 1) uses the int overload, so a mountain's height is -1 or 0.
        Instantiate(Mountain, new Vector3(SpawnPointLeft.position.x, Random.Range(-1,1), 0), Quaternion.identity);
    }

    public void restart()
    {
        SceneManager.LoadScene("DoNaEmdadi");
    }
}
