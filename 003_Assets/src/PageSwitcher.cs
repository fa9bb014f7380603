/*
 * Shows one child page at a time and switches between them. Awake caches the child transforms, and
 * each OnEnable rebuilds the page list and shows only the start page, without animation. A switch
 * hides the current page, shows the target once hiding ends, and records the new index once
 * showing ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using DG.Tweening;
/// <summary>
/// 页面切换类
/// </summary>
public class PageSwitcher: MonoBehaviour
{
    private List<CAPageBase> pages = new List<CAPageBase>();
    private List<Transform> m_Pages = new List<Transform>();
    //页面改变事件
    public event Action<int> OnSwitch;
    public int initialPagePos;
    private int m_PreviousIndex;
    private int m_CurrentIndex;
    void Awake() {
        m_Pages = this.transform.GetChildren();
       
    }
    void OnEnable()
    {
        // When online play is enabled the start page is child 0, otherwise child 1; every other
        // page is hidden instantly.
        initialPagePos = GameConfig.enableOnline==true?0:1;
        pages.Clear();
        for (int i = 0; i < m_Pages.Count; i++)
        {
            CAPageBase page = m_Pages[i].GetComponent<CAPageBase>();
            pages.Add(page);
            if (i == initialPagePos)
                page.Show(false);
            else
                page.Hide(false);
        }

        m_CurrentIndex = initialPagePos;
    }
    /// <summary>
    /// 跳转到index索引值的页面
    /// </summary>
    /// <param name="index">跳转页面的索引值</param>
    /// <param name="endAction">当动画结束时回调事件</param>
    /// <param name="isAnimating">是否动画跳转</param>
    public void SwitchToIndex(int index, Action endAction = null,bool isAnimating = false )
    {
        if (index < 0 || index >= pages.Count)
        {
            print("跳转页面索引值错误");
            return;
        }
        if (index == m_CurrentIndex)
        {
            print("无需跳转");
            return;
        }

        // The index is updated inside the show callback, so while the animations run
        // m_CurrentIndex still names the old page.
        pages[m_CurrentIndex].Hide(isAnimating, delegate () {
            pages[index].Show(isAnimating,delegate () {
                m_PreviousIndex = m_CurrentIndex;
                m_CurrentIndex = index;
                if (endAction != null) endAction();});
        });
        // Listeners get the new index at once, before the hide and show callbacks have run.
        if (OnSwitch != null) OnSwitch(index);
    }
    //跳转到上个界面
    public void SwitchToPreviousPage(Action endAction = null, bool isAnimating = false)
    {
        // m_PreviousIndex is set only by a finished switch; until then it is 0, so this goes to
        // page 0 or does nothing if that page is current.
        SwitchToIndex(m_PreviousIndex,endAction,isAnimating);
    }
    //获取指定索引值对应的PageBase
    public CAPageBase GetPageAtIndex(int index)
    {
        if (index < 0 || index >= pages.Count)
        {
            print("跳页面索引值错误");
            return null;
        }
        return pages[index];
    }
}
