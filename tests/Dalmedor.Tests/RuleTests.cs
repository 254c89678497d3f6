/*
 * Exercises the app's formatters, converters, culture choice, proxy failure handling and several
 * page flows under a Dutch culture, asserting exact Dutch texts. The pure helpers are called
 * directly. The proxy and page tests run inside a disposable AppSession, whose Do method takes
 * scripted taps, picks and typed values and returns the resulting screen text. Its Store exposes
 * the data a flow wrote. Flow steps depend on order: each error alert must be dismissed with "tap
 * Ok" before the next input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Dalmedor.Converters;
using Dalmedor.Data;
using Dalmedor.Helpers;
using Dalmedor.Tools;
using Plugin.SecureStorage;
using Xamarin.Forms;
using Xunit;

namespace Dalmedor.Tests
{
    /// <summary>
    /// The rules and branches the pages rest on, through the project's own code.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts under nl-NL even after
        /// another test changes the thread culture.
        /// </summary>
        public RuleTests()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("nl-NL");
        }

        [Fact]
        public void DateFormatterAddsTheYearOnlyWhenItDiffers()
        {
            // Dates are built from the current year so that the "same year" case holds whenever
            // the suite runs.
            var year = DateTime.Today.Year;
            // Same year adds nothing. With a previous year, "d MMMM" gains " 2023"-style text,
            // "dd-MM" gains "-year", and formats without a day and month ("ddd", "HH:mm") never
            // gain a year.
            Assert.Equal("4 maart", DateFormatter.AddYearIfDifferent("d MMMM", new DateTime(year, 3, 4)));
            Assert.Equal($"4 maart {year - 1}", DateFormatter.AddYearIfDifferent("d MMMM", new DateTime(year - 1, 3, 4)));
            Assert.Equal($"04-03-{year - 1}", DateFormatter.AddYearIfDifferent("dd-MM", new DateTime(year - 1, 3, 4)));
            Assert.Equal("wo", DateFormatter.AddYearIfDifferent("ddd", new DateTime(2025, 3, 5)));
            Assert.Equal("10:00", DateFormatter.AddYearIfDifferent("HH:mm", new DateTime(year + 1, 1, 23, 10, 0, 0)));

            // Both dates share 2024, so the year is written once, after the end date.
            Assert.Equal("ma. 29 april t/m zo. 5 mei 2024", DateFormatter.GetFullDateAsShortAsPossible(new DateTime(2024, 4, 29), new DateTime(2024, 5, 5)));
        }

        [Fact]
        public void LeaveAndTimeTextsFollowTheirRules()
        {
            // The end date counts as exclusive for whole days: 3 to 4 June at midnight is just "3
            // jun", and 3 to 6 June ends on the 5th.
            Assert.Equal("3 jun", LeaveFormatter.FormattedDates(new DateTime(2024, 6, 3), new DateTime(2024, 6, 4)));
            Assert.Equal("3 t/m 5 jun", LeaveFormatter.FormattedDates(new DateTime(2024, 6, 3), new DateTime(2024, 6, 6)));
            Assert.Equal("30 mei t/m 1 jun", LeaveFormatter.FormattedDates(new DateTime(2024, 5, 30), new DateTime(2024, 6, 2)));
            // Non-midnight times are shown in brackets, as one range on a single day or attached
            // to each date across days.
            Assert.Equal("3 jun (09:00 - 13:00)", LeaveFormatter.FormattedDates(new DateTime(2024, 6, 3, 9, 0, 0), new DateTime(2024, 6, 3, 13, 0, 0)));
            Assert.Equal("3 jun (09:00) t/m 4 jun (13:00)", LeaveFormatter.FormattedDates(new DateTime(2024, 6, 3, 9, 0, 0), new DateTime(2024, 6, 4, 13, 0, 0)));

            // Hours are not wrapped at 24: 25.5 gives 25:30, and 0.75 gives 0:45.
            Assert.Equal("25:30 uur", TimeFormatter.DoubleToFormatted(25.5));
            Assert.Equal("0:45 uur", TimeFormatter.DoubleToFormatted(0.75));

            Assert.Equal("In behandeling", LeaveStateConverter.Convert("InProgress").Translation);
            Assert.Equal("Afgekeurd", LeaveStateConverter.Convert("Declined").Translation);
            // An unrecognised state such as lowercase "confirmed" yields null rather than a
            // fallback translation.
            Assert.Null(LeaveStateConverter.Convert("confirmed"));

            Assert.Equal("Maandag", StringHelpers.FirstLetterToUpper("maandag"));
            Assert.Equal("A", StringHelpers.FirstLetterToUpper("a"));
            Assert.Null(StringHelpers.FirstLetterToUpper(null));
            // Stored keys carry the "dalmedor-" prefix, which is why the proxy test writes raw
            // keys such as "dalmedor-username".
            Assert.Equal("dalmedor-username", SecureStorageNameProvider.GetValueName("username"));
        }

        [Fact]
        public void CultureProviderKeepsAllowedCulturesAndFallsBackToDutch()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            // An allowed culture such as en-GB is kept, and German falls back to nl-NL.
            Assert.Equal("en-GB", new CultureProvider().GetValidCulture().Name);
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal("nl-NL", new CultureProvider().GetValidCulture().Name);
        }

        [Fact]
        public void ConvertersTurnValuesIntoWhatThePagesShow()
        {
            var culture = CultureInfo.CurrentCulture;
            // The parameter holds the true and false values separated by "::". True picks the left
            // side and false the right.
            Assert.Equal("Extra", new SwitchConverter().Convert(true, typeof(string), "string==Extra::Standaard", culture));
            Assert.Equal("ic_check_disabled", new SwitchConverter().Convert(false, typeof(string), "ic_check::ic_check_disabled", culture));
            Assert.Equal(FontAttributes.Bold, new BoolToBoldConverter().Convert(false, null, "invert", culture));
            Assert.Equal(FontAttributes.None, new BoolToBoldConverter().Convert(false, null, null, culture));
            // The culture is passed through, so 7.5 is written with the Dutch decimal comma.
            Assert.Equal("7,5 uur", new InsertConverter().Convert(7.5m, null, "{0} uur", culture));
            Assert.Equal(false, new InvertBoolConverter().Convert(true, null, null, culture));
            Assert.Equal(true, new ListToInvisibilityBoolConverter().Convert(new List<int>(), null, null, culture));
            Assert.Equal(true, new ListToVisibilityBoolConverter().Convert(new[] { 1 }, null, null, culture));
            Assert.Equal(true, new EmptyStringToInvisibilityBoolConverter().Convert(null, null, null, culture));
            Assert.Equal(false, new EmptyStringToVisibilityBoolConverter().Convert(string.Empty, null, null, culture));
            // The closing paragraph tag turns into a newline, other tags are dropped, and &amp; is
            // decoded.
            Assert.Equal("Regel 1\nRegel & 2", new RemoveHtmlConverter().Convert("<p>Regel 1</p><b>Regel &amp; 2</b>", null, null, culture));
            Assert.Equal(Color.Red, new BoolToColorConverter { TrueColor = Color.Red, FalseColor = Color.Blue }.Convert(true, null, null, culture));

            var date = new DateTime(DateTime.Today.Year, 1, 5, 14, 30, 0);
            // Bracketed parts are formatted from the date and the rest is kept literally. The
            // weekday is swapped in because the weekday of 5 January changes with the year.
            Assert.Equal("maandag 5 januari om 14:30 uur".Replace("maandag", date.ToString("dddd")),
                new DateAddYearIfDifferentConverter().Convert(date, null, "[dddd d MMMM] om [HH:mm] uur", culture));
            Assert.Equal("item", new ItemTappedEventArgsConverter().Convert(new ItemTappedEventArgs(null, "item", 0), null, null, culture));
        }

        [Fact]
        public void ProxyClearsARefusedLoginAndAnswersFailuresWithItsFailureValues()
        {
            // A stored but wrong password makes the schedule call return null and removes the
            // password, so CredentialsAreSet turns false.
            using (var session = new AppSession())
            {
                CrossSecureStorage.Current.SetValue("dalmedor-username", "jan");
                CrossSecureStorage.Current.SetValue("dalmedor-password", "fout");
                var proxy = new DalmedorProxy();
                Assert.True(proxy.CredentialsAreSet());
                Assert.Null(proxy.GetScheduleAsync(DateTime.Today).Result);
                Assert.False(proxy.CredentialsAreSet());
                Assert.False(CrossSecureStorage.Current.HasKey("dalmedor-password"));

                // The same wrong login through the leaves call yields an empty list, and the
                // credentials stay set.
                proxy.SetCredentials("jan", "fout");
                Assert.Empty(proxy.GetLeavesAsync().Result);
                Assert.True(proxy.CredentialsAreSet());

                // This variable changes the process environment. The next proxy is built after it
                // is set, and every call is expected to fail with its own failure value: null for
                // the profile, false for a delete, and an empty list for balances.
                Environment.SetEnvironmentVariable("DALMEDOR_DOMAIN", "http://127.0.0.1:9/");
                var unreachable = new DalmedorProxy();
                Assert.Null(unreachable.GetProfileAsync().Result);
                Assert.False(unreachable.DeleteLeaveAsync("L-2").Result);
                Assert.Empty(unreachable.GetLeaveBalancesAsync().Result);
            }
        }

        [Fact]
        public void AddLeaveValidatesTimesAndHoursAndSendsPartOfADay()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                var day = DateTime.Today.AddDays(3);
                session.Do("menu", "tap Mijn verlof", "tap Verlof toevoegen", "pick Verlofsoort Vakantie", "tap Deel van een dag",
                    $"date Datum {day:yyyy-MM-dd}", "time Starttijd 09:00", "time Eindtijd 09:00");
                // Equal start and end times are refused before the hours are checked.
                Assert.Contains("Start- en eindtijd mogen niet hetzelfde zijn.", session.Do("tap Verlof aanvragen"));
                // "4." is rejected as a number, and 0 is rejected as not above zero.
                Assert.Contains("Aantal uur kan alleen een heel of decimaal cijfer zijn", session.Do("tap Ok", "time Eindtijd 13:00", "type Aantal uur 4.", "tap Verlof aanvragen"));
                Assert.Contains("Aantal uur dient meer dan 0 te zijn.", session.Do("tap Ok", "type Aantal uur 0", "tap Verlof aanvragen"));

                // "3,5" is accepted with the Dutch comma, and a successful request returns to the
                // leave overview.
                Assert.StartsWith("== Mijn verlof ==", session.Do("tap Ok", "type Aantal uur 3,5", "tap Verlof aanvragen"));
                // The leave requested today identifies the new entry. Its part-day times are the
                // chosen day plus 9 and 13 hours.
                var added = session.Store.Leaves.Single(l => l.RequestedOn.Date == DateTime.Today);
                Assert.Equal(day.AddHours(9), added.From);
                Assert.Equal(day.AddHours(13), added.To);
                Assert.Equal(3.5, added.Hours);
            }
        }

        [Fact]
        public void ClockTabsFollowTheCustomersCostCenters()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                var screen = session.Do("menu", "tap Klokken", "pick Werkgever Thuiszorg Zuid");
                // Thuiszorg Zuid shows no cost centre field, while Zorggroep Noord does.
                Assert.DoesNotContain("Kostenplaats", screen);
                Assert.Contains("[alert] Succesvol ingeklokt", session.Do("tap Inklokken"));
                Assert.Contains("Kostenplaats", session.Do("tap Ok", "pick Werkgever Zorggroep Noord"));
                // Clocking in happened under the other employer, so the assertions expect the
                // clock-out for Zorggroep Noord to report that the user is not clocked in.
                Assert.Contains("[Uitklokken]", session.Do("tap Uit"));
                Assert.Contains("Je bent niet ingeklokt.", session.Do("tap Uitklokken"));
            }
        }

        [Fact]
        public void ExtraAvailabilityOverMidnightEndsTheNextDay()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                session.Do("menu", "tap Beschikbaarheid", "tap Extra beschikbaarheid toevoegen", "tap wo", "tap 22:00 - 06:00", "tap Beschikbaarheid opgeven");
                // The availability items are read as plain objects. The one flagged IsDeletable is
                // the extra slot just added.
                var added = ((IEnumerable<object>)session.Store.GetAvailability(DateTime.Today)).Single(a => (bool)Read(a, "IsDeletable"));
                var from = (DateTime)Read(added, "From");
                Assert.Equal(DayOfWeek.Wednesday, from.DayOfWeek);
                // 22:00 to 06:00 spans midnight, so To is eight hours after From and falls on
                // Thursday.
                Assert.Equal(from.AddHours(8), (DateTime)Read(added, "To"));
            }
        }

        /// <summary>
        /// Reads a property by reflection. A misspelt name makes GetProperty return null, so the
        /// GetValue call throws.
        /// </summary>
        private static object Read(object value, string property) => value.GetType().GetProperty(property).GetValue(value);

        [Fact]
        public void ListViewResizeBehaviorSizesToItsRows()
        {
            using (var session = new AppSession())
            {
                session.Phone.Run(() =>
                {
                    var items = new ObservableCollection<string> { "a", "b", "c" };
                    var list = new ListView { ItemsSource = items, RowHeight = 40 };
                    list.Behaviors.Add(new Behaviors.ListViewResizeBehavior());
                    // With three rows of 40 the height becomes 121, and with no source it drops to
                    // 1, matching row count times RowHeight plus one.
                    list.SendCellAppearing(new TextCell());
                    Assert.Equal(121d, list.HeightRequest);
                    list.ItemsSource = null;
                    list.SendCellDisappearing(new TextCell());
                    Assert.Equal(1d, list.HeightRequest);
                });
            }
        }
    }
}
