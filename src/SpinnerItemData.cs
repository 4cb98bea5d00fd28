/*
 * Plain serializable data for one spinner: name, showing index, price, sprite, mesh.
 */
#pragma warning disable 0649
using UnityEngine;

[System.Serializable]
public class SpinnerItemData
{
    public string spinnerName;
    public int spinnerShowingIndex;
    public int spinnerPrice;
    public Sprite spinnerSprite;
    public Mesh spinnerMesh;
}
