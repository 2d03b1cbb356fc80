/*
 * PlayMaker action that parses a string variable as a float with the invariant culture and writes
 * the result into a float variable, once on entry or on every update when everyFrame is set.
 */
using System;
using System.Globalization;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;

namespace com.dravevik.playmaker
{
    [ActionCategoryAttribute(ActionCategory.Convert)]
    public class ConvertStringToFloat : FsmStateAction
    {
        [RequiredFieldAttribute]
        [UIHint(UIHint.Variable)]
        [TooltipAttribute("Variable to set.")]
        public FsmFloat floatVariable;
        [RequiredFieldAttribute]
        [TooltipAttribute("Value to set it to.")]
        public FsmString stringValue;
        [TooltipAttribute("Perform this action every frame. Useful if the Value is changing.")]
        public bool everyFrame;

        public override void Reset()
        {
            floatVariable = null;
            stringValue = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoConversion();

            // Without everyFrame the action finishes at once; with it, OnUpdate repeats the parse
            // each frame.
            if (!everyFrame)
            {
                Finish();
            }
        }


        public override void OnUpdate()
        {
            DoConversion();
        }
        
        private void DoConversion()
        {
            string valToParse = stringValue.Value;
            float result = 0;
            // The invariant culture makes '.' the decimal point and ',' the group separator
            // whatever the system locale, so "  -1,234.5  " gives -1234.5 and "2.5e3" gives 2500.
            bool didParse = float.TryParse(valToParse,
                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite |
                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands |
                NumberStyles.AllowExponent,
                NumberFormatInfo.InvariantInfo, out result);
            // A string that fails to parse leaves floatVariable at its previous value rather than
            // writing 0.
            if (didParse)
            {
                floatVariable.Value = result;
            }
        }
    }
}
