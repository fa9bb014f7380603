/*
 * Full-screen beta-ending dialog, reachable through a singleton set in Awake; it uses one-second
 * fade and animation times and locks the game camera while shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BetaOverPanel : FullScreenDialogBase
{
    // 单例
    public static BetaOverPanel instance { get; private set; }

    // Use this for initialization
    void Awake()
    {
      
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        animateTime = fadeTime = 1f;
    }

    public override void Show()
    {
        base.Show();
        GameCamera.instance.canMove = false;
    }

    public override void Hide()
    {
        

        base.Hide();
        GameCamera.instance.canMove = true;
    }
}
