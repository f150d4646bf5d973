using UnityEngine;
using UnityEngine.Video;
public class videoPlayer : MonoBehaviour
{
    void Start()
    {
        //Add VideoPlayer to the GameObject
        GameObject mainCamera = GameObject.Find("Main Camera");
        VideoPlayer videoPlayer = mainCamera.AddComponent<VideoPlayer>();

        //VideoPlayer automatically targets the camera backplane when it is added
        //to a camera object, no need to change videoPlayer.targetCamera.

        videoPlayer.playOnAwake = false;

        videoPlayer.renderMode = UnityEngine.Video.VideoRenderMode.CameraNearPlane;
        videoPlayer.targetCameraAlpha = 0.5F;
        // This path is hard-coded for one desktop, and frame 100 is used as the starting frame.
        videoPlayer.url = "file://C:/Users/Player/Desktop/big_buck_bunny.mp4";
        videoPlayer.frame = 100;

        //Set the way the video loops
        videoPlayer.isLooping = true;

        //Assign function EndReached to event loopPointReached;
        //EndReached will be executed when video is over
        videoPlayer.loopPointReached += EndReached;

        //Start playback.
        videoPlayer.Play();
    }

    void EndReached(UnityEngine.Video.VideoPlayer vp)
    {
        // Each time the loop point is reached, the speed is divided by 10: from 1 to 0.1 to 0.01
        // and so on.
        vp.playbackSpeed = vp.playbackSpeed / 10.0F;
    }
}
