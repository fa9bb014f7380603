/*
 * Plays the boom sound on enable, but only while BoomEffect reports that it is being shown, so an
 * enable before any Show stays silent.
 */
using UnityEngine;

public class BoomEffectAudio : MonoBehaviour {

    void OnEnable()
    {
        if (BoomEffect.instance != null && BoomEffect.instance.isShow)
            AudioManager.instance.Play2DSE(SE.boom);
    }
}
