/*
 * Registers itself as instance in Awake and sets the game camera's vignette intensity: 0.3 when
 * the state is true, 0.4 otherwise.
 */
using UnityEngine;

//为画面添加黑暗圆
public class ScreenImagerController : MonoBehaviour
{
    public static ScreenImagerController instance { get; private set; }

    public CanvasGroup DarkScreenWhenBandPlayerControl;

    //在玩家失控时的全屏黑暗，玩家控制时的部分黑暗
    public void SetDarkScreenForPlayerControllerState(bool state)
    {
        GameCamera.instance.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>().intensity = state ? 0.3f : 0.4f;
    }

    void Awake()
    {
        instance = this;
    }
}
