/*
 * One shop entry for repair tickets. Assigning model fills the price, count and ad-icon UI, and a
 * click grants the entry through GameDataManager, either as the infinite flag or as a ticket
 * count.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyItem : MonoBehaviour
{
    public Text priceLabel;
    public Text countLabel;
    public GameObject adIcon;

    private Info m_Model;
    private Button m_Button;

    /// <summary>
    /// Setting model refreshes the UI at once, so the label and icon fields and AdManager.instance
    /// must be ready first. An ad-priced entry hides its price, and its icon also needs
    /// AdManager.instance.showAd.
    /// </summary>
    public Info model
    {
        get
        {
            return m_Model;
        }

        set
        {
            m_Model = value;
            adIcon.SetActive(m_Model.getByWatchAd && AdManager.instance.showAd);
            priceLabel.gameObject.SetActive(!m_Model.getByWatchAd);
            priceLabel.text = m_Model.price.ToString();
            if (m_Model.isInfinite)
            {
                // Infinite entries show ∞ in place of the count; for example {count=5,
                // isInfinite=true} displays ∞.
                countLabel.text = "∞";
            }
            else
            {
                countLabel.text =  m_Model.count.ToString();
            }
        }
    }

    void Start()
    {
        m_Button = GetComponent<Button>();
        m_Button.onClick.AddListener(OnClick);
    }

    /// <summary>
    /// Reads model, so model must be assigned before the first click. Here the price is only
    /// written to the log.
    /// </summary>
    void OnClick()
    {
        //购买修车券
        if (model.isInfinite)
        {
            Debug.LogFormat("花费{0}元购买无限修车券", model.price);
            GameDataManager.SetIsInfiniteRepairTicket(true);
        }
        else
        {
            Debug.LogFormat("花费{0}元购买了{1}张修车券", model.price, model.count);
            GameDataManager.AddRepairTicket(model.count);
        }
    }

    /// <summary>
    /// Plain data for one entry; count is ignored when isInfinite is true.
    /// </summary>
    public class Info
    {
        public int price;
        public bool getByWatchAd;
        public int count;
        public bool isInfinite;
    }
}
