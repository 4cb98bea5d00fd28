/*
 * Serializable data for one font entry: name, display index, price and font asset.
 */
using UnityEngine;

[System.Serializable]
public class FontItemData
{
    public string fontName;
    public int fontShowingIndex;
    public int fontPrice;
    public Font fontValue;
}
