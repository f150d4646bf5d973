using UnityEngine;
/// <summary>
/// Pinch zoom for the given camera; it acts only while exactly two fingers are down.
/// </summary>
public class PinchZoom : MonoBehaviour
{
    public Camera cam;
    public float perspectiveZoomSpeed = 0.00001f;        // The rate of change of the field of view in perspective mode.
    public float orthoZoomSpeed = 0.00001f;        // The rate of change of the orthographic size in orthographic mode.

    void Update()
    {
        // If there are two touches on the device...
        if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // If the camera is orthographic...
            if (cam.orthographic)
            {
                // ... change the orthographic size based on the change in distance between the touches.
                cam.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;
                // Keep the orthographic size between 2 and 5.
                if (cam.orthographicSize > 5)
                {
                    // The 2 to 5 range is enforced after the change, so one large pinch cannot
                    // leave it.
                    cam.orthographicSize = 5;
                }
                if (cam.orthographicSize < 2)
                {
                    cam.orthographicSize = 2;
                }
            }
            else
            {
                // Otherwise change the field of view based on the change in distance between the touches.
                cam.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

                // Clamp the field of view to make sure it's between 0 and 180.
                cam.fieldOfView = Mathf.Clamp(cam.fieldOfView, 0.1f, 179.9f);
            }
        }
    }
}
