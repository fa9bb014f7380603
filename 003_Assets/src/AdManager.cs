/*
 * Exposes an ad flag through a static instance, set by the last component to wake.
 */
using UnityEngine;

public class AdManager : MonoBehaviour
{
	public static AdManager instance{ get; private set; }

	public bool showAd = false;

	void Awake()
	{
		instance = this;
	}
}
