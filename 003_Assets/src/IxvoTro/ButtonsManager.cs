/*
 * In-game button handling. The record button is hidden at wake, and its image swaps between the
 * record and stop sprites through isStartRecord. ConfirmBackToMain asks for confirmation before
 * switching to HomeScene.
 */
using UnityEngine;
using UnityEngine.Events;
using IxvoTro;

namespace IxvoTro
{
    public class ButtonsManager : MonoBehaviour
    {
        [SerializeField]
        UnityEngine.UI.Button m_RecordButton;

        UnityEngine.UI.Image m_RecordImage;
        /// <summary>
        /// The button's original sprite, captured in Awake and used as the not-recording image.
        /// </summary>
        Sprite m_RecordSprite;
        [SerializeField]
        Sprite m_StopSprite;

        bool m_IsStartRecord;
        bool isStartRecord
        {
            get { return m_IsStartRecord; }
            set
            {
                m_IsStartRecord = value;
                // The null check lets the setter run before Awake has cached the image.
                if (m_RecordImage!=null)
                {
                    m_RecordImage.sprite = m_IsStartRecord ? m_StopSprite : m_RecordSprite;

                }
            }
        }

        void Awake()
        {
            m_RecordImage = m_RecordButton.GetComponent<UnityEngine.UI.Image>();
            m_RecordSprite = m_RecordImage.sprite;
            //隐藏录制按钮
            m_RecordButton.gameObject.SetActive(false);
            m_RecordButton.onClick.AddListener(OnRecordButtonClick);
            // Runs after the sprite is cached, so the image shows the record sprite.
            isStartRecord = false;
        }

        static UnityAction anf;
        public void ConfirmBackToMain()
        {
			// Title and body come from L10NManager keys, and the body gets a question mark
			// appended. Confirming switches scenes, and no cancel callback is given.
			string title =L10NManager.instance["ui_label_hint"];
			string txt = L10NManager.instance["ui_button_returntomain"];
            MessageBox.ShowConfirm(title,(txt+"?"),
                ()=>SceneSwitcher.SwitchDirect("HomeScene"), null);
        }

        void OnRecordButtonClick()
        {
        }
    }
}
