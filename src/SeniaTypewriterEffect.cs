/*
 * Reveals a Text component's content one step at a time at charsPerSecond. It jumps over the first
 * color tag pair and the first italic tag pair, so markup is never shown half typed. StartEffect
 * captures the text and tag positions, Update advances on a timed schedule, and FinishEffect shows
 * everything at once. For English and Korean it inserts line breaks into fullText when the current
 * word would reach preferredWidthMax. OnFinish runs the callback once and stops the updates.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SeniaTypewriterEffect : MonoBehaviour
{
    public int charsPerSecond = 30;
    private Text textComp;
    private string fullText;
    private float timeToNextChar;
    private float delay;
    private int currentOffset;
    private bool isEnable;
    private Action onFinishCallback;
    public float preferredWidthMax = 620;

    // color, i tag
    private int colorStartIndex;
    private int colorEndIndex;
    private int iStartIndex;
    private int iEndIndex;

    /// <summary>
    /// Stays -1 until the last word has been measured, so that check runs only once per effect.
    /// </summary>
    private int endIndex;

    Language currentLanguage;
    void Awake()
    {
        textComp = GetComponent<Text>();
    }

    public void StartEffect(Action callback = null)
    {
        onFinishCallback = callback;

        fullText = textComp.text;
        colorStartIndex = fullText.IndexOf("<color=");
        colorEndIndex = fullText.IndexOf("</color>");
        iStartIndex = fullText.IndexOf("<i>");
        iEndIndex = fullText.IndexOf("</i>");
        timeToNextChar = 0;
        // For example, 30 characters per second gives a delay of about 0.033 s.
        delay = 1f / charsPerSecond;
        currentOffset = 0;
        isEnable = true;

        endIndex = -1;
        currentLanguage = LocalizationManager.instance.CurrentLanguage;
        // Calling Update directly shows the first step at once, without waiting for the next
        // frame.
        Update();
    }

    public void FinishEffect()
    {
        textComp.text = fullText;

        OnFinish();
    }

    void Update()
    {
        if (isEnable)
        {
            // Allowing offset to equal the length lets the step after the last character reach
            // OnFinish. Only one step runs per frame.
            if (currentOffset <= fullText.Length && Time.time >= timeToNextChar)
            {
                if (currentOffset >= fullText.Length)
                {
                    OnFinish();
                    return;
                }

                // The first step anchors the schedule to the current time; later steps add delay
                // to the previous target, which keeps the pace even.
                if (timeToNextChar == 0)
                {
                    timeToNextChar = Time.time + delay;
                }
                else
                {
                    timeToNextChar += delay;
                }

                // 글자수 저장
                if (currentOffset == colorStartIndex)
                {
                    // Each tag is skipped in one step: 15 matches an opening color tag of exactly
                    // that length, 8 is "</color>", 3 is "<i>" and 4 is "</i>".
                    currentOffset += 15;
                }
                else if (currentOffset == colorEndIndex)
                {
                    currentOffset += 8;
                }
                else if (currentOffset == iStartIndex)
                {
                    currentOffset += 3;
                }
                else if (currentOffset == iEndIndex)
                {
                    currentOffset += 4;
                }
                else
                {
                    currentOffset++;
                }

                string str = fullText.Substring(0, currentOffset);

                // 효과 적용
                if (currentOffset > colorStartIndex && currentOffset <= colorEndIndex)
                {
                    str += "</color>";
                }
                else if (currentOffset > iStartIndex && currentOffset <= iEndIndex)
                {
                    str += "</i>";
                }

                // 줄바꿈 처리
                if (currentLanguage == Language.English || currentLanguage == Language.Korean)
                {
                    // Measures the text up to the end of the word being typed; if that reaches the
                    // width limit, a break is added before the word continues.
                    int tempIndex = fullText.IndexOf(' ', currentOffset);

                    if (tempIndex != -1)
                    {
                        textComp.text = fullText.Substring(0, tempIndex);

                        if (textComp.preferredWidth >= preferredWidthMax)
                        {
                            // insertIndex is the character just typed. If it is a space, it is
                            // replaced by the newline, so the length is unchanged and the end
                            // indexes stay valid. Otherwise a newline is inserted, which shifts
                            // the later text by one, so the end indexes are moved.
                            int insertIndex = currentOffset - 1;

                            // 공백 위치에 Enter 추가하면 공백은 지워짐
                            if (fullText.IndexOf(' ', insertIndex) == insertIndex)
                            {
                                fullText = fullText.Remove(insertIndex, 1);
                                fullText = fullText.Insert(insertIndex, "\n");
                            }
                            else
                            {
                                fullText = fullText.Insert(currentOffset, "\n");

                                // Enter 추가됨에 따라 EndIndex 변경
                                colorEndIndex += 1;
                                iEndIndex += 1;
                            }

                            str += "\n";
                        }
                    }
                    else if (endIndex == -1)
                    {
                        // With no space left, the whole remaining text is measured once as the
                        // final word.
                        endIndex = fullText.Length;

                        textComp.text = fullText.Substring(0, endIndex);

                        if (textComp.preferredWidth >= preferredWidthMax)
                        {
                            fullText = fullText.Insert(currentOffset, "\n");

                            str += "\n";

                            colorEndIndex += 1;
                            iEndIndex += 1;
                        }
                    }
                }

                // 한글 타이핑 속도 보정
                if (currentLanguage == Language.Korean && str.Contains(" "))
                {
                    float emptyTime = 1f / str.Length;
                    timeToNextChar -= emptyTime;
                }

                // The typed string is written back last, because the width measurements above
                // overwrote textComp.text.
                textComp.text = str;
            }
        }
    }

    void OnFinish()
    {
        // The callback is cleared after it runs, so a later FinishEffect does not call it again.
        if (onFinishCallback != null)
        {
            onFinishCallback();
            onFinishCallback = null;
        }

        isEnable = false;
    }
}
