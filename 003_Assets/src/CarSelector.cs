/*
 * Full-screen picker that builds one CarItem per prefab in CarUnlockPanel.carPrefabs and lets the
 * player choose a starting car. Awake needs CarUnlockPanel.instance to be set already. The
 * ToggleGroup holds the selection, and the select button creates the character through
 * PlayerManager and stores the index in the current save. The same happens after a countdown that
 * starts with each Show, which picks at random among the cars that were unlocked when Awake ran.
 */
using System
;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CarSelector : FullScreenDialogBase
{
    private List<CarItem> m_CarItems = new List<CarItem>();
    /// <summary>
    /// Snapshot taken at the end of Awake; cars unlocked later are not added to it.
    /// </summary>
    public List<CarItem> m_UnlockedCars = new List<CarItem>();

    public static CarSelector instance
    {
        get;
        set;
    }
    public Button selectButton;

    public Text timeLabel;

    public float autoSelectDuration = 15.0f;

    public GameObject carItemPrefab;

    [SerializeField]
    private RectTransform m_Content;

    private ToggleGroup m_ToggleGroup;

    private float m_Timer;

    private bool m_HasAutoSelected = false;

    [SerializeField]
    private ScrollRect m_ScrollRect;

    void Awake()
    {
        instance = this;
        m_ToggleGroup = m_Content.GetComponent<ToggleGroup>();
        // Clears the placeholder children so that sibling order matches prefab order, which
        // CarItem's lookups by sibling index depend on.
        UnityExtendAPI.RemoveChildren(m_Content);
        var cars = CarUnlockPanel.instance.carPrefabs;
        for(int i = 0; i < cars.Length; i++)
        {
            var go = Instantiate(carItemPrefab, m_Content);
            var carItem = go.GetComponent<CarItem>();
            carItem.index = i;
            // The self-assignment reads the saved state and then runs the setter, so the tint and
            // overlays match that state.
            carItem.isLocked = carItem.isLocked;
            carItem.image.sprite = cars[i].GetComponent<SpriteRenderer>().sprite;
            carItem.prefab = cars[i];
            carItem.toggle.onValueChanged.AddListener((bool isOn) =>
            {
                if (isOn)
                {
                    // The confirm button is enabled only when the newly selected car is unlocked;
                    // each lambda captures that iteration's carItem.
                    selectButton.interactable = !carItem.isLocked;
                }
            });
            carItem.toggle.group = m_ToggleGroup;
            m_CarItems.Add(carItem);
        }

        // Car 0 is forced unlocked before the saved selection is applied.
        m_CarItems[0].isLocked = false;
        // Turning on the saved car fires the listener above, so the button starts in the right
        // state; the saved index must be within the list.
        m_CarItems[SaveManager.instance.currentSave.currentSelectPlayerIndex].toggle.isOn = true;
        selectButton.onClick.AddListener(OnSelectButtonClick);

        m_UnlockedCars = m_CarItems.FindAll((car) => { return !car.isLocked; });
    }

    void OnSelectButtonClick()
    {
        // Only the first active toggle in the group is used; with none active, the dialog just
        // hides.
        List<Toggle> activeToggles = new List<Toggle>(m_ToggleGroup.ActiveToggles());
        if (activeToggles.Count > 0)
        {
            var carItem = activeToggles[0].GetComponent<CarItem>();
            PlayerManager.instance.CreateCharacter(carItem.index);
            PlayerManager.instance.ResetAllPlayerStatus();
            SaveManager.instance.currentSave.currentSelectPlayerIndex = carItem.index;
        }

        this.Hide();

        if(GamePackManager.instance.canShowNovicePack)
        {
            NovicePackPanel.instance.Show();
        }
    }

    public override void Show()
    {
        base.Show();
        // Each Show restarts the countdown from autoSelectDuration (15 s by default) and re-arms
        // the auto-select.
        m_Timer = autoSelectDuration;
        m_HasAutoSelected = false;
    }

    protected override void Update()
    {
        base.Update();

        if (this.isShow)
        {
            if(!m_HasAutoSelected)
            {
                m_Timer -= Time.deltaTime;
                // The "(0)" format rounds to whole seconds inside literal parentheses, so 12.6
                // shows as "(13)".
                timeLabel.text = m_Timer.ToString("(0)");
            }

            // m_HasAutoSelected limits AutoSelect to one call per Show, even though the timer
            // stays at or below zero.
            if(m_Timer <= 0.0f)
            {
                if(!m_HasAutoSelected)
                {
                    AutoSelect();                  
                }
                m_HasAutoSelected = true;
            }
        }
    }

    private void AutoSelect()
    {
        // Integer Random.Range excludes the upper bound, so the position is valid when the list is
        // non-empty; with an empty list it returns 0, the check fails, and car 0 is used.
        int index = UnityEngine.Random.Range(0, m_UnlockedCars.Count);
        if (index < m_UnlockedCars.Count)
        {
            // Converts a position in the unlocked list into the car's own index.
            index = m_UnlockedCars[index].index;
        }
        PlayerManager.instance.CreateCharacter(index);
        PlayerManager.instance.ResetAllPlayerStatus();
        SaveManager.instance.currentSave.currentSelectPlayerIndex = index;
        this.Hide();
    }
}
