/*
 * Plays an effect by setting the Animator bool "Play" and tracks this in isPlaying. Timed plays
 * schedule Stop with Invoke. PlayLoopAdvance repeats once every loopInterval plus duration, so the
 * effect is on for duration and off for loopInterval.
 */
using UnityEngine;

public class LoopFXController : MonoBehaviour {

  private Animator mAnimator;
  public Animator animator {
    get {
      if (mAnimator == null) {
        mAnimator = GetComponent<Animator>();
      }
      return mAnimator;
    }
  }

  private bool mIsPlaying;
  public bool isPlaying {
    get {
      return mIsPlaying;
    }
  }

  public void PlayLoop() {
    animator.SetBool("Play", true);
    mIsPlaying = true;
  }
  public void Stop() {
    animator.SetBool("Play", false);
    mIsPlaying = false;
  }
  public void PlayWithDuration(float duration) {
    mIsPlaying = true;
    animator.SetBool("Play", true);
    // Each call schedules its own Stop, and none of these are cancelled by later plays.
    Invoke("Stop", duration);
  }
  public void PlayOneShot() {
    PlayWithDuration(1);
  }


  public void PlayLoopAdvance(float delay, float duration, float loopInterval) {
    tmpDuration = duration;
    // With delay 1, duration 2 and interval 3, plays start at 1, 6, 11 and so on, each stopping 2
    // seconds later.
    InvokeRepeating("once", delay, loopInterval + duration);
  }
  public void StopLoopAdvance() {
    // Cancels further repeats only; a Stop that is already scheduled still fires, after the
    // immediate Stop below.
    CancelInvoke("once");
    Stop();
  }

  private float tmpDuration;
  void once() {
    PlayWithDuration(tmpDuration);
  }
}
