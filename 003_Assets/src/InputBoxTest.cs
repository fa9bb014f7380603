/*
 * Show opens a single-field input box asking for a password and prints the string its callback
 * receives.
 */
using UnityEngine;
using UnityEngine.Events;

public class InputBoxTest : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public void Show()
    {
        InputBox.ShowSingleWithOutSubTitle("请输入密码", string.Empty, "请输入密码", false, (string pwd) =>
        {
            print(pwd);
        });
    }
}
