/*
 * Pairs a language with the sprite array shown for it.
 */
using UnityEngine;

public enum LanguageType { English, French, Spanish, German }

[System.Serializable]
public struct LanguageImages
{
    public LanguageType country;
    public Sprite[] images;
}
