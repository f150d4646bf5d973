/*
 * Each time the object is enabled, it writes a random value from -0.3 to 0.3 into the z component
 * of its rotation quaternion, a raw component and not an angle.
 */
using UnityEngine;

public class randomRotationRisk : MonoBehaviour
{
    private void OnEnable() {
        transform.rotation = new Quaternion (transform.rotation.x, transform.rotation.y, Random.Range(-0.3f, 0.3f), transform.rotation.w);    
    }

}
