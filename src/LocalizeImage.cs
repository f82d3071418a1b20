/*
 * Shows the first sprite of the languageSprites entry at index LocalizingManager.CurLanguage, and
 * falls back to entry 0's first sprite when that sprite is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeImage : MonoBehaviour
{
	public Image target;
	public LanguageImages[] languageSprites;

	private void Start()
	{
		Initiate();

		if (target.sprite == null)
		{
			target.sprite = languageSprites[0].images[0];
		}
	}

	private void Initiate()
	{
		target.sprite = languageSprites[LocalizingManager.CurLanguage].images[0];
	}
}
