/*
 * Builds and shows a modal dialog with a chosen number of text fields, with or without a small
 * title above each field. The builder instantiates the fields, picks a grid layout for the chosen
 * style and grows the window to fit them, and Show then fills in titles, hints, default values and
 * password masking. OK copies every field into a results array and passes it on only after the
 * dialog has finished hiding.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InputBox : MessageBox
{
    [HideInInspector]
    public List<InputField> inputFields = new List<InputField>();
    #region private api
    static InputBox CreateInputBox(IBType type = IBType.WithSubTitle, int inputFieldCount = 1)
    {
        GameObject ibGo = Instantiate(PrefabRepertory.instance.inputBox, PrefabRepertory.instance.globalUIRoot, false);
        InputBox ib = ibGo.GetComponent<InputBox>();
        //创建多个inputfield预制体
        GameObject inputFieldPrefab = type == IBType.WithSubTitle ? PrefabRepertory.instance.titledInputFieldPrefab : PrefabRepertory.instance.inputFieldPrefab;
        RectTransform inputFieldsRoot = ib.window.Find("InputFieldRoot").GetComponent<RectTransform>();
        for (int i = 0; i < inputFieldCount; i++)
        {
            GameObject ifGo = Instantiate(inputFieldPrefab, inputFieldsRoot, false);
            InputField inputFieldTmp = ifGo.GetComponent<InputField>();
            ib.inputFields.Add(inputFieldTmp);
        }
        RectTransform ifrRect = ib.window.GetComponent<RectTransform>();
        GridLayoutGroup ifrGridLayout = inputFieldsRoot.GetComponent<GridLayoutGroup>();
        // The untitled style uses wider, shorter cells with less left padding than the titled
        // style.
        if (type == IBType.WithoutSubTitle)
        {
            ifrGridLayout.padding.left = 15;
            ifrGridLayout.cellSize = new Vector2(313.0f, 40.0f);
        }
        else
        {
            ifrGridLayout.padding.left = 80;
            ifrGridLayout.cellSize = new Vector2(265.0f, 50.0f);
        }
        // The extra height covers every cell plus one spacing gap before each cell and after the
        // last; two untitled fields with a spacing of 10 add 40*2 + 10*3 = 110.
        float deltaHeight = ifrGridLayout.cellSize.y * inputFieldCount + ifrGridLayout.spacing.y * (inputFieldCount + 1);

        ifrRect.sizeDelta += new Vector2(0, deltaHeight);
        // Kept inactive so that Show can fill it in before it appears.
        ib.gameObject.SetActive(false);
        return ib;
    }
    public static void Show(IBType type, int inputFieldCount, string title, string[] subTitles, string[] defaultVaules, string[] subHints, bool[] isPwd, UnityAction<string[]> okAction, UnityAction cancelAction)
    {
        // Each array argument is indexed from zero up to inputFieldCount, so it needs at least
        // that many entries, except subTitles, which is only read for the titled style and may be
        // null otherwise.
        string[] results = new string[inputFieldCount];
        InputBox ib = CreateInputBox(type, inputFieldCount);
        for (int i = 0; i < inputFieldCount; i++)
        {
            if (type == IBType.WithSubTitle)
                ib.inputFields[i].transform.Find("TitleLabel").GetComponent<Text>().text = subTitles[i];
            (ib.inputFields[i].placeholder as Text).text = subHints[i];
            ib.inputFields[i].text = defaultVaules[i];
            ib.inputFields[i].inputType = isPwd[i] ? InputField.InputType.Password : InputField.InputType.Standard;
        }
        ib.gameObject.SetActive(true);
        ib.fullScreenMask.FadeIn(null, 0.25f);
        ib.BounceIn(null, 0.25f);
        ib.titleLabel.text = title;
        //添加按钮响应事件
        ib.okButton.onClick.AddListener(() =>
        {
            for (int i = 0; i < inputFieldCount; i++)
            {
                results[i] = ib.inputFields[i].text;
            }
            // The results are passed to okAction only after the hide animation has finished.
            ib.Hide(() => { okAction(results); });
        });
        ib.cancelButton.onClick.AddListener(() =>
        {
            ib.Hide(cancelAction);
        });
    }
    public static void ShowSingleWithOutSubTitle(string title, string defaultValue, string hint, bool isPwd, UnityAction<string> okAction)
    {
        // Passes null for the subtitles, which the untitled style never reads, and passes null as
        // the cancel action.
        Show(IBType.WithoutSubTitle, 1, title, null,
            new string[] { defaultValue }, new string[] { hint }, new bool[] { isPwd },
            (results) => { okAction(results[0]); }, null);
    }
    #endregion
}
