/*
 * Panel for choosing a player head portrait. At Start it creates one item for each sprite under
 * the Resources folder, then hides itself. Choosing an item stores that item's path in PlayerInfo
 * and closes the panel.
 */
using UnityEngine;

public class HeadPortraitSelectPanel : MonoBehaviour {
    public static HeadPortraitSelectPanel instance;

    /// <summary>
    /// Path relative to a Resources folder, used by Resources.LoadAll.
    /// </summary>
    public static string PATH_PORTRAITS = "PlayerInfo/HeadPortraits";

    public Transform content;
    public GameObject m_PotraitItemPrefab;

    private void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start () {
        LoadHeadPortraitsData();
        // Hidden only after the items are built, so they exist before the panel is first opened.
        gameObject.SetActive(false);
    }
	
    private void LoadHeadPortraitsData()
    {
        Sprite[] sprites = Resources.LoadAll<Sprite>(PATH_PORTRAITS);
        // Clears existing children so that a repeated load does not duplicate the items.
        content.RemoveChildren();

        for(int i = 0; i < sprites.Length; i++)
        {
            Sprite sprite = sprites[i];
            GameObject item = Instantiate(m_PotraitItemPrefab, content, false);
            item.GetComponent<PortraitItem>().SetImage(sprite);
            // Gives each item a reference back to this panel.
            item.GetComponent<PortraitItem>().parentPanel = this;
        }
    }

    public void OnPortraitItemClick()
    {
        gameObject.SetActive(false);
    }

    public void OnPortraitItemClick(PortraitItem item)
    {
        PlayerInfo.instance.playerHeadPortrait = item.potraitImagePath;
        OnPortraitItemClick();
    }
}
