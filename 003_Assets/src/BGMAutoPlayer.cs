/*
 * Plays the chosen track on Start, which comes after AudioManager has registered itself in Awake.
 */
using UnityEngine;

public class BGMAutoPlayer : MonoBehaviour
{
    public BGM bgm = BGM.EW1_part3;

    public bool useFade;

    // Use this for initialization
    void Start()
    {
        AudioManager.instance.PlayBGM(bgm, useFade);
    }
}
