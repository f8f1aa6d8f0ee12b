// Stand-in for TMPro (TextMesh Pro): text components that keep their values, with link tags parsed out of the text.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Right = 516,
        Center = 514,
        MidlineLeft = 4097
    }

    public class TMP_FontAsset : ScriptableObject
    {
        /// <summary>The font's default material, which a text takes when the font is set.</summary>
        public Material material;
    }

    /// <summary>
    /// One &lt;link="id"&gt;…&lt;/link&gt; of a text; indexes count visible characters (tags removed).
    /// </summary>
    public struct TMP_LinkInfo
    {
        public int linkTextfirstCharacterIndex;
        public int linkTextLength;
        internal string linkId;

        public string GetLinkID()
        {
            return linkId;
        }
    }

    /// <summary>
    /// What the text holds once its tags are read: visible character count and links.
    /// </summary>
    public class TMP_TextInfo
    {
        public int characterCount;
        public int linkCount;
        public TMP_LinkInfo[] linkInfo = Array.Empty<TMP_LinkInfo>();

        internal static TMP_TextInfo Parse(string text)
        {
            TMP_TextInfo info = new TMP_TextInfo();
            List<TMP_LinkInfo> links = new List<TMP_LinkInfo>();
            string openId = null;
            int openStart = 0;
            int visible = 0;
            for (int i = 0; i < text.Length; i++)
            {
                int close = text[i] == '<' ? text.IndexOf('>', i) : -1;
                if (close < 0)
                {
                    visible++;
                    continue;
                }
                string tag = text.Substring(i + 1, close - i - 1).Trim();
                if (tag.StartsWith("link=", StringComparison.OrdinalIgnoreCase))
                {
                    openId = tag.Substring(5).Trim('"', '\'');
                    openStart = visible;
                }
                else if (openId != null && tag.Equals("/link", StringComparison.OrdinalIgnoreCase))
                {
                    links.Add(new TMP_LinkInfo { linkId = openId, linkTextfirstCharacterIndex = openStart, linkTextLength = visible - openStart });
                    openId = null;
                }
                i = close;
            }
            info.characterCount = visible;
            info.linkInfo = links.ToArray();
            info.linkCount = links.Count;
            return info;
        }
    }

    /// <summary>
    /// Base of the TextMesh Pro text components.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected TMP_FontAsset m_fontAsset;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected Color m_outlineColor = Color.black;

        private TMP_TextInfo m_textInfo;

        /// <summary>The text with its rich-text tags; null is kept as empty.</summary>
        public virtual string text
        {
            get { return m_text; }
            set
            {
                string next = value ?? string.Empty;
                if (m_text != next)
                {
                    m_text = next;
                    m_textInfo = null;
                    SetVerticesDirty();
                }
            }
        }

        /// <summary>Setting a font also takes the font's material.</summary>
        public TMP_FontAsset font
        {
            get { return m_fontAsset; }
            set
            {
                if (m_fontAsset == value)
                {
                    return;
                }
                m_fontAsset = value;
                if (value != null)
                {
                    m_sharedMaterial = value.material;
                }
                SetAllDirty();
            }
        }

        public Material fontSharedMaterial
        {
            get { return m_sharedMaterial; }
            set
            {
                m_sharedMaterial = value;
                SetMaterialDirty();
            }
        }

        public Material fontMaterial
        {
            get { return m_sharedMaterial; }
            set
            {
                m_sharedMaterial = value;
                SetMaterialDirty();
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set
            {
                m_fontSize = value;
                SetVerticesDirty();
            }
        }

        public TextAlignmentOptions alignment
        {
            get { return m_textAlignment; }
            set
            {
                m_textAlignment = value;
                SetVerticesDirty();
            }
        }

        public Color outlineColor
        {
            get { return m_outlineColor; }
            set
            {
                m_outlineColor = value;
                SetMaterialDirty();
            }
        }

        /// <summary>Characters and links of the current text.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_textInfo == null)
                {
                    m_textInfo = TMP_TextInfo.Parse(m_text);
                }
                return m_textInfo;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>
    /// Extra mesh a text uses for glyphs from fallback fonts or sprites.
    /// </summary>
    public class TMP_SubMeshUI : MaskableGraphic
    {
    }

    public static class TMP_TextUtilities
    {
        /// <summary>
        /// Index in textInfo.linkInfo of the link under a screen position, or -1. There is no text
        /// layout here, so the visible characters are taken as spread evenly along one line across
        /// the text's rect.
        /// </summary>
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            RectTransform rectTransform = text.rectTransform;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, position, camera, out local))
            {
                return -1;
            }
            Rect rect = rectTransform.rect;
            TMP_TextInfo info = text.textInfo;
            if (info.characterCount == 0 || rect.width <= 0f || rect.height <= 0f
                || local.x < rect.x || local.x > rect.x + rect.width || local.y < rect.y || local.y > rect.y + rect.height)
            {
                return -1;
            }
            int character = Math.Min((int)((local.x - rect.x) / rect.width * info.characterCount), info.characterCount - 1);
            for (int i = 0; i < info.linkCount; i++)
            {
                TMP_LinkInfo link = info.linkInfo[i];
                if (character >= link.linkTextfirstCharacterIndex && character < link.linkTextfirstCharacterIndex + link.linkTextLength)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
