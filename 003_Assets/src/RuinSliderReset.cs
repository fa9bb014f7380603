/*
 * Sits on the child that owns the second animator, keeps that animator off at start, and on Reset
 * gives control back to the parent's animator.
 */
using UnityEngine;

public class RuinSliderReset : MonoBehaviour {

	private Animator m_ParentAnimator;
	private Animator m_Animator;
	void Awake(){
		 m_ParentAnimator = transform.parent.GetComponent<Animator>();
		 m_Animator = GetComponent<Animator>();
		m_Animator.enabled=false;
	}
	
	public void Reset(){
		m_ParentAnimator.enabled=true;
		 m_Animator.enabled=false;
	}
}
