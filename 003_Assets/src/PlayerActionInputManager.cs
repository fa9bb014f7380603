/*
 * Acts as the central gate for keyboard and mouse player actions. It reads key bindings from
 * GameSettingsInfo.Current and answers per-frame queries, such as whether the skill or interact
 * key went down this frame. Awake publishes the component as the static instance, which
 * PlayerPicker and SkillBase read, so it must wake before they query it. keyboardInput gates the
 * key queries and allInput gates the move click. Setting allInput also sets keyboardInput to match
 * and updates the camera, the on-screen joystick and player movement.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerActionInputManager : MonoBehaviour {
    /// <summary>
    /// Backing field of allInput, starting true. Only the allInput setter writes it, so the
    /// setter's side effects run on every assignment, even when the value does not change.
    /// </summary>
    private bool m_AllInput = true;

    public static PlayerActionInputManager instance { get; private set; }

    public bool allInput {
        get { return m_AllInput; }
        set {
            // Turning input off marks the camera occupied and switches off the joystick
            // controller, clears the axes and halts movement. Turning it on reverses the camera
            // and joystick changes. Either way, keyboardInput is overwritten with the same value.
            m_AllInput = value;

            if (GameCamera.instance != null) {
                GameCamera.instance.isOccupied = !m_AllInput;
                GameCamera.instance.SetDarkScreenForPlayerControllerState(m_AllInput);
            }

            if (SingleJoystick.current != null) {
                SingleJoystickTouchController joystickController = SingleJoystick.current.GetComponent<SingleJoystickTouchController>();
                joystickController.enabled = m_AllInput;
            }

            // Input.ResetInputAxes zeros axis values so that a held direction does not carry over.
            // Story mode stops every player, the other two listed modes stop only
            // PlayerAction.self, and any other mode stops none.
            if (!m_AllInput) {
                Input.ResetInputAxes();
                switch (GameConfig.gameMode) {
                    case GameMode.StoryMode:
                        PlayerManager.instance.SetAllPlayerStop();
                        break;
                    case GameMode.MultiPlaying:
                        if (PlayerAction.self)
                            PlayerAction.self.Stop();
                        break;
                    case GameMode.MapEditing:
                        if (PlayerAction.self)
                            PlayerAction.self.Stop();
                        break;
                }
            }
            keyboardInput = m_AllInput;
        }
    }

    [HideInInspector]
    public KeyCode reviveKey = KeyCode.R;

    /// <summary>
    /// Mouse button index passed to Input.GetMouseButtonDown, where 0 is left and the default 1 is
    /// right.
    /// </summary>
    [HideInInspector]
    public int movementButton = 1;

    [HideInInspector]
    public KeyCode skillKey = KeyCode.S;

    [HideInInspector]
    public KeyCode secondSkillKey = KeyCode.F;

    [HideInInspector]
    public KeyCode switchPlayerKey = KeyCode.Q;

    [HideInInspector]    
	public KeyCode openCollectionKey = KeyCode.Tab;

    [HideInInspector]
    public KeyCode scorePanelKey = KeyCode.Tab;

    [HideInInspector]
    public KeyCode interactiveKey = KeyCode.E;

    [HideInInspector]
    public KeyCode stopKey = KeyCode.Space;

    [HideInInspector]
    public KeyCode headlightKey = KeyCode.LeftControl;

    private void Awake() {
        // If more than one instance wakes, the last Awake wins.
        PlayerActionInputManager.instance = this;
    }

    // Use this for initialization
    private void Start() {
        SetControl();
    }

    public void SetControl() {
        // Re-enables keyboard input and copies every binding from the current settings. Call it
        // again after the settings change, because the fields are only copied here.
        keyboardInput = true;
        GameSettingsInfo info = GameSettingsInfo.Current;
        reviveKey = info.reviveKey;
        movementButton = (int)info.movementButton;
        skillKey = info.skillKey;
        switchPlayerKey = info.switchPlayerKey;
        openCollectionKey = info.collectionPanelKey;
        scorePanelKey = info.scorePanelKey;
        interactiveKey = info.sceneInteractiveKey;
        stopKey = info.stopKey;
        headlightKey = info.headlightKey;
        secondSkillKey = info.secondSkillKey;
    }

    /// <summary>
    /// Gates every key query below except the score panel key-up. It can be set on its own, but any
    /// assignment to allInput overwrites it.
    /// </summary>
    public bool keyboardInput { get; set; }

    public bool IsInputReviveOrder() {
        return keyboardInput && Input.GetKeyDown(reviveKey);
    }

    public bool IsInputMoveOrder() {
        // Uses allInput rather than keyboardInput, and ignores the click whenever
        // CommonTools.IsTouchedUI returns true.
        return allInput && !CommonTools.IsTouchedUI() && Input.GetMouseButtonDown(movementButton);
    }

    public bool IsInputSkillOrder() {
        return keyboardInput && Input.GetKeyDown(skillKey);
    }

    public bool IsInputSecondSkillOrder() {
        return keyboardInput && Input.GetKeyDown(secondSkillKey);
    }

    public bool IsInputChangeControlCharacter() {
        return keyboardInput && Input.GetKeyDown(switchPlayerKey);
    }

    public bool IsInputOpenCollectionOrder() {
        return keyboardInput && Input.GetKeyDown(openCollectionKey);
    }

    public bool IsInputOpenScorePanelDown() {
        return keyboardInput && Input.GetKeyDown(scorePanelKey);
    }

    public bool IsInputOpenScorePanelUp() {
        // Not gated by keyboardInput, so a release is still reported after keyboard input is
        // switched off.
        return Input.GetKeyUp(scorePanelKey);
    }

    public bool IsInputInteractive() {
        return keyboardInput && Input.GetKeyDown(interactiveKey);
    }

    public bool IsKeepInteractive() {
        // GetKey is true on every frame the key is held, unlike the GetKeyDown queries, which fire
        // once per press.
        return keyboardInput && Input.GetKey(interactiveKey);
    }

    public bool IsStopKeyDown() {
        return keyboardInput && Input.GetKeyDown(stopKey);
    }

    public bool IsStopKeyUp() {
        return keyboardInput && Input.GetKeyUp(stopKey);
    }

    public bool IsHeadLightKeyDown() {
        return keyboardInput && Input.GetKeyDown(headlightKey);
    }
}
