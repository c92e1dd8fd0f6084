using System;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Plays the opening movie full screen; when it ends the window closes and calls onFinish.
/// </summary>
public class MoviePlayerUI : ZalvanoUIBase
{
    public VideoPlayer videoPlayer;
    public string streamingAssetsVideoPath = "/Video/Eternal_Determination_1minver.mp4";

    private Action onFinish;

    public void Setup(Action onFinish)
    {
        this.onFinish = onFinish;
        videoPlayer.url = Application.streamingAssetsPath + streamingAssetsVideoPath;
        videoPlayer.loopPointReached += OnVideoEnd;
        videoPlayer.Play();
    }

    private void OnVideoEnd(VideoPlayer source)
    {
        videoPlayer.loopPointReached -= OnVideoEnd;
        UIManager.instance.CloseUI(gameObject);
        if (onFinish != null) onFinish();
    }
}
