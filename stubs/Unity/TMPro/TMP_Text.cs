// Stand-in for TextMeshPro's text (TMPro.TMP_Text, TextMeshProUGUI, TMP_TextInfo, TMP_WordInfo, TMP_TextUtilities).
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The host points at a word where this plain layout puts it.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("example")]

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        // Plain layout: every visible character is this wide, every line this high.
        internal const float CharacterWidth = 10f;
        internal const float LineHeight = 20f;

        [SerializeField] private string m_text = "";
        private TMP_TextInfo layout;
        private string layoutText;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public TMP_TextInfo textInfo
        {
            get
            {
                // Lays the text out again whenever it changed since the last layout, unlike
                // TextMeshPro, whose textInfo only refreshes on a mesh update.
                if (layout == null || layoutText != m_text)
                {
                    ForceMeshUpdate();
                }
                return layout;
            }
        }

        /// <summary>
        /// Both arguments are ignored and only the layout is rebuilt; no mesh is made.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            layoutText = m_text;
            layout = TMP_TextInfo.Parse(this, m_text ?? "");
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_TextInfo
    {
        public int characterCount;
        public int lineCount;
        public int wordCount;
        public TMP_WordInfo[] wordInfo;

        // Drops rich-text tags, splits lines at '\n', and collects words (letters, digits, marks, '-' and apostrophes).
        internal static TMP_TextInfo Parse(TMP_Text owner, string source)
        {
            StringBuilder visible = new StringBuilder();
            List<int> lines = new List<int>();
            List<int> columns = new List<int>();
            int line = 0;
            int column = 0;
            for (int i = 0; i < source.Length; i++)
            {
                char c = source[i];
                if (c == '<')
                {
                    int close = source.IndexOf('>', i + 1);
                    int reopen = source.IndexOf('<', i + 1);
                    if (close > i + 1 && (reopen < 0 || reopen > close))
                    {
                        i = close;
                        continue;
                    }
                }
                visible.Append(c);
                lines.Add(line);
                columns.Add(column);
                if (c == '\n')
                {
                    line++;
                    column = 0;
                }
                else
                {
                    column++;
                }
            }

            string chars = visible.ToString();
            List<TMP_WordInfo> words = new List<TMP_WordInfo>();
            int start = -1;
            for (int i = 0; i <= chars.Length; i++)
            {
                bool inWord = i < chars.Length && IsWordCharacter(chars[i]);
                if (inWord && start < 0)
                {
                    start = i;
                }
                else if (!inWord && start >= 0)
                {
                    words.Add(new TMP_WordInfo(owner, chars.Substring(start, i - start), start, i - 1, lines[start], columns[start]));
                    start = -1;
                }
            }

            TMP_TextInfo info = new TMP_TextInfo();
            info.characterCount = chars.Length;
            info.lineCount = chars.Length == 0 ? 0 : line + 1;
            info.wordCount = words.Count;
            // The array holds exactly wordCount entries, while TextMeshPro's is often longer.
            info.wordInfo = words.ToArray();
            return info;
        }

        private static bool IsWordCharacter(char c)
        {
            UnicodeCategory category = char.GetUnicodeCategory(c);
            return char.IsLetterOrDigit(c) || c == '-' || c == '\'' || c == '\u2019'
                || category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.SpacingCombiningMark;
        }
    }

    public struct TMP_WordInfo
    {
        public TMP_Text textComponent;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;
        internal string word;
        internal int line;
        internal int column;

        internal TMP_WordInfo(TMP_Text owner, string word, int first, int last, int line, int column)
        {
            textComponent = owner;
            this.word = word;
            firstCharacterIndex = first;
            lastCharacterIndex = last;
            characterCount = last - first + 1;
            this.line = line;
            this.column = column;
        }

        public string GetWord()
        {
            return word;
        }
    }

    public static class TMP_TextUtilities
    {
        // Screen and world are the same plane here; the camera is not needed.
        public static int FindIntersectingWord(TMP_Text text, Vector3 position, Camera camera)
        {
            TMP_TextInfo info = text.textInfo;
            Vector3 origin = text.transform.position;
            for (int i = 0; i < info.wordCount; i++)
            {
                TMP_WordInfo word = info.wordInfo[i];
                float left = origin.x + word.column * TMP_Text.CharacterWidth;
                float right = left + word.characterCount * TMP_Text.CharacterWidth;
                float top = origin.y - word.line * TMP_Text.LineHeight;
                float bottom = top - TMP_Text.LineHeight;
                if (position.x >= left && position.x <= right && position.y <= top && position.y >= bottom)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
