/*
 * Represents one car in a car list: a toggle showing the car's picture, localized skill text and a
 * looping sprite animation, plus lock overlays whose state is saved per car index in PlayerPrefs.
 * The owning panel sets index first and then assigns isLocked. The isLocked setter updates the
 * grey tint, the ad and collection overlays and the "new" marker, then writes the state back.
 * Clicking the item hides the "new" marker.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CarItem : MonoBehaviour, IPointerClickHandler
{
    public Toggle toggle;
    public Image image;
    /// <summary>
    /// Forms the PlayerPrefs key "Car" + index, so it must be set before isLocked is read or
    /// assigned; until then it is 0 and reads the "Car0" key.
    /// </summary>
    public int index
    {
        get;
        set;
    }
    public Text skillDesc;
    public GameObject prefab;

    public GameObject collectionLockedItem;
    public Text collectionCountLabel;
    public int unlockCollectionCount;

    public GameObject loginLockedItem;

    public Button watchAdLockedButton;
    public bool needWatchAd;

    private bool m_IsLocked = false;

    public GameObject newText;

    public Play2DAnimation animationPlayer;

    // Start is called before the first frame update
    void Start()
    {
        toggle.onValueChanged.AddListener(OnToggleValueChanged);
        if (watchAdLockedButton != null)
        {
            watchAdLockedButton.onClick.AddListener(WatchAdToUnlock);
        }

        var siblingIndex = transform.GetSiblingIndex();
        // The key uses sibling position plus one, so the third child reads "car_skill_desc_3";
        // this relies on items being created in carPrefabs order under a cleared parent.
        this.skillDesc.text = L10NManager.instance["car_skill_desc_" + (siblingIndex + 1)];

        // The same sibling position picks the prefab whose SpriteList supplies the animation
        // frames.
        var spriteList = CarUnlockPanel.instance.carPrefabs[siblingIndex].GetComponent<SpriteList>();
        animationPlayer.AnimationSprites = spriteList.sprites;
        animationPlayer.DoPlay();
    }

    private void OnToggleValueChanged(bool isOn)
    {
        if (watchAdLockedButton != null)
        {
            // The ad button can be pressed only while this item's toggle is selected.
            watchAdLockedButton.interactable = isOn;
        }
    }

    private void WatchAdToUnlock()
    {
        Debug.Log("看广告，解锁车辆");
    }

    public bool isLocked
    {
        get
        {
            // A missing key defaults to 1, so a car with no saved state counts as locked.
            m_IsLocked = PlayerPrefs.GetInt("Car" + index.ToString(), 1) == 1;
            return m_IsLocked; 
        }
        set
        {
            m_IsLocked = value;
            // Compares against the stored value before it is overwritten below: only a change from
            // saved-locked to unlocked on a car other than car 0 raises the new-car flag and shows
            // the marker.
            if (PlayerPrefs.GetInt("Car" + index.ToString(), 1) == 1 && !m_IsLocked && index > 0)
            {
                PlayerManager.instance.isGetNewCar = true;
                newText.SetActive(true);
            }

            toggle.targetGraphic.color = m_IsLocked ? Color.gray : Color.white;

            if (watchAdLockedButton != null)
            {
                watchAdLockedButton.gameObject.SetActive(m_IsLocked && needWatchAd && AdManager.instance.showAd);
            }
            if(collectionLockedItem != null)
            {
                collectionLockedItem.SetActive(m_IsLocked && unlockCollectionCount > 0);
            }
            if(collectionCountLabel != null)
            {
                collectionCountLabel.text = unlockCollectionCount.ToString();
            }

            // Written last so the check above still sees the previous saved state; 1 means locked
            // and 0 means unlocked.
            PlayerPrefs.SetInt("Car" + index.ToString(), m_IsLocked ? 1 : 0);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (newText.activeSelf)
        {
            newText.SetActive(false);
        }
    }
}
