/*
 * Extends SimpleDialog with one Toggle. The Toggle's object can be hidden, and its on state is set
 * and read straight on that component, with no listener of its own.
 */
using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// A dialog with a toggle.
    /// </summary>
    public class ToggleDialog : SimpleDialog
    {
        public Toggle toggle;

        public void ActivateToggle(bool active)
        {
            toggle.gameObject.SetActive(active);
        }

        public void SetToggle(bool isOn)
        {
            toggle.isOn = isOn;
        }

        public bool GetToggle()
        {
            return toggle.isOn;
        }
    }
}
