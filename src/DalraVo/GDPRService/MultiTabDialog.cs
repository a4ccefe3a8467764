using System.Collections.Generic;

using UnityEngine.Events;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// A dialog whose content has tabs, with a neutral button beside the positive and negative
    /// ones and a close button.
    /// </summary>
    public class MultiTabDialog : SimpleDialog
    {
        public Button[] tabButtons;
        public Text[] tabTitleTexts;
        public Button neutralButton;
        public Text neutralButtonText;
        public Button closeButton;

        private readonly List<UnityAction> neutralListeners = new List<UnityAction>();
        private readonly List<UnityAction> closeListeners = new List<UnityAction>();
        private string[] contents;

        protected override void Awake()
        {
            base.Awake();
            neutralButton.onClick.AddListener(delegate () { Press(neutralListeners); });
            closeButton.onClick.AddListener(delegate () { Press(closeListeners, true); });
        }

        /// <summary>
        /// Wires each tab button to show its content.
        /// </summary>
        public void Initialize()
        {
            contents = new string[tabButtons.Length];
            for (int i = 0; i < tabButtons.Length; i++)
            {
                int tab = i;
                tabButtons[i].onClick.RemoveAllListeners();
                tabButtons[i].onClick.AddListener(delegate () { SetContent(contents[tab]); });
            }
        }

        public void SetTabTitle(int tab, string title)
        {
            tabTitleTexts[tab].text = title;
        }

        /// <summary>
        /// Sets a tab's content; the first tab's is shown.
        /// </summary>
        public void SetContent(int tab, string content)
        {
            contents[tab] = content;
            if (tab == 0)
            {
                SetContent(content);
            }
        }

        public void SetNeutralTitle(string title)
        {
            neutralButtonText.text = title;
        }

        public void ActivateNeutralButton(bool active)
        {
            neutralButton.gameObject.SetActive(active);
        }

        public void AddOnNeutralListener(UnityAction listener)
        {
            neutralListeners.Add(listener);
        }

        public void AddOnCloseListener(UnityAction listener)
        {
            closeListeners.Add(listener);
        }

        /// <summary>
        /// Also drops the neutral and close listeners and shows the neutral button again.
        /// </summary>
        public override void Hide()
        {
            base.Hide();
            neutralListeners.Clear();
            closeListeners.Clear();
            neutralButton.gameObject.SetActive(true);
        }
    }
}
