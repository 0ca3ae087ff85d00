/*
 * Vertical virtualized view for story text. Load either takes ready-made lines or wraps a text
 * into lines of at most charsByLine characters. It then sets totalItemCount and calls the base
 * Load, and each DynamicScrollTextItem reads lines by its index.
 */
using UnityEngine;
using UnityEngine.UI;
using Velvero;
using System.Linq;
using System.Text.RegularExpressions;

public class DynamicVScrollText : DynamicScrollView
{
    protected override float contentAnchoredPosition { get { return -_contentRect.anchoredPosition.y; } set { _contentRect.anchoredPosition = new Vector2(_contentRect.anchoredPosition.x, -value); } }
    protected override float contentSize { get { return _contentRect.rect.height; } }
    protected override float viewportSize { get { return _viewportRect.rect.height; } }
    
    public string[] lines          = null;
    internal string srcText        = null;

    
    protected override void Awake()
    {
        base.Awake();
        this._direction  = Direction.Vertical;
        this._itemSize   = this.itemPrototype.rect.height;
    }
    
    public void Load(string[] lines)
    {
        this.lines = lines;
        // The count is set before the base Load runs, so the new count is in place when it does.
        this.totalItemCount = lines.Length;
        this.Load();
    }
    
    public void Load(string text)
    {
        this.srcText = text;

        var _cxline = this.charsByLine;
        // Each match skips leading whitespace and takes the longest run of 1 to charsByLine
        // characters that is followed by whitespace or the end of the text, so lines break at
        // spaces. Example with charsByLine 5: "aa bb cc" gives "aa bb" and "cc". Since a newline
        // counts as whitespace, it also ends a line. A longer run with no whitespace (a long word,
        // Japanese prose) is cut after charsByLine characters: "aaaaaaa" gives "aaaaa" and "aa".
        var _pattern = @"\s*(.{1," + charsByLine + @"}(?=\s|$)|.{" + charsByLine + @"})";

        this.lines = Regex.Matches(text, _pattern)
        .Cast<Match>()
        .Select(m => m.Groups[1].Value)
        .ToArray();
        
        Debug.LogFormat("Your story has {0} lines for {1} cxline", this.lines.Length, _cxline);

        this.totalItemCount = this.lines.Length;
        this.Load();
    }
}
