/*
 * Holds the current language in a static enum, which stays English until Start asks Localization
 * for the detected language's type. CurLanguage exposes it as an int, which LocalizeImage uses as
 * an array index.
 */
using UnityEngine;

public class LocalizingManager : MonoBehaviour
{
	public const string English_ShortName = "EN";
	public const string France_ShortName = "FR";
	public const string Spain_ShortName = "ES";
	public const string Germany_ShortName = "DE";
	public const string Korea_ShortName = "KR";


	private static LanguageType systemLanguage = LanguageType.English;

	public static int CurLanguage
    {
        get
        {
			return (int)systemLanguage;
        }
    }

	private void Start()
	{
		GetLocale();
	}

	private void GetLocale()
    {
		systemLanguage = (LanguageType)Localization.Instance.GetLanguageType();

		Debug.Log("SystemLanguage: " + systemLanguage);
    }

	
}
