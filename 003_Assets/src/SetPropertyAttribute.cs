/*
 * Inspector attribute that stores a display name, set once in its constructor, plus a settable
 * dirty flag.
 */
using UnityEngine;

/** 把一个字段对象设置为属性面板，即可在属性面板显示该字段值。 */
public class SetPropertyAttribute : PropertyAttribute
{
    public SetPropertyAttribute(string name)//属性面板上显示的名称
    {
        Name = name;
    }

    public string Name { get; private set; }
    public bool IsDirty { get; set; }//是否已经改变
}
