/*
 * Shows the dialogue box: a speaker label sized to the name, the body text, and background images
 * whose opacity follows the user's dialog-box alpha. Body text is either set at once or, when
 * typing animation is in use, revealed by an iTween tween named "typeLetters". That tween drives
 * onTypeLetter and ends in onTypeLetterEnd, and typeWriting is true while it runs. RichParser
 * strips rich-text tags once, then rebuilds any visible prefix with its tags re-closed, so partly
 * shown text stays valid markup. The font-size preference lives in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo {
public class GameTextUI : GNUIGameComponent {
    [SerializeField]
    RectTransform speakerBox;
    [SerializeField]
    Text speakerName;
    [SerializeField]
    public Text context;

    private bool UseTypeAnimation = false;
    private const string TXT_BG = "textbg";
    private const string SPEAKER_BG = "speakerbg";
    public Image textbg;
    public Image speakerbg;
    private RichParser m_richParser;
    private float _alpha = 1;
    public static bool useBigFont {
        get {
            // A missing key is written as 0 and saved, so the first read also stores the
            // small-font default.
            if(!PlayerPrefs.HasKey(nameof(useBigFont))) {
                PlayerPrefs.SetInt(nameof(useBigFont), 0);
                PlayerPrefs.Save();
                return false;
            }
            return PlayerPrefs.GetInt(nameof(useBigFont)) == 1;
        }
        set {
            PlayerPrefs.SetInt(nameof(useBigFont), value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public static int bigFontSize = 34;
    public static int smallFontSize = 30;
    bool typeWriting = false;
    float m_lastSpeed = 0f;
    public bool TypeWriting {
        get {
            return typeWriting;
        }
    }

    public override void Init() {
        base.Init();
        //以下で初期化
        SetSpeakerName(string.Empty);
        SetContext(string.Empty, false);

        // Searches inactive children too, and a serialized reference takes priority. This must run
        // before the alpha is applied below, because the alpha only reaches images that are
        // already assigned.
        var imgs = GetComponentsInChildren<Image>(true).ToList();
        if(!textbg) {
            textbg = imgs.FirstOrDefault(img => {
                return img.name == TXT_BG;
            });
        }
        if(!speakerbg) {
            speakerbg = imgs.FirstOrDefault(img => {
                return img.name == SPEAKER_BG;
            });
        }

        //画像のalpha値を変更する
        dialogBoxAlpha = SingletonMonoBehaviour<UserDataManager>.Instance.UserLocal.DialogBoxAlpha;
        context.fontSize = useBigFont ? bigFontSize : smallFontSize;
    }

    void OnDestroy() {
        iTween.StopByName("typeLetters");
    }

    void Update() {
    }

    public void OnPause() {
        SingletonMonoBehaviour<GameManager>.Instance.Pause();
    }

    public void SetSpeakerName(string name) {
        if(name != null && name.Length > 0) {
            // Pads short names with spaces to give the box a minimum width. For example, "Ann"
            // gets 7 trailing spaces and the box is sized for 10 characters.
            if(name.Length < 10)
                name = name + new string(' ', 10 - name.Length); //Set minimum character size to 10
            speakerBox.gameObject.SetActive(true);
            speakerName.text = name;
            AdjustSpeakerBox();
        } else {
            speakerBox.gameObject.SetActive(false);
        }
    }

    void AdjustSpeakerBox() {
        speakerBox.sizeDelta = new Vector2(speakerName.preferredWidth, speakerBox.sizeDelta.y);
    }

    void onTypeLetter(int index) {
        // An empty parsed text, or any index at or past the end, finishes the reveal instead.
        if(m_richParser.Length > 0 && index < m_richParser.Length) {
            context.text = m_richParser.GetText(index);
        } else {
            onTypeLetterEnd();
        }
    }

    public void CompleteTypeAnimation() {
        iTween.StopByName("typeLetters");
        onTypeLetterEnd();
    }

    void onTypeLetterEnd() {
        context.text = m_richParser.GetText(m_richParser.Length);
        typeWriting = false;
    }

    void StartTypeAnimation(float speed) {
        typeWriting = true;
        // Duration scales with the visible length: 200 visible characters at the default speed of
        // 0.01 take 2 seconds. OnDestroy, CompleteTypeAnimation and SetContext stop the tween by
        // this name.
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", m_richParser.Length, "time", m_richParser.Length * speed, "onupdate", "onTypeLetter", "oncomplete", "onTypeLetterEnd", "name", "typeLetters"));
    }

    public void SetContext(string text, bool animated, float speed = 0.01f) {
        // With UseTypeAnimation false, the text is set directly. When it is true, an unanimated
        // call also stops a running reveal so it cannot overwrite the new text.
        if(UseTypeAnimation) {
            if(animated) {
                m_richParser = new RichParser(text);
                m_lastSpeed = speed;
                StartTypeAnimation(speed);
            } else {
                iTween.StopByName("typeLetters");
                context.text = text;
            }
        } else {
            context.text = text;
        }
    }

    public void RestartAnimation() {
        if(UseTypeAnimation)
            StartTypeAnimation(m_lastSpeed);
    }

    private void SetImgAlpha(Image img, float alpha) {
        if(!img) return;
        // Clamps to 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
        alpha = System.Math.Max(System.Math.Min(alpha, 1), 0);
        var color = img.color;
        color.a = alpha;
        img.color = color;
    }

    // 現在保持しているalpha値を画像へ反映する。ユーザ設定画面で調整した値がここで使用される。
    private void UpdateBoxAlpha() {
        SetImgAlpha(textbg, _alpha);
        SetImgAlpha(speakerbg, _alpha);
    }

    public float dialogBoxAlpha {
        get { return _alpha; }
        set {
            _alpha = value;
            UpdateBoxAlpha();
        }
    }

    /// <summary>
    /// Example: "a&lt;b&gt;cd&lt;/b&gt;e" becomes Text "acde" with one tag running from 1 to 3, so
    /// Length counts only visible characters.
    /// </summary>
    public class RichParser {
        public string Text;
        List<Tag> m_tags;

        class Tag {
            public int from, to;
            public string open, close;
        }

        public RichParser(string text) {
            Text = text;
            m_tags = new List<Tag>();

            int searchStartIndex = -1;
            // Each tag is removed once found, and searchStartIndex moves back by the tag's length
            // so the next search starts where the tag was. A '<' with no later '>' ends parsing
            // and leaves the rest as plain text.
            for(; ; ) {
                searchStartIndex = Text.IndexOf('<', searchStartIndex + 1);
                if(searchStartIndex < 0)
                    break;
                int tagStartIndex = searchStartIndex;

                searchStartIndex = Text.IndexOf('>', searchStartIndex + 1);
                if(searchStartIndex < 0)
                    break;
                int tagLength = searchStartIndex + 1 - tagStartIndex;

                // A closing tag closes the most recently opened tag that is still open. If no tag
                // is open, the closing tag stays in Text as ordinary characters and the search
                // continues after it.
                if(Text[tagStartIndex + 1] == '/') {
                    bool didClosing = false;
                    for(int i = m_tags.Count - 1; i >= 0; i--) {
                        if(m_tags[i].to < 0) {
                            m_tags[i].to = tagStartIndex;
                            m_tags[i].close = Text.Substring(tagStartIndex, tagLength);
                            didClosing = true;
                            break;
                        }
                    }
                    if(didClosing == false)
                        continue;

                } else {
                    var tag = new Tag();
                    tag.open = Text.Substring(tagStartIndex, tagLength);
                    tag.from = tagStartIndex;
                    // -1 marks the tag as still open. A tag that is never closed gets only its
                    // opening text back in GetText.
                    tag.to = -1;
                    m_tags.Add(tag);
                }

                Text = Text.Remove(tagStartIndex, tagLength);
                searchStartIndex -= tagLength;
            }
        }

        public int Length {
            get { return Text.Length; }
        }

        public string GetText(int length) {
            if(length <= 0)
                return string.Empty;
            if(length > Length)
                length = Length;

            var s = Text.Substring(0, length);

            // Tags that start before the cut are restored from last to first: the close tag goes
            // at its end position, clamped to the cut, then the open tag goes at its start. For
            // "a<b>cd</b>e" at length 2, "ac" becomes "ac</b>" and then "a<b>c</b>". The close tag
            // goes after the markup already restored for the tags inside this one, so
            // "<i><b>cd</b></i>" comes back whole.
            for(int i = m_tags.Count - 1; i >= 0; i--) {
                if(m_tags[i].from < length) {
                    if(m_tags[i].to >= 0) {
                        int to = m_tags[i].to > length ? length : m_tags[i].to;
                        int at = to;
                        for(int j = i + 1; j < m_tags.Count; j++) {
                            if(m_tags[j].from < to)
                                at += m_tags[j].open.Length + m_tags[j].close.Length;
                        }
                        s = s.Insert(at, m_tags[i].close);
                    }
                    s = s.Insert(m_tags[i].from, m_tags[i].open);
                }
            }

            // When the cut falls inside a word, the rest of that word is appended in fully
            // transparent colour, so the partly shown word already takes its full width. For
            // "hello world" at length 3, the result is "hel" followed by a transparent "lo".
            if(length < Length && !Char.IsWhiteSpace(Text[length - 1]) && !Char.IsWhiteSpace(Text[length])) {
                s = s.Insert(s.Length, "<color=#00000000>");
                for(int i = length; i <= Length; i++) {
                    if(i == Length || Char.IsWhiteSpace(Text[i])) {
                        s = s.Insert(s.Length, Text.Substring(length, i - length));
                        break;
                    }
                }
                s = s.Insert(s.Length, "</color>");
            }
            return s;
        }
    }
}
}
