/*
 * Main-screen animation wrapper that plays the "Forward" and "Reverse" Animator states. Because
 * isFirstShow is static, Start plays Reverse on every creation except the first.
 */
using UnityEngine;

/// <summary>
/// 主界面控制脚本，只有返回到主界面时才会出现
/// </summary>
public class HomeUIPanel : MonoBehaviour {
	#region Instance
	private static bool isFirstShow = true;
	public static HomeUIPanel instance { get; private set; }
	#endregion

	public const float ANIMATION_DURATION = 0.45f;

	private Animator m_Animator;

	private void Awake(){
		instance = this;
		m_Animator = this.GetComponent<Animator>();
	}

	private void Start () {
        if(!isFirstShow)
			Reverse();

		isFirstShow = false;
	}
	
	public void Forward(System.Action action = null){
		m_Animator.Play("Forward");
		if(null != action){
			// The action runs after 0.9 s in the Editor and after ANIMATION_DURATION (0.45 s)
			// elsewhere.
			float delayTime = Application.isEditor ? 0.9f : ANIMATION_DURATION;
			StartCoroutine(TelvaTix.DelayDoAction_Coroutine(delayTime, action));
		}
	}
	public void Reverse(){
		m_Animator.Play("Reverse");
	}
}
