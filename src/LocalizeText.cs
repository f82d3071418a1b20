/*
 * Fills the Text on the same object with the string for id and, only when fontId is set, its font
 * size; Initiate(string) swaps the id at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizeText : MonoBehaviour
{
	[SerializeField]
	private string id = default;
	[SerializeField]
	private string fontId = string.Empty;


	private void Start()
	{
		Initiate();
	}

	private void Initiate()
	{
		Text text = gameObject.GetComponent<Text>();
		// An id missing from Localization's table leaves the text null.
		text.text = Localization.Instance.GetContent(id);
		
		//폰트사이즈 설정이 있는 경우
		if(!string.IsNullOrEmpty(fontId))
        {
			text.fontSize = Localization.Instance.GetFontSize(fontId);
        }
	}

	public void Initiate(string id)
	{
		this.id = id;
		Initiate();
	}
}
