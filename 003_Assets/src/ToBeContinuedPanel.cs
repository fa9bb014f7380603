using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// A full-screen dialog that keeps a static reference to itself. Any click on it loads HomeScene in
/// Single mode, replacing the loaded scenes.
/// </summary>
public class ToBeContinuedPanel : FullScreenDialogBase, IPointerClickHandler
{

    public static ToBeContinuedPanel instance { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        SceneSwitcher.instance.SwitchToSceneName("HomeScene", LoadSceneMode.Single);
    }

}
