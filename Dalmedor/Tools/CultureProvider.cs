/*
 * Returns the current thread culture when its name exactly matches one of five allowed names, and
 * otherwise a new nl-NL culture. For example, "en-AU" or the neutral "nl" fall back to nl-NL,
 * while "en" is kept.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Dalmedor.Tools
{
    public class CultureProvider
    {
        public CultureInfo GetValidCulture()
        {
            var allowedCultures = new List<string>
            {
                "en", "en-GB", "en-US", "nl-BE", "nl-NL"
            };

            return allowedCultures.Contains(Thread.CurrentThread.CurrentCulture.Name)
                ? Thread.CurrentThread.CurrentCulture
                : new CultureInfo("nl-NL");
        }
    }
}
