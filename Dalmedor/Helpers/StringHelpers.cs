/*
 * Upper-cases the first character using the current culture. Null stays null, and a string of zero
 * or one characters is upper-cased whole.
 */
using System;

namespace Dalmedor.Helpers
{
    public class StringHelpers
    {
        public static string FirstLetterToUpper(string str)
        {
            if (str == null)
            {
                return null;
            }

            if (str.Length > 1)
            {
                return char.ToUpper(str[0]) + str.Substring(1);
            }

            return str.ToUpper();
        }
    }
}
