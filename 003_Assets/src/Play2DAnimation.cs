/*
 * Cycles the attached Image through the sprites, one every frameInterval seconds, and wraps back
 * to the first. DoPlay stops any running playback and starts again from frame 0; with no sprites
 * the loop ends at once.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 在 Image 上循环播放一组序列帧
/// </summary>
public class Play2DAnimation : MonoBehaviour
{
    public Sprite[] AnimationSprites;
    public float frameInterval = 0.1f;

    public void DoPlay()
    {
        StopAllCoroutines();
        StartCoroutine(Playing(GetComponent<Image>()));
    }

    IEnumerator Playing(Image image)
    {
        for (int i = 0; AnimationSprites.Length > 0; i = (i + 1) % AnimationSprites.Length)
        {
            image.sprite = AnimationSprites[i];
            yield return new WaitForSeconds(frameInterval);
        }
    }
}
