/*
 * Toolbar that sends the create, save, load, upload and close buttons to the map pack edit and
 * load panels, asking for confirmation where unsaved data could be lost or a pack sent. The
 * listeners are registered in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CAcidServerCommon.DB;
using CAcidServerCommon;

public class MapPackToolsBar : MonoBehaviour
{

    public Button createButton;

    public Button saveButton;

    public Button loadButton;

    public Button uploadButton;

    public Button closeButton;

    public MapPackEditPanel mapPackEditPanel;

    public MapPackLoadPanel mapPackLoadPanel;

    void Start()
    {
        RegisteAction();
    }

    public void RegisteAction()
    {
        createButton.onClick.AddListener(
            () =>
            {
                // Asks for confirmation only when a pack is already being edited; otherwise it
                // creates the new pack directly.
                if(mapPackEditPanel.currentMapPackInfo.NotNull())
                {
                    MessageBox.ShowConfirm("新建地图包", "确认要新建一张地图包吗？未保存的更改将丢失", CreateNewPackInfo);
                }
                else
                {
                    CreateNewPackInfo();
                }
            }
            );

        saveButton.onClick.AddListener(
            () =>
            {
                // The overwrite warning comes first; OnSaveMapPackClick then runs its own
                // usability check and file-name dialog.
                MessageBox.ShowConfirm("注意", "如果同名地图包保存会覆盖原有地图包,确认要保存地图包吗?",
                () => {
                    mapPackEditPanel.OnSaveMapPackClick();
                });
            }
            );

        loadButton.onClick.AddListener(
          () =>
          {
              // Reloads the pack list before showing it, so packs saved since the last opening
              // appear.
              mapPackLoadPanel.UpdateModelAndShow();
              mapPackLoadPanel.gameObject.SetActive(true);
          }
          );

        uploadButton.onClick.AddListener(
          () =>
          {
              if (mapPackEditPanel.currentMapPackInfo.IsUseable())
              {
                  MessageBox.ShowConfirm("上传地图包", "确认要上传地图包吗?", UploadCurrentMapPack);
              }
              else
              {
                  MessageBox.ShowHint("错误", "当前地图包无效");;
              }
          }
          );

        closeButton.onClick.AddListener(
          () =>
          {
              Hide();

          }
          );

    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void UploadCurrentMapPack()
    {
        MapPackRequestSendHandle mapPackHandler = new MapPackRequestSendHandle();
        // The result is checked right after the call; a null result and IsSuccess false both show
        // the failure hint.
        var returnResult = mapPackHandler.UploadMapPackInfo(mapPackEditPanel.currentMapPackInfo);
        if (returnResult != null && returnResult.IsSuccess)
        {
            MessageBox.ShowHint("提示", "上传地图包成功");
        }
        else
        {
            MessageBox.ShowHint("错误", "上传地图包失败");
        }
    }

    public void CreateNewPackInfo()
    {
        mapPackEditPanel.OnCreateNewMapPackClick();
    }
}
