using UnityEngine;
using TMPro;

public class Translator : MonoBehaviour
{
	public string translationId;

	/// <summary>
	/// The text is set once, at Start. The UI TextMeshProUGUI is checked first, then the 3D
	/// TextMeshPro.
	/// </summary>
	void Start()
	{
		TextMeshProUGUI t = GetComponent<TextMeshProUGUI>();
		if(t!=null)
		{
			t.text = Translations.translate(translationId);
		}else
		{
			TextMeshPro tt = GetComponent<TextMeshPro>();
			if(tt!=null)
			{
				tt.text = Translations.translate(translationId);
			}else
			{
				Debug.Log("***NO TEXTFIELD FOUND");
			}
		}
	}
}
