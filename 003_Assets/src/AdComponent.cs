using UnityEngine;

public class AdComponent : MonoBehaviour
{


    // Use this for initialization
    void Start()
    {
        this.gameObject.SetActive(AdManager.instance.showAd);
    }
}
