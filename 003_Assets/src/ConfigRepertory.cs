/*
 * MonoBehaviour that publishes its most recently awoken instance through a static property.
 */
using UnityEngine;

public class ConfigRepertory : MonoBehaviour
{
    public static ConfigRepertory instance { get; private set; }

    private void Awake()
    {
        instance = this;
    }
}
