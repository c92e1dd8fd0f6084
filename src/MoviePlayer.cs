/*
 * Exposes inspector settings for full-screen playback of a video under StreamingAssets; the shown
 * methods only log.
 */
using UnityEngine;
using System.Collections.Concurrent;

using MovementEffects;

//--
public class MoviePlayer : MonoBehaviour
{
    /// <summary>
    /// Path relative to the StreamingAssets folder, written with a leading slash.
    /// </summary>
    public string streamingAssetsVideoPath = "/Video/Eternal_Determination_1minver.mp4";
    public Color bgColor = Color.black;
    public FullScreenMovieControlMode fullScreenMovieControlMode = FullScreenMovieControlMode.Hidden;
    public FullScreenMovieScalingMode fullScreenMovieScalingMode = FullScreenMovieScalingMode.AspectFit;


    private void Start()
    {
    }

    private void OnDestroy()
    {
    }

    private void OnPlayOpeningMovie(params object[] args)
    {
        Debug.Log("!! MoviePlayer OnPlayOpeningMovie ====");
    }
}
