/*
 * Acts as the level goal. Start resets the success animation flag, registers this instance as the
 * static current end point and subscribes to a separate collision checker. While the player's head
 * is inside this object's own trigger, terrain stops affecting the player. When the player's tail
 * reaches the checker during a run, the player is marked as succeeded. It then shows the clear
 * panel, or the to-be-continued panel on the last chapter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EndPoint : ComponentBase
{
    public static EndPoint current { get; private set; }

    [SerializeField]
    private CollisionChecker2D m_CC2D;

    void Start()
    {
        animator.SetBool("IsSucceed", false);
        // Whichever EndPoint runs Start last becomes current, replacing any earlier one.
        current = this;
        // The tail check goes through the separate checker, while this object's own
        // OnTriggerEnter2D reacts only to the head.
        m_CC2D.TriggerEnter2D += CC2D_OnTriggerEnter2D;
    }

    /// <summary>
    /// 因为采用随机生成地图的机制,存在部分场景获取组件生命周期问题,因此不能在计时情况下尝试去获取场景对象
    /// </summary>
    IEnumerator CheckCanTrigger()
    {
        yield return new WaitUntil(() => { return MapCreater.instance.isRun; });

        yield return new WaitForSeconds(2);
    }

    public override void Run()
    {
        base.Run();
        if (GameConfig.gameMode == GameMode.MapEditing)
        {
            spriteRenderer.enabled = false;
            transform.Find("Shadow").gameObject.SetActive(false);
        }
    }

    public override void Stop()
    {
        base.Stop();
        animator.SetBool("IsSucceed", false);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        //改终点判定
        if (collision.name == "Head")
        {
            // Terrain effects stay off only while the head is inside; OnTriggerExit2D turns them
            // back on.
            collision.GetComponentInParent<PlayerAction>().effectedByTerrain = false;
        }
    }

    public void OnTriggerExit2D(Collider2D collision)
    {
        //改终点判定
        if (collision.name == "Head")
        {
            collision.GetComponentInParent<PlayerAction>().effectedByTerrain = true;
        }
    }

    public void CC2D_OnTriggerEnter2D(Collider2D collision)
    {
        if (!isRun) { return; }
        //结算动画
        if (collision.name.Equals("Tail"))
        {
            PlayerAction player = collision.GetComponentInParent<PlayerAction>();
            //防止重复判定，影响结算时间
            player.isSucceed = true;
            Debug.Log("弹出结算面板");

            // With 5 chapters, indices 0 to 3 show ClearPanel and index 4 shows
            // ToBeContinuedPanel; if the current item is not in the list, IndexOf gives -1, which
            // is below Count - 1, so ClearPanel shows.
            int index = StoryMapManager.instance.chapterItems.IndexOf(StoryMapManager.instance.currentChapterItem);

            if (index < StoryMapManager.instance.chapterItems.Count - 1)
            {
                ClearPanel.instance.Show();
            }
            else
            {
                ToBeContinuedPanel.instance.Show();
            }
        }
    }
}
