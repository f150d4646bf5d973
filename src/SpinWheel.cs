using UnityEngine;

/// <summary>
/// The map's spin wheel. ZoomIn moves the camera onto the wheel, ExitZoom brings it back;
/// isZoom tells the map whether the camera is on the wheel.
/// </summary>
public class SpinWheel : MonoBehaviour
{
    public static bool isZoom;
    public float zoomSize = 3;

    Vector3 cameraPosition;
    float cameraSize;

    public void ZoomIn()
    {
        Camera cam = Camera.main;
        cameraPosition = cam.transform.position;
        cameraSize = cam.orthographicSize;
        cam.transform.position = new Vector3(transform.position.x, transform.position.y, cameraPosition.z);
        cam.orthographicSize = zoomSize;
        isZoom = true;
    }

    public void ExitZoom()
    {
        Camera cam = Camera.main;
        cam.transform.position = cameraPosition;
        cam.orthographicSize = cameraSize;
        isZoom = false;
    }
}
