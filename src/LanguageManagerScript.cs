/*
 * At Start, sets each listed label's text from GameManager.GM.language.GetLockit keyed by its
 * name, skipping entries with no text component or an empty name.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageManagerScript : MonoBehaviour {

	[SerializeField]
	List<LabelInfo> listOfText = null;

	void Start () {
		FillListOfText();
	}

	void FillListOfText()
	{
		foreach (LabelInfo textInfo in listOfText) {
			if (textInfo.text != null)
			{
				if (textInfo.name != "") {
					textInfo.text.text = GameManager.GM.language.GetLockit (textInfo.name);
				}
			}
		}
	}
}
