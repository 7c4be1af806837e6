/*
 * Asset that holds the hat, face, body and limb sprite arrays ShopControl indexes.
 */
using UnityEngine;

[System.Serializable] [CreateAssetMenu(fileName = "skinManager", menuName = "SkinManager", order = 0)]
public class SkinManager : ScriptableObject
{
    public Sprite[] hatSpritePieces,
    faceSpritePieces,
    bodySpritePieces,
    armSpritePieces;
}
