// Stand-in for TextMeshPro's input field (TMPro.TMP_InputField).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get { return m_Text; }
            // Raises no onValueChanged, unlike TextMeshPro.
            set { m_Text = value ?? ""; }
        }
    }
}
