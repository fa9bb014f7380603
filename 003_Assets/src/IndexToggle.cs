/*
 * Toggle whose index is its current sibling position under its parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class IndexToggle : Toggle {
    public int index
    {
        get
        {
            return this.transform.GetSiblingIndex();
        }
    }
}
