/*
 * PlayMaker action that maps I2 Localization's current language name to a number: English 1,
 * French 2, German 3, Spanish 4, Portuguese (Brazil) 5.
 */
using HutongGames.PlayMaker;
using I2.Loc;
using UnityEngine;

namespace com.dravevik.playmaker
{
    public class PMGetLanguageID : FsmStateAction
    {
        public FsmInt languageID;

        public override void OnEnter()
        {
            // Any other language name leaves languageID at its previous value.
            switch (LocalizationManager.CurrentLanguage)
            {
                case "English":
                    languageID.Value = 1;
                    break;
                case "French":
                    languageID.Value = 2;
                    break;
                case "German":
                    languageID.Value = 3;
                    break;
                case "Spanish":
                    languageID.Value = 4;
                    break;
                case "Portuguese (Brazil)":
                    languageID.Value = 5;
                    break;
            }
            Finish();
        }
    }
}
