/*
 * Drives the app through session.Phone as its users would: each test opens an AppSession, sends it
 * text commands such as "tap X", "type Field value", "pick", "date", "time", "menu" and "back",
 * and checks the screen text that Do or LogIn returns after the last command. Screens start with a
 * "== Title ==" heading, alerts show as "[alert] ..." lines and toolbar items as "(toolbar: ...)".
 * Besides the screen, tests check the portal data in session.Store, the calls recorded in
 * session.Telemetry, and secure storage and the push token through the plugins' static Current
 * objects. Changing session.Store.Seed in the middle of a test makes the portal answer differently
 * on the next load.
 */
using System;
using System.Globalization;
using System.Linq;
using Plugin.FirebasePushNotification;
using Plugin.SecureStorage;
using Xunit;

namespace Dalmedor.Tests
{
    /// <summary>
    /// Each task of the app, run from the phone as its users run it.
    /// </summary>
    public class PhoneTests
    {
        [Fact]
        public void StartOpensLoginOrScheduleByTheStoredLogin()
        {
            using (var session = new AppSession())
            {
                // A fresh session has no stored login, so the first screen must be the login page;
                // after LogIn, a restart must skip that page and open the schedule.
                Assert.StartsWith("== Inloggen bij Dalmedor ==", session.Phone.Screen());
                session.LogIn();
                Assert.StartsWith("== Mijn rooster ==", session.Do("restart"));

                // Overwriting only the stored password with one the portal rejects makes the next
                // start fall back to login, and that failed start must also remove the stored
                // username.
                CrossSecureStorage.Current.SetValue("dalmedor-password", "verlopen");
                Assert.StartsWith("== Inloggen bij Dalmedor ==", session.Do("restart"));
                Assert.False(CrossSecureStorage.Current.HasKey("dalmedor-username"));
            }
        }

        [Fact]
        public void LogInChecksFieldsAndPasswordThenRegistersTheDevice()
        {
            using (var session = new AppSession())
            {
                // The checks go from least to most filled in, each with its own message: both
                // fields empty, then only a username, then both fields with a wrong password.
                Assert.Contains("Voer je gebruikersnaam en wachtwoord in", session.Do("tap Inloggen"));
                Assert.Contains("Voer je wachtwoord in", session.Do("type Gebruikersnaam jan", "tap Inloggen"));
                Assert.Contains("Ongeldige gebruikersnaam/wachtwoord combinatie",
                    session.Do("type Gebruikersnaam jan", "type Wachtwoord fout", "tap Inloggen"));

                Assert.StartsWith("== Mijn rooster ==", session.LogIn());
                Assert.Equal("jan", CrossSecureStorage.Current.GetValue("dalmedor-username"));
                // Login must register the device: Single fails unless exactly one token is stored,
                // and that token must equal the push plugin's current one.
                Assert.Equal(CrossFirebasePushNotification.Current.Token, session.Store.DeviceTokens.Values.Single());
            }
        }

        [Fact]
        public void ForgotPasswordOpensThePortalsPage()
        {
            using (var session = new AppSession())
            {
                // Domain is joined to the path with no separator, so it is expected to end with a
                // slash.
                Assert.Contains($"Geopend: {session.Domain}site/WachtwoordVergeten.aspx", session.Do("tap Ik ben mijn wachtwoord vergeten."));
            }
        }

        [Fact]
        public void SideMenuShowsNameAndEntriesThatOpenTheirPages()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // The menu shows the employee's name and one "- Entry" line per page. The second
                // check opens the menu again before its tap.
                var menu = session.Do("menu");
                Assert.Contains("Jan de Vries", menu);
                Assert.Contains("- Klokken", menu);
                Assert.StartsWith("== Mijn verlof ==", session.Do("tap Mijn verlof"));
                Assert.StartsWith("== Berichten ==", session.Do("menu", "tap Berichten"));
            }
        }

        [Fact]
        public void LogOffUnregistersAndClearsTheLogin()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // Logging off must land on login, remove the device token from the portal and
                // delete the stored password.
                Assert.StartsWith("== Inloggen bij Dalmedor ==", session.Do("menu", "tap Uitloggen"));
                Assert.Empty(session.Store.DeviceTokens);
                Assert.False(CrossSecureStorage.Current.HasKey("dalmedor-password"));
            }
        }

        [Fact]
        public void ScheduleShowsTheWeekMovesAndConfirms()
        {
            using (var session = new AppSession())
            {
                // The app is expected to label weeks with ISO 8601 numbers, so the test computes
                // them the same way.
                var week = ISOWeek.GetWeekOfYear(DateTime.Today);
                var screen = session.LogIn();
                Assert.Contains($"Week {week}", screen);
                Assert.Contains("Team Keuken - Zorggroep Noord", screen);
                // The confirm-schedule toolbar item appears only after the comments are confirmed,
                // and it disappears again once the schedule itself is confirmed.
                Assert.DoesNotContain("(toolbar: Bevestig rooster)", screen);

                screen = session.Do("tap Bevestig opmerkingen");
                Assert.DoesNotContain("[Bevestig opmerkingen]", screen);
                Assert.Contains("(toolbar: Bevestig rooster)", screen);
                Assert.DoesNotContain("(toolbar: Bevestig rooster)", session.Do("tap Bevestig rooster"));

                // 〉 moves one week ahead, so the label must show next week's ISO number, and 〈
                // must return to the current week.
                Assert.Contains($"Week {ISOWeek.GetWeekOfYear(DateTime.Today.AddDays(7))}", session.Do("tap 〉"));
                Assert.Contains($"Week {week}", session.Do("tap 〈"));

                // Changing the seeded password after login makes the portal refuse the app's
                // stored credentials, so every later week load must show the error alert; Ok
                // closes it before the next move.
                session.Store.Seed.Employee.Password = "gewijzigd";
                Assert.Contains("[alert] Fout opgetreden: Het rooster kon niet worden geladen.", session.Do("tap 〉"));
                Assert.Contains("[alert] Fout opgetreden", session.Do("tap Ok", "tap 〈"));
            }
        }

        [Fact]
        public void ShiftDetailsOpenFromATappedShift()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // Tapping the shift's team and customer line opens its details, which must show
                // the seeded qualifications and remark.
                var details = session.Do("tap Team Keuken - Zorggroep Noord");
                Assert.StartsWith("== Dienst details ==", details);
                Assert.Contains("BHV, Hygiënecode", details);
                Assert.Contains("Graag op tijd", details);
            }
        }

        [Fact]
        public void LeaveOverviewShowsBalancesPerCustomerAndRequests()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // The overview must list balances under each customer, such as 144 hours of
                // holiday, and requests in both the pending and the approved state.
                var screen = session.Do("menu", "tap Mijn verlof");
                Assert.Contains("Thuiszorg Zuid", screen);
                Assert.Contains("Vakantie 144 uur", screen);
                Assert.Contains("Wachten op goedkeuring", screen);
                Assert.Contains("Goedgekeurd", screen);
            }
        }

        [Fact]
        public void LeaveBalanceDetailsShowTheMutations()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // Tapping a balance line opens its corrections, where the seeded holiday taken
                // shows as -16 hours.
                var screen = session.Do("menu", "tap Mijn verlof", "tap Vakantie 144 uur");
                Assert.StartsWith("== Verlof correcties ==", screen);
                Assert.Contains("Vakantie opgenomen", screen);
                Assert.Contains("-16 uur", screen);
            }
        }

        [Fact]
        public void LeaveDetailsDeleteADeletableLeaveAfterYes()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // Deleting asks first; only after "Ja" must the pending leave, seeded under key
                // L-2, be gone from both the overview and the portal's store.
                var screen = session.Do("menu", "tap Mijn verlof", "tap Wachten op goedkeuring", "tap Verwijder verlof");
                Assert.Contains("[alert] Verlof verwijderen?", screen);
                screen = session.Do("tap Ja");
                Assert.StartsWith("== Mijn verlof ==", screen);
                Assert.DoesNotContain("Wachten op goedkeuring", screen);
                Assert.DoesNotContain(session.Store.Leaves, l => l.Key == "L-2");
            }
        }

        [Fact]
        public void RequestLeaveValidatesAndSendsSeveralDaysByWeek()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // An empty form must be refused with the leave-type message before anything is
                // sent; Ok then closes that alert.
                Assert.Contains("Selecteer een verlofsoort.", session.Do("menu", "tap Mijn verlof", "tap Verlof toevoegen", "tap Verlof aanvragen"));

                // Takes next Monday and never today: (DayOfWeek + 6) % 7 counts the days since
                // Monday, so a Wednesday (3) gives 7 - 2 = 5, a Monday gives 7 - 0 = 7 and a
                // Sunday gives 7 - 6 = 1.
                var monday = DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7);
                // Ending eight days after that Monday, on the following Tuesday, makes the range
                // span two ISO weeks, so the form must ask for hours per week.
                var screen = session.Do("tap Ok", "pick Verlofsoort Vakantie", "tap Meerdere dagen",
                    $"date Startdatum {monday:yyyy-MM-dd}", $"date Einddatum {monday.AddDays(8):yyyy-MM-dd}");
                var firstWeek = ISOWeek.GetWeekOfYear(monday);
                var secondWeek = ISOWeek.GetWeekOfYear(monday.AddDays(7));
                Assert.Contains($"Aantal uur week {firstWeek}", screen);
                Assert.Contains($"Aantal uur week {secondWeek}", screen);
                // An end date before the start date must be refused with the period message, even
                // though the hours are filled in.
                Assert.Contains("Geef een periode op.", session.Do($"type Aantal uur week {firstWeek} 32", $"type Aantal uur week {secondWeek} 8",
                    $"date Einddatum {monday.AddDays(-1):yyyy-MM-dd}", "tap Verlof aanvragen"));

                screen = session.Do("tap Ok", $"date Einddatum {monday.AddDays(8):yyyy-MM-dd}",
                    $"type Aantal uur week {firstWeek} 32", $"type Aantal uur week {secondWeek} 8", "tap Verlof aanvragen");
                Assert.StartsWith("== Mijn verlof ==", screen);
                var added = session.Store.Leaves.Single(l => l.RequestedOn.Date == DateTime.Today);
                // The request is found as the one made today; it must total the typed week hours,
                // 32 + 8 = 40, and start at 08:00 on the chosen Monday.
                Assert.Equal(40, added.Hours);
                Assert.Equal(monday.AddHours(8), added.From);

                // With no customers seeded, the form must ask for an employer, and the telemetry
                // must record no unhandled exception from the empty list.
                session.Store.Seed.Customers.Clear();
                Assert.Contains("Selecteer een werkgever.", session.Do("tap Verlof toevoegen", "tap Verlof aanvragen"));
                Assert.DoesNotContain("Unhandled", session.Telemetry.ToString());
            }
        }

        [Fact]
        public void AvailabilityShowsTheWeekAndDeletesExtraAfterTheAlert()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                var screen = session.Do("menu", "tap Beschikbaarheid");
                Assert.Contains("12:00 - 21:00 uur", screen);
                Assert.Contains($"Week {ISOWeek.GetWeekOfYear(DateTime.Today.AddDays(7))}", session.Do("tap 〉"));
                // Adds an extra Monday slot, which gives the page a delete icon; deleting asks
                // first, and the icon must be gone after "Ja".
                session.Do("tap 〈", "tap Extra beschikbaarheid toevoegen", "tap ma", "tap 08:00 - 12:00", "tap Beschikbaarheid opgeven");
                Assert.Contains("[alert] Extra beschikbaarheid verwijderen?", session.Do("tap ic_delete"));
                Assert.DoesNotContain("[ic_delete]", session.Do("tap Ja"));

                // As on the schedule, a changed portal password makes the next week load fail with
                // an alert.
                session.Store.Seed.Employee.Password = "gewijzigd";
                Assert.Contains("[alert] Fout opgetreden: De beschikbaarheid kon niet worden geladen.", session.Do("tap 〉"));
            }
        }

        [Fact]
        public void AddExtraAvailabilitySendsEachPickedDayOvernight()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // An end time earlier than the start time is expected to run overnight, and each
                // picked day gives its own entry, so Tuesday and Thursday give two 22:00 - 06:00
                // lines.
                var screen = session.Do("menu", "tap Beschikbaarheid", "tap Extra beschikbaarheid toevoegen",
                    "tap di", "tap do", "time Starttijd 22:00", "time Eindtijd 06:00", "tap Beschikbaarheid opgeven");
                Assert.StartsWith("== Beschikbaarheid ==", screen);
                Assert.Equal(2, screen.Split('\n').Count(l => l.Trim() == "22:00 - 06:00 uur"));

                // Tuesday again, now with Friday, must show the failure alert, yet after Ok and
                // back three overnight lines must be listed, so one of the two new days is still
                // expected to be stored.
                screen = session.Do("tap Extra beschikbaarheid toevoegen", "tap di", "tap vr", "time Starttijd 22:00", "time Eindtijd 06:00", "tap Beschikbaarheid opgeven");
                Assert.Contains("[alert] Fout opgetreden: Extra beschikbaarheid opgeven is niet gelukt", screen);
                Assert.Equal(3, session.Do("tap Ok", "back").Split('\n').Count(l => l.Trim() == "22:00 - 06:00 uur"));
            }
        }

        [Fact]
        public void NotificationsOpenOneAndMarkItRead()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // Opening the message must show its body and set HasBeenViewed on stored
                // notification 1, the one titled Nieuw rooster; back must return to the list.
                Assert.Contains("Welkom bij het portaal", session.Do("menu", "tap Berichten"));
                var details = session.Do("tap Nieuw rooster");
                Assert.StartsWith("== Bericht details ==", details);
                Assert.Contains("Je rooster voor volgende week staat klaar.", details);
                Assert.True(session.Store.Notifications.Single(n => n.Id == 1).HasBeenViewed);
                Assert.StartsWith("== Berichten ==", session.Do("back"));
            }
        }

        [Fact]
        public void ClockInAndOutWithValidationAndThePortalsAnswer()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // Clocking in is refused until a cost centre is picked, and a second clock-in is
                // refused with the already-clocked-in message.
                Assert.Contains("Selecteer een kostenplaats.", session.Do("menu", "tap Klokken", "tap Inklokken"));
                Assert.Contains("[alert] Succesvol ingeklokt: Ingeklokt om", session.Do("tap Ok", "pick Kostenplaats Receptie", "tap Inklokken"));
                Assert.Contains("Je bent al ingeklokt.", session.Do("tap Ok", "tap Inklokken"));
                // Switching to Uit must hide the cost centre picker, and Uitklokken must then
                // succeed.
                var screen = session.Do("tap Ok", "tap Uit");
                Assert.DoesNotContain("Kostenplaats", screen);
                Assert.Contains("[alert] Succesvol uitgeklokt", session.Do("tap Uitklokken"));

                // After the customers are cleared, Klokken is opened again, and clocking in must
                // then ask for an employer.
                session.Store.Seed.Customers.Clear();
                Assert.Contains("Selecteer een werkgever.", session.Do("tap Ok", "menu", "tap Klokken", "tap Inklokken"));
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndThePrivacyStatement()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                Assert.Contains("- Versie - 1.0.0", session.Do("menu", "tap Over"));
                Assert.StartsWith("== Privacy statement ==", session.Do("tap Privacybeleid bekijken"));
            }
        }

        [Fact]
        public void PushTokenIsSentWhenLoggedInAndANotificationOpensMessages()
        {
            using (var session = new AppSession())
            {
                // Before login, sleep and resume must send no token; after login, going to sleep
                // must send it again, which Single checks in the cleared store.
                session.Do("sleep", "resume");
                Assert.Empty(session.Store.DeviceTokens);
                session.LogIn();
                session.Store.DeviceTokens.Clear();
                session.Do("sleep");
                Assert.Single(session.Store.DeviceTokens);

                // A refreshed token must replace the stored one, so only the new value remains; a
                // push received after resume must open the messages page.
                session.Phone.Run(() => CrossFirebasePushNotification.Current.RefreshToken("nieuw-token"));
                Assert.Equal("nieuw-token", session.Store.DeviceTokens.Values.Single());
                Assert.StartsWith("== Berichten ==", session.Do("resume", "push Nieuw bericht"));
            }
        }

        [Fact]
        public void AndroidBootStartsThePushServiceAndNoPlayServicesStopsIt()
        {
            // Without Play Services, no service runs at start and the app logs the missing
            // services as an analytics event; boot must start the push service, keep it sticky and
            // refuse binding to it.
            using (var session = new AppSession(playServices: false))
            {
                Assert.Equal("Diensten: ", session.Do("services"));
                Assert.Contains("Analytics.TrackEvent Play Services not available", session.Telemetry.ToString());
                Assert.Equal("Diensten: PushNotificationService", session.Do("boot", "services"));
                Assert.True(session.Phone.IsSticky("PushNotificationService"));
                Assert.False(session.Phone.Bind("PushNotificationService"));
            }
        }

        [Fact]
        public void OfflinePagesDoNothingHarmful()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // While offline, the leave page must show its loading placeholder and the add form
                // must still open; back online, the balances must load again.
                var screen = session.Do("offline", "menu", "tap Mijn verlof");
                Assert.Contains("(laden...)", screen);
                Assert.StartsWith("== Mijn verlof ==", session.Do("tap Verlof toevoegen"));
                Assert.Contains("Vakantie 144 uur", session.Do("online", "menu", "tap Mijn verlof"));
            }
        }

        [Fact]
        public void TestCrashPageReportsACrashAndShowsItsNotice()
        {
            using (var session = new AppSession())
            {
                session.LogIn();
                // The crash page is opened from About; its button must report a TestCrashException
                // through Crashes.TrackError and show a notice on screen.
                Assert.StartsWith("== Genereer test crash ==", session.Do("menu", "tap Over", "tap Genereer test crash"));
                var screen = session.Do("tap Genereer test crash");
                Assert.Contains("Crash gegenereerd.", screen);
                Assert.Contains("Crashes.TrackError TestCrashException", session.Telemetry.ToString());
            }
        }
    }
}
