/*
 * A PlayMaker action that maps a number to an I2 Localization language name, makes that language
 * current, relocalizes everything and finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;


namespace com.dravevik.playmaker
{
public class PMSetLanguageFromID : FsmStateAction {

	public FsmInt	languageID;

	public override void OnEnter()
	{
		switch(languageID.Value)
		{
		case 1:
			I2.Loc.LocalizationManager.CurrentLanguage = "English";
			break;
		case 2:
			I2.Loc.LocalizationManager.CurrentLanguage = "French";
			break;
		case 3:
			I2.Loc.LocalizationManager.CurrentLanguage = "German";
			break;
		case 4:
			I2.Loc.LocalizationManager.CurrentLanguage = "Spanish";
			break;
		case 5:
			I2.Loc.LocalizationManager.CurrentLanguage = "Portuguese (Brazil)";
			break;
		// Any id outside 1 to 5, including 0 and negative values, falls back to English, the same
		// as 1.
		default:
			I2.Loc.LocalizationManager.CurrentLanguage = "English";
			break;
		}

		I2.Loc.LocalizationManager.LocalizeAll(true);
		Finish();
	}

}

}
