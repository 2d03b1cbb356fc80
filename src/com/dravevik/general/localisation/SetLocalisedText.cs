/*
 * Writes a localised string into a TextMeshPro field. Set looks up the translation and falls back
 * to developer text. For non-empty text it mirrors the requested horizontal alignment in
 * right-to-left languages, maps it onto the field's current vertical placement and reverses the
 * characters. Optional upper-casing and line-break removal run last, then the text is assigned.
 */
using I2.Loc;
using System;
using TMPro;

namespace com.dravevik.general.localisation
{
    /// <summary>
    /// Sets only the horizontal alignment; the vertical part always comes from the field's current
    /// alignment.
    /// </summary>
    public enum TargetTextAlignment
    {
        LEFT,
        CENTER,
        RIGHT
    }

    /// <summary>
    /// little static class that's used in to sets up localised text,
    /// this way can be handled by I2 in an input field outside of a prefab
    /// </summary>
    public static class SetLocalisedText
    {
        /// <summary>
        /// textField must not be null. devText is used both for the DevTest language and when the
        /// translation is null or empty, and it may itself be null.
        /// </summary>
        public static void Set(TMP_Text textField, string locID, TargetTextAlignment alignment = TargetTextAlignment.LEFT, bool toUpper = false, string devText = null, bool removeLineBreaks = false)
        {
            string locValue = LocalizationManager.GetTranslation(locID, true, 0, true, false, null, null, true);

            if (LocalizationManager.CurrentLanguage == "DevTest")
            {
                // In the DevTest language the translation is discarded even if one exists.
                locValue = devText;
            }

            if (string.IsNullOrEmpty(locValue))
            {
                locValue = devText;
            }

            // With nothing to show, alignment and the right-to-left flag stay as they were, and
            // the field receives the null or empty value.
            if (!string.IsNullOrEmpty(locValue))
            {
                // Example: LEFT in a right-to-left language becomes RIGHT before the row is
                // matched.
                TargetTextAlignment setPos = GetTargetAlignment(alignment, LocalizationManager.IsRight2Left);

                // The field's current alignment supplies the row, so a field laid out top-right in
                // the inspector stays on the top row.
                textField.alignment = GetAlignment(textField.alignment, setPos);

                if (LocalizationManager.IsRight2Left)
                {
                    textField.isRightToLeftText = true;
                    // Right-to-left text is reversed here, before the upper-case and line-break
                    // steps below.
                    locValue = I2.Loc.I2Utils.ReverseText(locValue);
                }
                else
                {
                    // Reset explicitly because the same field may earlier have been set for a
                    // right-to-left language.
                    textField.isRightToLeftText = false;
                }
            }

            if (toUpper && locValue != null)
            {
                // ToUpper follows the current culture's casing rules.
                locValue = locValue.ToUpper();
            }

            if (removeLineBreaks && locValue != null)
            {
                // Only line-feed characters are removed; carriage returns stay.
                locValue = locValue.Replace("\n", "");
            }

            textField.text = locValue;
        }

        private static TargetTextAlignment GetTargetAlignment(TargetTextAlignment alignment, bool isRightToLeft)
        {
            // Right-to-left languages swap LEFT and RIGHT so the text sits on the mirrored side;
            // CENTER is unchanged.
            if (isRightToLeft)
            {
                switch (alignment)
                {
                    case TargetTextAlignment.LEFT:
                        return TargetTextAlignment.RIGHT;
                    case TargetTextAlignment.CENTER:
                        return TargetTextAlignment.CENTER;
                    case TargetTextAlignment.RIGHT:
                        return TargetTextAlignment.LEFT;
                    default:
                        return alignment;
                }
            }
            
            return alignment;
        }

        private static TextAlignmentOptions GetAlignment(TextAlignmentOptions current, TargetTextAlignment targetAlignment)
        {
            // Keeps the row of the current alignment (top, middle or bottom) and replaces only the
            // column. Example: current BottomRight with target LEFT gives BottomLeft; current Top
            // with target RIGHT gives TopRight.
            switch (targetAlignment)
            {
                case TargetTextAlignment.LEFT:
                    switch (current)
                    {
                        case TextAlignmentOptions.TopLeft:
                            return TextAlignmentOptions.TopLeft;
                        case TextAlignmentOptions.Top:
                            return TextAlignmentOptions.TopLeft;
                        case TextAlignmentOptions.TopRight:
                            return TextAlignmentOptions.TopLeft;
                        case TextAlignmentOptions.Left:
                            return TextAlignmentOptions.Left;
                        case TextAlignmentOptions.Center:
                            return TextAlignmentOptions.Left;
                        case TextAlignmentOptions.Right:
                            return TextAlignmentOptions.Left;
                        case TextAlignmentOptions.BottomLeft:
                            return TextAlignmentOptions.BottomLeft;
                        case TextAlignmentOptions.Bottom:
                            return TextAlignmentOptions.BottomLeft;
                        case TextAlignmentOptions.BottomRight:
                            return TextAlignmentOptions.BottomLeft;
                        // Any other current option, such as a justified or baseline one, falls
                        // back to the middle row.
                        default:
                            return TextAlignmentOptions.Left;
                    }
                case TargetTextAlignment.CENTER:
                    switch (current)
                    {
                        case TextAlignmentOptions.TopLeft:
                            return TextAlignmentOptions.Top;
                        case TextAlignmentOptions.Top:
                            return TextAlignmentOptions.Top;
                        case TextAlignmentOptions.TopRight:
                            return TextAlignmentOptions.Top;
                        case TextAlignmentOptions.Left:
                            return TextAlignmentOptions.Center;
                        case TextAlignmentOptions.Center:
                            return TextAlignmentOptions.Center;
                        case TextAlignmentOptions.Right:
                            return TextAlignmentOptions.Center;
                        case TextAlignmentOptions.BottomLeft:
                            return TextAlignmentOptions.Bottom;
                        case TextAlignmentOptions.Bottom:
                            return TextAlignmentOptions.Bottom;
                        case TextAlignmentOptions.BottomRight:
                            return TextAlignmentOptions.Bottom;
                        default:
                            return TextAlignmentOptions.Center;
                    }
                case TargetTextAlignment.RIGHT:
                    switch (current)
                    {
                        case TextAlignmentOptions.TopLeft:
                            return TextAlignmentOptions.TopRight;
                        case TextAlignmentOptions.Top:
                            return TextAlignmentOptions.TopRight;
                        case TextAlignmentOptions.TopRight:
                            return TextAlignmentOptions.TopRight;
                        case TextAlignmentOptions.Left:
                            return TextAlignmentOptions.Right;
                        case TextAlignmentOptions.Center:
                            return TextAlignmentOptions.Right;
                        case TextAlignmentOptions.Right:
                            return TextAlignmentOptions.Right;
                        case TextAlignmentOptions.BottomLeft:
                            return TextAlignmentOptions.BottomRight;
                        case TextAlignmentOptions.Bottom:
                            return TextAlignmentOptions.BottomRight;
                        case TextAlignmentOptions.BottomRight:
                            return TextAlignmentOptions.BottomRight;
                        default:
                            return TextAlignmentOptions.Right;
                    }
                default:
                    // Reached only by a value outside the three enum members, which leaves the
                    // alignment unchanged.
                    return current;
            }
        }
    }
}
