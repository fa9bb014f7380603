/*
 * Sets snowfall strength on a particle system from an integer power.
 */
using UnityEngine;

public class WeatherManager : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem m_SnowPS;

    public static WeatherManager instance { get; private set; }


    private void Awake()
    {
        instance = this;
    }



    public void SetSnowPower(int power)
    {
        if (power < 0) power = 0;
        // Clamped to 0..50. Power 50 gives 5000 particles per second with a 1 second lifetime, and
        // 25 gives 2500 and 2 seconds.
        power = Mathf.Clamp(power, 0, 50);             //最大暴雪
        var emission = m_SnowPS.emission;
        emission.rateOverTime = power * 100;

        var main = m_SnowPS.main;
        main.startLifetime = 3 - power * 0.04f;
    }
}
