/*
 * Logs how the string "0.4" parses as a float under the current culture and under the en, fr and
 * es cultures, using the same number styles each time.
 */
using System.Globalization;
using UnityEngine;


namespace com.dravevik.general.utils
{
public class CheckStringToFloat : MonoBehaviour
{
	public void DoTest()
	{
		string toTest = "0.4";
		float result = 0f;
		// The return value is ignored. A failed parse sets result to 0, so a logged 0 means the
		// string was rejected, not that it parsed as zero.
		float.TryParse (toTest, NumberStyles.Float | NumberStyles.AllowThousands, NumberFormatInfo.CurrentInfo, out result);
		Debug.Log("Result (current): " + result);

		NumberFormatInfo enUS = CultureInfo.GetCultureInfo ("en").NumberFormat;
		float.TryParse (toTest, NumberStyles.Float | NumberStyles.AllowThousands, enUS, out result);
		Debug.Log("Result (en): " + result);

		NumberFormatInfo frFR = CultureInfo.GetCultureInfo ("fr").NumberFormat;
		float.TryParse (toTest, NumberStyles.Float | NumberStyles.AllowThousands, frFR, out result);
		Debug.Log("Result (fr): " + result);

		NumberFormatInfo esES = CultureInfo.GetCultureInfo ("es").NumberFormat;
		float.TryParse (toTest, NumberStyles.Float | NumberStyles.AllowThousands, esES, out result);
		Debug.Log("Result (es): " + result);
	}
}

}
