/*
 * Makes a prop that a player, or the player owning an Aerocraft, picks up by touching it. On
 * pickup the prop plays its pick animation, follows the player in Update and hides itself after a
 * delay. In multiplayer it also calls OnPick, where the pickup effect goes. Stop undoes all of
 * this so the prop can be picked again on the next run.
 */
using UnityEngine;

public class PickablePropBase : ComponentBase
{
    protected PlayerAction m_TargetPlayer;

    protected bool m_HasPicked;

    protected SE SEPick = SE.get;

    public override void Run()
    {
        base.Run();
        m_HasPicked = false;
    }

    private bool CheckCanUpdate()
    {
        // In multiplayer both the network check and the running state must pass.
        if (GameConfig.gameMode == GameMode.MultiPlaying) return TelvaTix.CheckCanRunNetAction() && isRun;
        return isRun;
    }
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (m_HasPicked)
        {
            return;
        }
        // A player is found directly by tag; an Aerocraft is matched by name and credited to its
        // master player.
        if (collision.CompareTag("Player") || collision.name == "Aerocraft")
        {
            PlayerAction targetPlayer = null;
            if (collision.CompareTag("Player"))
            {
                targetPlayer = collision.GetComponent<PlayerAction>();
            }
            else if (collision.name == "Aerocraft")
            {
                targetPlayer = collision.GetComponent<Aerocraft>().masterPlayer;
            }
            if (targetPlayer == null)
            {
                return;
            }
            if (targetPlayer.isDead)
            {
                return;
            }
            m_TargetPlayer = targetPlayer;
            animator.SetTrigger("Pick");
            ZOrder = 3;
            // When running, the prop is marked picked and hidden after a delay; in multiplayer
            // OnPick runs here as well.
            if (CheckCanUpdate())
            {
                if (GameConfig.gameMode == GameMode.MultiPlaying)
                {
                    OnPick(m_TargetPlayer);
                }
                m_HasPicked = true;
                StartCoroutine(TelvaTix.DelayDoAction_Coroutine(1, () =>
                {
                    gameObject.SetActive(false);
                }));
            
            }
            else if(GameConfig.gameMode != GameMode.MultiPlaying)
            {
                m_HasPicked = true;
            }
        }
    }

    public virtual void OnPick(PlayerAction player) { }

    public void PlaySE() {
        AudioManager.instance.Play2DSE(SEPick);
    }
    public override void Stop()
    {
        base.Stop();
        // Reactivates and resets the animator, because a picked prop was hidden and left in its
        // pick animation.
        gameObject.SetActive(true);
        this.enabled = true;
        animator.ResetTrigger("Pick");
        animator.Play("Idle");
        m_TargetPlayer = null;
        m_HasPicked = false;
    }

    void Update() {
        if (m_TargetPlayer)
        {
            // Rotation is reset every frame so the carried prop stays upright whatever the
            // player's rotation.
            transform.position = m_TargetPlayer.transform.position;
            transform.eulerAngles = new Vector3(0, 0, 0);
        }
    }

}
