/*
 * Accepts only the digits 0 to 9, appending each to the end of the text and moving the caret
 * forward by one. Any other character returns the null character and is rejected.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_DigitValidator : TMP_InputValidator
    {
        // Custom text input validation function
        public override char Validate(ref string text, ref int pos, char ch)
        {
            if (ch >= '0' && ch <= '9')
            {
                text += ch.ToString();
                pos += 1;
                return ch;
            }

            return (char)0;
        }
    }
}
