/*
 * Deactivates its GameObject at start unless the publish mode is Test.
 */
using UnityEngine;

/// <summary>
/// 测试模式下激活
/// </summary>
public class TestModeActiveOnly : MonoBehaviour {
	
	void Start () {
        gameObject.SetActive(GameConfig.publishMode == PublishMode.Test);
	}
}
