/*
 * Replaces the text of a TextMeshPro UI or world text component on this object with the
 * translation of translationId, once, at Start.
 */
using UnityEngine;
using TMPro;

public class Translator : MonoBehaviour
{
	public string translationId;

	void Start()
	{
		TextMeshProUGUI uiText = GetComponent<TextMeshProUGUI>();
		if(uiText!=null)
		{
			uiText.text = Translations.translate(translationId);
		}else
		{
			TextMeshPro worldText = GetComponent<TextMeshPro>();
			if(worldText!=null)
			{
				worldText.text = Translations.translate(translationId);
			}else
			{
				Debug.Log("***NO TEXTFIELD FOUND");
			}
		}
	}
}
