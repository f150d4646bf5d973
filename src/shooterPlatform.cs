/*
 * Every delay seconds, it spawns a bulletPrefab copy at this position with no rotation and enables
 * its bulletPlatform. It loops by restarting the coroutine after each shot.
 */
using UnityEngine;
using System.Collections;

public class shooterPlatform : MonoBehaviour
{
    public GameObject bulletPrefab;
    public float delay;
    GameObject newBullet;

    void Start ()
    {
        StartCoroutine(Shoot());
    }
    IEnumerator Shoot()
    {
        yield return new WaitForSeconds(delay);
        newBullet = Instantiate(bulletPrefab,transform.position,Quaternion.identity);
        newBullet.GetComponent<bulletPlatform>().enabled = true;
        StartCoroutine(Shoot());
    }
}
