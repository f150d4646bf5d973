/*
 * Moves a falling piece toward y = -5 while spinning it, and destroys it once it drops below
 * -1.65. On that drop it scores a point for the player or the bot through PiazKhoriController.
 */
using UnityEngine;

public class Piaz : MonoBehaviour

{
    Vector3 nextPos;
    private PiazKhoriController piazKhoriController;

    // Start is called before the first frame update
    void Start()
    {
        nextPos = new Vector3(transform.position.x, -5, transform.position.z);
        piazKhoriController = FindObjectOfType<PiazKhoriController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (gameObject.transform.position.y < -1.65)
        {
            // Only pieces on the left half while the player may click count for the player; every
            // other piece, including left ones during a hit or blind, scores for the bot.
            if (gameObject.transform.position.x < 0 && piazKhoriController.player.canClick)
            {
                piazKhoriController.ScoreUp(true);
            }
            else
            {
                piazKhoriController.ScoreUp(false);
            }

            Destroy(gameObject);
        }

        // Lerp by deltaTime*2 covers a fixed share of the remaining distance each frame, so the
        // fall slows as it nears -5.
        transform.position = Vector3.Lerp(transform.position, nextPos, Time.deltaTime * 2f);
        transform.Rotate(0, 0, transform.rotation.z + 1);
    }
}
