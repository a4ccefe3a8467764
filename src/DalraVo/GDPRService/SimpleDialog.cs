using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// A dialog with a title, a content and a positive and a negative button. A button press hides
    /// the dialog, then runs the listeners it had, so a listener may show the dialog anew.
    /// </summary>
    public class SimpleDialog : MonoBehaviour
    {
        public Text titleText;
        public Text contentText;
        public Button positiveButton;
        public Text positiveButtonText;
        public Button negativeButton;
        public Text negativeButtonText;
        public Button backgroundButton;

        private readonly List<UnityAction> positiveListeners = new List<UnityAction>();
        private readonly List<UnityAction> negativeListeners = new List<UnityAction>();
        private bool cancelable;
        private bool autoHide = true;

        protected virtual void Awake()
        {
            positiveButton.onClick.AddListener(delegate () { Press(positiveListeners); });
            negativeButton.onClick.AddListener(delegate () { Press(negativeListeners); });
            backgroundButton.onClick.AddListener(delegate () { if (cancelable) Hide(); });
        }

        public void SetTitle(string title)
        {
            titleText.text = title;
        }

        public void SetContent(string content)
        {
            contentText.text = content;
        }

        public void SetPositiveTitle(string title)
        {
            positiveButtonText.text = title;
        }

        public void SetNegativeTitle(string title)
        {
            negativeButtonText.text = title;
        }

        public void ActivateNegativeButton(bool active)
        {
            negativeButton.gameObject.SetActive(active);
        }

        /// <summary>
        /// A cancelable dialog closes on a background press without running any listener.
        /// </summary>
        public void SetCancelable(bool cancelable)
        {
            this.cancelable = cancelable;
        }

        /// <summary>
        /// With auto hide off a press runs the listeners and leaves the dialog open.
        /// </summary>
        public void SetAutoHide(bool autoHide)
        {
            this.autoHide = autoHide;
        }

        public void AddOnPositiveListener(UnityAction listener)
        {
            positiveListeners.Add(listener);
        }

        public void AddOnNegativeListener(UnityAction listener)
        {
            negativeListeners.Add(listener);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the dialog, drops its listeners and hides the negative button again.
        /// </summary>
        public virtual void Hide()
        {
            gameObject.SetActive(false);
            positiveListeners.Clear();
            negativeListeners.Clear();
            negativeButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the dialog when auto hide is on or hide is asked, then runs the listeners it had.
        /// </summary>
        protected void Press(List<UnityAction> listeners, bool hide = false)
        {
            UnityAction[] pressed = listeners.ToArray();
            if (autoHide || hide)
            {
                Hide();
            }
            foreach (UnityAction listener in pressed)
            {
                listener();
            }
        }
    }
}
