/*
 * Drives two assigned Animators straight into named states, letting robot one fall or idle and
 * robot two stop or idle.
 */
using UnityEngine;

public class RobotsAnimation : MonoBehaviour {

    public Animator animator1;
    public Animator animator2;

	void Start () {
	
	}
    public void Robot1Fall()
    {
        animator1.Play("Robot1_Fall");
    }
    public void Robot2Stop()
    {
        animator2.Play("Robot2_Stop");
    }

    public void ResetRobot1()
    {
        animator1.Play("Robot1_Idle");

    }

    public void ResetRobot2()
    {
        animator2.Play("Robot2_Idle");
    }
}
