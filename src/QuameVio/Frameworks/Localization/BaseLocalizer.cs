using UnityEngine;
using UnityEngine.UI;

namespace QuameVio.Frameworks.Localization
{
    /// <summary>Shows the text of id on its Text, with fields filled into the text's {0}, {1}...</summary>
    public class BaseLocalizer : MonoBehaviour
    {
        public string id;
        public string[] fields;

        [SerializeField] private Text m_text;

        private void OnEnable()
        {
            RefreshText();
        }

        public void RefreshText()
        {
            string text = Localization.GetText(id);
            m_text.text = fields == null || fields.Length == 0 ? text : string.Format(text, fields);
        }
    }
}
