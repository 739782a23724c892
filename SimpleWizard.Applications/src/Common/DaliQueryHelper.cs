using System;
using System.Globalization;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// Texts for the DALI fade time and fade rate codes (0 to 15).
    /// </summary>
    public static class DaliQueryHelper
    {
        /// <summary>
        /// Fade time code n lasts 0.5 * sqrt(2^n) seconds; 0 means no fade.
        /// </summary>
        /// <param name="shortText">"s" instead of "seconds"</param>
        /// <param name="withCode">the code itself before the text</param>
        public static string GetFadeTimeText(byte fadeTime, bool shortText, bool withCode)
        {
            string text = fadeTime == 0
                ? "No fade"
                : (0.5 * Math.Sqrt(Math.Pow(2, fadeTime))).ToString("0.0", CultureInfo.InvariantCulture) + (shortText ? " s" : " seconds");
            return withCode ? fadeTime + ": " + text : text;
        }

        /// <summary>
        /// Fade rate code n moves 506 / sqrt(2^n) steps a second; 0 is not a rate.
        /// </summary>
        /// <param name="shortText">"st/s" instead of "steps/second"</param>
        /// <param name="withCode">the code itself before the text</param>
        public static string GetFadeRateText(byte fadeRate, bool shortText, bool withCode)
        {
            string text = fadeRate == 0
                ? "-"
                : (506 / Math.Sqrt(Math.Pow(2, fadeRate))).ToString("0.0", CultureInfo.InvariantCulture) + (shortText ? " st/s" : " steps/second");
            return withCode ? fadeRate + ": " + text : text;
        }
    }
}
