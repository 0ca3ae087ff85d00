/*
 * Fills one row with the story line at its index; the scroll view must be a DynamicVScrollText, or
 * the cast throws.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Velvero;

public class DynamicScrollTextItem : UIBehaviour, IDynamicScrollViewItem
{
    public Text line;
    
    public void onUpdateItem(int index, DynamicScrollView scrollView)
    {
        line.text            = string.Format("{0}", ((DynamicVScrollText)scrollView).lines[index]);
    }
}
