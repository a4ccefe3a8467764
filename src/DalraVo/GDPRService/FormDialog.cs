using UnityEngine.UI;

namespace DalraVo.GDPRService
{
    /// <summary>
    /// A dialog with an input field.
    /// </summary>
    public class FormDialog : SimpleDialog
    {
        public InputField inputField;

        public void Clear()
        {
            inputField.text = string.Empty;
        }

        public string GetData()
        {
            return inputField.text;
        }
    }
}
