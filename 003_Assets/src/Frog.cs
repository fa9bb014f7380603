/*
 * Idles a frog: every updateTimeInteval seconds it either fires the JumpMove trigger or may fire
 * BlinkEye, and the jump odds rise after each miss. DoRandomMove tweens to a random nearby point,
 * clamped by the parent FrogArea when there is one; OnFrogClick plays one of three sounds.
 */
using UnityEngine;
using DG.Tweening;

public class Frog : MonoBehaviour
{
	public float updateTimeInteval = 3f;
	public float moveUpdateChance = 0.3f;
	public float blinkEyeUpdateChance = 0.8f;

	private Animator animator;
	private FrogArea parentFrogArea;

	private float _moveUpdateChance;
	private float timer;

    private int m_Index;

	private void Start()
	{
		animator = GetComponent<Animator>();
		parentFrogArea = transform.parent.GetComponent<FrogArea>();
		timer = (Random.value * updateTimeInteval);

        int i = Random.Range(0, 2);

        // Integer Random.Range excludes the max, so i is 0 or 1 and the frog is flipped half the
        // time.
        transform.localScale = i == 1 ?  Vector3.one : new Vector3(-1, 1, 1);
	}

	public void MoveToPosition(Vector2 position)
	{
		transform.DOLocalMove(position, 0.3f);
	}

	public void DoRandomMove(int jumpIndex)
	{
        // Random.Range(-1, 1) gives -1 or 0, and Mathf.Sign(0) is 1, so each axis flips with even
        // odds; x is 50–79 and y is 20–39.
        float x = Random.Range(50, 80) * Mathf.Sign(Random.Range(-1, 1));
        float y = Random.Range(20, 40) * Mathf.Sign(Random.Range(-1, 1));

        if (jumpIndex == 2)
        {
            x = 0;
        }
        

		Vector2 position = new Vector2(transform.localPosition.x + x, transform.localPosition.y + y);
		if (parentFrogArea)
		{
			parentFrogArea.FixPosition(ref position);
		}
		MoveToPosition(position);
	}

	public void DoRandomIdle()
	{
		if (animator.IsParameterExist(AnimatorControllerParameterType.Trigger, "BlinkEye"))
		{
			animator.SetTrigger("BlinkEye");
		}
	}

	private void Update()
	{
		timer += Time.deltaTime;
		if (timer > updateTimeInteval)
		{
			timer = 0;
			// _moveUpdateChance starts at 0, so the first tick never jumps; each miss adds
			// 0.02–0.05 up to 1, and a jump resets it.
			if (Random.value < _moveUpdateChance)
			{
				_moveUpdateChance = moveUpdateChance;
				animator.SetTrigger("JumpMove");
			}
			else
			{
				_moveUpdateChance += Random.Range(0.02f, 0.05f);
				_moveUpdateChance = Mathf.Min(1, _moveUpdateChance);

				if (Random.value < blinkEyeUpdateChance)
				{
					DoRandomIdle();
				}
			}
		}
	}

    public void OnFrogClick()
    {
        m_Index = Random.Range(0, 3);

        switch (m_Index)
        {
            case 0:
                AudioManager.instance.Play2DSE(SE.frog_01);
                break;
            case 1:
                AudioManager.instance.Play2DSE(SE.frog_02);
                break;
            case 2:
                AudioManager.instance.Play2DSE(SE.frog_03);
                break;
            default:
                break;
        }
    }
}
