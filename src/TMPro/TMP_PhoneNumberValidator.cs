/*
 * Builds a phone number in the form (123) 456-7890 as digits are typed. It inserts the brackets,
 * space and hyphen itself, rewrites the text directly and sets the caret after the new characters.
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        public override char Validate(ref string text, ref int pos, char ch)
        {
            Debug.Log("Trying to validate...");

            // Allow only digits to be added to the string.
            if (ch < '0' || ch > '9')
                return (char)0;

            // (123) 456-7890 

            int length = text.Length;

            // Every index up to the current length is visited, but only the case equal to the
            // length appends, and the pos set last is the one kept. A text of 14 or more
            // characters matches no case, so it stays unchanged while the caret ends at 14 and ch
            // is still returned.
            for (int i = 0; i < length + 1; i++)
            {
                switch (i)
                {
                    case 0:
                        if (i == length) text = "(" + ch;
                        pos = 2;
                        break;
                    case 1:
                        if (i == length) text = text + ch;
                        pos = 2;
                        break;
                    case 2:
                        if (i == length) text = text + ch;
                        pos = 3;
                        break;
                    case 3:
                        // The third digit also adds the closing bracket and space, so "(12"
                        // becomes "(123) " with the caret at 6.
                        if (i == length) text = text + ch + ") ";
                        pos = 6;
                        break;
                    case 4:
                        // Lengths 4 and 5 cover a separator that was partly deleted, so "(123)"
                        // plus 4 gives "(123) 4".
                        if (i == length) text = text + ") " + ch;
                        pos = 7;
                        break;
                    case 5:
                        if (i == length) text = text + " " + ch;
                        pos = 7;
                        break;
                    case 6:
                        if (i == length) text = text + ch;
                        pos = 7;
                        break;
                    case 7:
                        if (i == length) text = text + ch;
                        pos = 8;
                        break;
                    case 8:
                        // The sixth digit adds the hyphen, so "(123) 45" becomes "(123) 456-" with
                        // the caret at 10.
                        if (i == length) text = text + ch + "-";
                        pos = 10;
                        break;
                    case 9:
                        if (i == length) text = text + "-" + ch;
                        pos = 11;
                        break;
                    case 10:
                        if (i == length) text = text + ch;
                        pos = 11;
                        break;
                    case 11:
                        if (i == length) text = text + ch;
                        pos = 12;
                        break;
                    case 12:
                        if (i == length) text = text + ch;
                        pos = 13;
                        break;
                    case 13:
                        if (i == length) text = text + ch;
                        pos = 14;
                        break;
                }
            }

            return ch;
        }
    }
}
