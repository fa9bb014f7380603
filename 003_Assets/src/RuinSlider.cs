/*
 * Hands animation control between this adornment's own animator and the animator on its "Robot"
 * child: the win animation switches to the child, and Reset fires the own animator's "Reset"
 * trigger.
 */
using UnityEngine;


using LitJson;
using DG.Tweening;

public class RuinSlider : AdornmentBase {
	
	private Animator m_ExAnimator;
	protected override void Awake(){
        base.Awake();
		
		m_ExAnimator = this.transform.Find("Robot").GetComponent<Animator>();
    }

	public void Reset(){
	
		animator.SetTrigger("Reset");
	}

	public override void OnWinAnimationBegin ()
	{
			animator.enabled=false;
			m_ExAnimator.enabled=true;
	}

}
