/*
 * Acts as the app's HTTP gateway to one REST API under AppConstants.Domain, through a single
 * HttpClient whose default Basic Authorization header is the only state its methods share. The
 * header is loaded from secure storage in the constructor, replaced by SetCredentials and removed
 * by ClearCredentials or by the 401 handling in ClearCredentialsIfUnauthorized, which also deletes
 * the stored login. Each endpoint method builds its URI, sends the request and deserializes the
 * JSON with Newtonsoft. Several methods map the DTOs into display objects with preformatted text.
 * Exceptions inside the request code are logged to App Center Crashes and turned into null, false
 * or an empty or partial list. Requests scoped to one customer are sent as individual messages
 * carrying a CustomerId header.
 */
using Dalmedor.Tools;
using Dalmedor.ViewModels;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Plugin.SecureStorage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Dalmedor.Data
{
    public class DalmedorProxy : IDalmedorProxy
    {
        private readonly HttpClient client;
        /// <summary>
        /// Every URI is built by appending "api/..." directly to this value, so it must end with a
        /// slash; without one, the API path would be glued onto the last segment of the domain.
        /// </summary>
        private readonly string baseUrl = AppConstants.Domain;

        public DalmedorProxy()
        {
            client = new HttpClient();
            // Limits how much of a response body is buffered to 256000 bytes. GetAsync and
            // SendAsync buffer the whole body by default, so a larger response makes the call
            // throw; most methods here catch that and return their failure value.
            client.MaxResponseContentBufferSize = 256000;

            // Runs in the constructor, so a login stored in an earlier session is already active
            // and CredentialsAreSet reports true before any request is made.
            SetCredentialsFromSecureStorage();
        }

        public bool CredentialsAreSet()
        {
            // Only checks that a header is present; it does not tell whether the server still
            // accepts those credentials.
            return (client.DefaultRequestHeaders.Authorization != null);
        }

        private void SetCredentialsFromSecureStorage()
        {
            try
            {
                // The header is set only when storage reports it is usable and both keys exist. If
                // either key is missing, the client stays without credentials.
                if (SecureStorageSupportProvider.IsSupportedAndErrorless()
                    && CrossSecureStorage.Current.HasKey(SecureStorageNameProvider.GetValueName("username"))
                    && CrossSecureStorage.Current.HasKey(SecureStorageNameProvider.GetValueName("password")))
                {
                    var userName = CrossSecureStorage.Current.GetValue(SecureStorageNameProvider.GetValueName("username"));
                    var password = CrossSecureStorage.Current.GetValue(SecureStorageNameProvider.GetValueName("password"));
                    SetCredentials(userName, password);
                }
            }
            catch (Exception ex)
            {
                // A storage failure is logged and swallowed, so construction never fails over it
                // and the proxy simply starts unauthenticated.
                Crashes.TrackError(ex);
            }
        }

        public void SetCredentials(string userName, string password)
        {
            // Follows the Basic scheme of base64 over "user:password" in UTF-8. For example, user
            // "a" and password "b" give "a:b", which is sent as "Basic YTpi". The server splits at
            // the first colon, so a colon may appear in the password but not in the user name.
            var credentials = Encoding.UTF8.GetBytes(userName + ":" + password);

            // Setting the default header affects every later request from this client, including
            // the per-customer messages sent through SendAsync.
            client.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Basic", Convert.ToBase64String(credentials));
        }

        public void ClearCredentials()
        {
            client.DefaultRequestHeaders.Authorization = null;
        }

        public async Task<ProfileDto> GetProfileAsync()
        {
            var uri = new Uri($"{baseUrl}api/MyResources/Profile");

            try
            {
                // A non-success status is not thrown here and falls through to null. This method
                // never calls ClearCredentialsIfUnauthorized, so stored credentials survive any
                // status it sees.
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // A JSON body of null deserializes to null, so callers can receive null even
                    // on a successful status.
                    return content is null ? null : JsonConvert.DeserializeObject<ProfileDto>(content);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<Schedule> GetScheduleAsync(DateTime date)
        {
            // Only the date part is sent, as yyyy-MM-dd, so the time of day in the argument has no
            // effect on the request.
            var uri = new Uri($"{baseUrl}api/MyResources/ScheduleV2?ADayInWeek={date:yyyy-MM-dd}");

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                // Throwing on a non-success status is what lets a 401 reach
                // ClearCredentialsIfUnauthorized in the catch block below.
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                if (content is null)
                {
                    return null;
                }

                var dto = JsonConvert.DeserializeObject<ScheduleDto>(content);

                if (dto is null)
                {
                    return null;
                }

                // A missing Week or Days in the DTO throws inside this initializer and ends in the
                // catch block, so the caller gets null rather than a partly filled schedule.
                // CanBeConfirmed needs the server's CanConfirm, no unconfirmed remarks, and the
                // current local time to be before Week.From plus seven days. If From is a Monday
                // at 00:00, confirmation closes at 00:00 on the next Monday, whatever CanConfirm
                // says.
                return new Schedule
                {
                    WeekNumber = dto.Week.Number,
                    StartDate = dto.Week.From,
                    CanBeConfirmed = (dto.CanConfirm && DateTime.Now < dto.Week.From.AddDays(7) && !dto.HasUnconfirmedRemarks),
                    IsConfirmed = dto.AllConfirmed,
                    Days = GetDays(dto.Days, dto.PlannedForMultipleCustomers),
                    HasUnconfirmedRemarks = dto.HasUnconfirmedRemarks,
                    EmptyVacancyRemarks = dto.EmptyVacancyRemarks
                };
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<bool> ConfirmScheduleAsync(DateTime monday)
        {
            // The anonymous type's member name becomes the JSON property, giving a body of the
            // form {"Monday": ...} with the DateTime in Newtonsoft's default ISO 8601 form.
            var confirmation = new { Monday = monday };

            var uri = new Uri($"{baseUrl}api/MyResources/ConfirmSchedule");

            try
            {
                HttpResponseMessage response = await client.PostAsync(uri,
                    new StringContent(JsonConvert.SerializeObject(confirmation), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return false;
        }

        public async Task<bool> ConfirmRemarksAsync(DateTime monday)
        {
            // Posts to the same ConfirmSchedule endpoint as ConfirmScheduleAsync. Only the JSON
            // property name, RemarksMonday instead of Monday, distinguishes the two requests.
            var confirmation = new { RemarksMonday = monday };

            var uri = new Uri($"{baseUrl}api/MyResources/ConfirmSchedule");

            try
            {
                HttpResponseMessage response = await client.PostAsync(uri,
                    new StringContent(JsonConvert.SerializeObject(confirmation), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return false;
        }

        public async Task<bool> RegisterDeviceTokenAsync(string token, string deviceId, string platform, string osVersion)
        {
            // Property names in the posted JSON are these anonymous member names, so renaming one
            // changes the field the server receives.
            var registerToken = new
            {
                Token = token,
                DeviceId = deviceId,
                Platform = platform,
                OsVersion = osVersion
            };

            var uri = new Uri($"{baseUrl}api/MyResources/DeviceToken");

            try
            {
                HttpResponseMessage response = await client.PostAsync(uri,
                    new StringContent(JsonConvert.SerializeObject(registerToken), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return false;
        }

        public async Task<bool> UnregisterDeviceIdAsync(string deviceId)
        {
            // The device id is placed directly in the path, and the DELETE targets that single
            // registration.
            var uri = new Uri($"{baseUrl}api/MyResources/DeviceToken/{deviceId}");

            try
            {
                HttpResponseMessage response = await client.DeleteAsync(uri);
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return false;
        }

        public async Task<List<NotificationDto>> GetNotificationsAsync(int take = 25, int skip = 0)
        {
            // Take and Skip page through the list; the defaults ask for the first 25 entries.
            var uri = new Uri($"{baseUrl}api/MyResources/Notification?Take={take}&Skip={skip}");

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();
                if (content is null)
                {
                    return null;
                }

                // Sorts the page newest first by DateCreated on the client, whatever order the
                // server used. If deserialization yields null, OrderByDescending throws and the
                // method ends up returning null through the catch.
                return JsonConvert.DeserializeObject<List<NotificationDto>>(content).OrderByDescending(n => n.DateCreated).ToList();
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<bool> ConfirmReadNotificationAsync(int notificationId)
        {
            var uri = new Uri($"{baseUrl}api/MyResources/Notification/Viewed/{notificationId}");

            try
            {
                // The body is the serialized empty object, "{}", sent as JSON; the notification id
                // travels only in the path.
                HttpResponseMessage response = await client.PostAsync(uri, new StringContent(JsonConvert.SerializeObject(new object()), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return false;
        }

        public async Task<List<CustomerDto>> GetCustomersAsync()
        {
            var uri = new Uri($"{baseUrl}api/MyResources/Customer");

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                // As in GetProfileAsync, a non-success status quietly returns null and never
                // triggers credential clearing.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    return content is null ? null : JsonConvert.DeserializeObject<List<CustomerDto>>(content);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return null;
        }

        /// <summary>
        /// Fetches the customer list first, then requests balances once per customer, one after
        /// another, and flattens them into one list. If the customer list is null, the result is an
        /// empty list rather than null. A customer whose request fails or returns nothing adds no
        /// rows, and the loop moves on.
        /// </summary>
        public async Task<List<LeaveBalance>> GetLeaveBalancesAsync()
        {
            var allLeaveBalances = new List<LeaveBalance>();

            var customers = await GetCustomersAsync();

            if (customers is null)
            {
                return allLeaveBalances;
            }

            // Customers are visited in name order and each customer's balances in TypeName order,
            // so the flat list is already grouped for display.
            foreach (var customer in customers.OrderBy(c => c.Name))
            {
                var uri = new Uri($"{baseUrl}api/MyResources/MyLeaveBalance");
                // A new message is built on every iteration because HttpClient rejects sending the
                // same HttpRequestMessage twice.
                HttpRequestMessage message = CreateRequestMessageWithCustomerIdHeader(uri, customer.Id);
                message.Method = HttpMethod.Get;

                try
                {
                    HttpResponseMessage response = await client.SendAsync(message);
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();
                        if (content is null)
                        {
                            continue;
                        }

                        var dto = JsonConvert.DeserializeObject<List<LeaveBalanceDto>>(content);

                        // IsFirstOfCustomer marks only the first row of each customer's block. For
                        // example, customer "B" with two balances and customer "A" with one give
                        // A(first), B(first), B(not first), and all three rows carry
                        // UserHasMultipleCustomers = true.
                        var isFirst = true;
                        foreach (var balance in dto.OrderBy(l => l.TypeName))
                        {
                            var leaveBalance = new LeaveBalance()
                            {
                                Type = balance.Type,
                                CurrentBalance = balance.CurrentBalance,
                                LeaveBalances = balance.LeaveBalances,
                                TypeName = balance.TypeName,
                                CustomerName = customer.Name,
                                IsFirstOfCustomer = isFirst,
                                UserHasMultipleCustomers = customers.Count > 1
                            };

                            allLeaveBalances.Add(leaveBalance);

                            isFirst = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                }
            }

            return allLeaveBalances;
        }

        /// <summary>
        /// Returns null when the body is null, an empty list on a non-success status, and on an
        /// exception part-way through, whatever leaves were already added before it.
        /// </summary>
        public async Task<List<Leave>> GetLeavesAsync()
        {
            var allLeaves = new List<Leave>();

            var uri = new Uri($"{baseUrl}api/MyResources/Leave");

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    if (content is null)
                    {
                        return null;
                    }

                    var dto = JsonConvert.DeserializeObject<List<LeaveDto>>(content);

                    // Groups by the year of From and emits years newest first, and within each
                    // year leaves newest first. IsFirstOfYear is true only on the first leave of
                    // each year group, so with leaves in years Y and Y-1 the first entry of each
                    // year is flagged.
                    var years = dto.GroupBy(l => l.From.Year);

                    foreach (var yearGroup in years.OrderByDescending(l => l.Key))
                    {
                        var isFirst = true;
                        foreach (var l in yearGroup.OrderByDescending(l => l.From))
                        {
                            var leave = new Leave()
                            {
                                Key = l.Key,
                                ConfirmationState = l.ConfirmationState,
                                LeaveType = l.LeaveType,
                                Reason = l.Reason,
                                ConfirmedOrDeclinedOn = l.ConfirmedOrDeclinedOn,
                                From = l.From,
                                To = l.To,
                                IsDeletable = l.IsDeletable,
                                RequestedOn = l.RequestedOn,
                                TotalHoursOfLeave = l.TotalHoursOfLeave,
                                IsFirstOfYear = isFirst,
                                Year = l.From.Year
                            };

                            // A blank or whitespace leave type is shown with the fixed fallback
                            // text instead of an empty label.
                            leave.FormattedLeaveType = string.IsNullOrWhiteSpace(l.LeaveType) ? "Onbekend" : l.LeaveType;

                            // A leave with no total hours gets the fixed fallback text; otherwise
                            // the hours go through TimeFormatter.DoubleToFormatted.
                            leave.FormattedHoursOfLeave = !l.TotalHoursOfLeave.HasValue ? "n.v.t." : TimeFormatter.DoubleToFormatted(l.TotalHoursOfLeave.Value);

                            leave.FormattedDate = LeaveFormatter.FormattedDates(l.From, l.To);

                            // Without a decision time, only the translated state is shown. With
                            // one, the text adds the day, formatted by
                            // DateFormatter.AddYearIfDifferent with the "dddd %d MMMM" pattern,
                            // and the time as HH:mm.
                            leave.FormattedConfirmationState = !l.ConfirmedOrDeclinedOn.HasValue ?
                                LeaveStateConverter.Convert(l.ConfirmationState).Translation : $"{LeaveStateConverter.Convert(l.ConfirmationState).Translation} op {DateFormatter.AddYearIfDifferent("dddd %d MMMM", l.ConfirmedOrDeclinedOn.Value)} om {l.ConfirmedOrDeclinedOn.Value:HH:mm} uur";

                            leave.FormattedShortConfirmationState = LeaveStateConverter.Convert(l.ConfirmationState).Translation;

                            allLeaves.Add(leave);

                            isFirst = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return allLeaves;
        }

        public async Task<bool> DeleteLeaveAsync(string key)
        {
            Uri uri = new Uri($"{baseUrl}api/MyResources/Leave/{key}");

            try
            {
                // A failed delete returns false. Like DeleteAvailabilityAsync, this method does
                // not clear credentials on a 401.
                var response = await client.DeleteAsync(uri);
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return false;
        }

        public async Task<AddLeaveInfoDto> GetAddLeaveInfoAsync(int customerId)
        {
            try
            {
                var uri = new Uri($"{baseUrl}api/MyResources/AddLeave");
                // The CustomerId header scopes the request to one customer. The Authorization
                // header still comes from the client's defaults.
                HttpRequestMessage message = CreateRequestMessageWithCustomerIdHeader(uri, customerId);
                message.Method = HttpMethod.Get;
                HttpResponseMessage response = await client.SendAsync(message);
                response.EnsureSuccessStatusCode();

                var content = await response.Content.ReadAsStringAsync();

                if (content is null)
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<AddLeaveInfoDto>(content);
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<List<AddLeaveInfoBreakdownDto>> GetAddLeaveInfoBreakdownAsync(
            int customerId,
            DateTime startDate,
            DateTime endDate)
        {
            try
            {
                // Both bounds are sent with minute precision, so seconds are dropped. The colon in
                // HH:mm is the current culture's time separator, so the query text follows the
                // device culture.
                var uri = new Uri($"{baseUrl}api/MyResources/AddLeaveWeekBreakdownV2?LeaveStartDate={startDate:yyyy-MM-dd HH:mm}&LeaveEndDate={endDate:yyyy-MM-dd HH:mm}");
                HttpRequestMessage message = CreateRequestMessageWithCustomerIdHeader(uri, customerId);
                message.Method = HttpMethod.Get;
                HttpResponseMessage response = await client.SendAsync(message);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();

                if (content is null)
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<List<AddLeaveInfoBreakdownDto>>(content);
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<AddLeaveResponseDto> AddLeaveAsync(int customerId, AddLeaveDto leave)
        {
            try
            {
                var uri = new Uri($"{baseUrl}api/MyResources/AddLeaveV2");
                HttpRequestMessage message = CreateRequestMessageWithCustomerIdHeader(uri, customerId);
                message.Content = new StringContent(JsonConvert.SerializeObject(leave), Encoding.UTF8, "application/json");
                message.Method = HttpMethod.Post;
                HttpResponseMessage response = await client.SendAsync(message);
                // A non-success status, a 401 included, returns null without throwing, so the
                // catch block below only sees transport and parsing errors.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    return content is null ? null : JsonConvert.DeserializeObject<AddLeaveResponseDto>(content);
                }
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<List<Availability>> GetAvailabilityAsync(DateTime date)
        {
            var uri = new Uri($"{baseUrl}api/MyResources/Availability?aDayInTheWeek={date:yyyy-MM-dd}");

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();

                if (content is null)
                {
                    return null;
                }

                // IsExtra is true for every type that is not exactly "RecurringlyAvailable", which
                // includes a null or differently cased type.
                return JsonConvert.DeserializeObject<List<AvailabilityDto>>(content)
                        .Select(a => new Availability
                        {
                            From = a.From,
                            To = a.To,
                            Key = a.Key,
                            IsDeletable = a.IsDeletable,
                            IsExtra = a.Type != "RecurringlyAvailable",
                            NotDeletableReason = a.NotDeletableReason,
                            FormattedTimes = GetFormattedAvailabilityTimes(a.From, a.To)
                        }).ToList();
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<List<ExtraAvailabilityTemplate>> GetAvailabilityTemplatesAsync()
        {
            var uri = new Uri($"{baseUrl}api/MyResources/AvailabilitySettings");

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();

                if (content is null)
                {
                    return null;
                }

                // Each slot's From and To strings are parsed with TimeSpan.Parse, so "08:30"
                // becomes 8 hours 30 minutes. A single unparsable slot, or a null slot list,
                // throws and makes the whole result null.
                return JsonConvert.DeserializeObject<ExtraAvailabilityTimeSlotsDto>(content)
                    .ExtraAvailabilityTimeSlots
                    .Select(a => new ExtraAvailabilityTemplate
                    {
                        FromTime = TimeSpan.Parse(a.From),
                        ToTime = TimeSpan.Parse(a.To)
                    }).ToList();
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<bool> AddExtraAvailabilityAsync(AddAvailabilityDto availability)
        {
            try
            {
                var uri = new Uri($"{baseUrl}api/MyResources/Availability");
                HttpResponseMessage response = await client.PostAsync(uri,
                    new StringContent(JsonConvert.SerializeObject(availability), Encoding.UTF8, "application/json"));
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return false;
        }

        public async Task<bool> DeleteAvailabilityAsync(string key)
        {
            Uri uri = new Uri($"{baseUrl}api/MyResources/Availability/{key}");

            try
            {
                // Failure returns false. This method does not call ClearCredentialsIfUnauthorized,
                // so a 401 here keeps the stored login.
                var response = await client.DeleteAsync(uri);
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            return false;
        }

        public async Task<ClockOverviewDto> GetClockOverviewAsync()
        {
            var uri = new Uri($"{baseUrl}api/MyResources/Clock");

            try
            {
                HttpResponseMessage response = await client.GetAsync(uri);
                response.EnsureSuccessStatusCode();
                var content = await response.Content.ReadAsStringAsync();

                return content is null ? null : JsonConvert.DeserializeObject<ClockOverviewDto>(content);
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        public async Task<ClockResultDto> ClockAsync(int customerId, string costCenterCode, bool isInClock)
        {
            try
            {
                // Clocking in and clocking out go to the same endpoint; only IsInClock tells them
                // apart, together with the cost center code and the CustomerId header.
                var clockIn = new { CostCenterCode = costCenterCode, IsInClock = isInClock };

                var uri = new Uri($"{baseUrl}api/MyResources/Clock");
                HttpRequestMessage message = CreateRequestMessageWithCustomerIdHeader(uri, customerId);
                message.Content = new StringContent(JsonConvert.SerializeObject(clockIn), Encoding.UTF8, "application/json");
                message.Method = HttpMethod.Post;
                HttpResponseMessage response = await client.SendAsync(message);
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();

                    return content is null ? null : JsonConvert.DeserializeObject<ClockResultDto>(content);
                }
            }
            catch (Exception ex)
            {
                ClearCredentialsIfUnauthorized(ex);
                Crashes.TrackError(ex);
            }

            return null;
        }

        /// <summary>
        /// Produces one view model per day in date order, with each day's shifts in start-time
        /// order. An empty list gives an empty result, but a null list throws, so GetScheduleAsync
        /// then returns null.
        /// </summary>
        private List<ScheduleDayViewModel> GetDays(List<DayDto> days, bool hasMultipleCustomers)
        {
            var daysViewModels = new List<ScheduleDayViewModel>();

            if (!days.Any())
            {
                return daysViewModels;
            }

            foreach (var d in days.OrderBy(d => d.Date))
            {
                var day = new ScheduleDayViewModel
                {
                    FormattedDay = Dalmedor.Helpers.StringHelpers.FirstLetterToUpper(DateFormatter.AddYearIfDifferent("dddd d MMMM", d.Date))
                };

                foreach (var s in d.Shifts.OrderBy(s => s.From))
                {
                    // Each shift copies its day's FormattedDay. When the week covers several
                    // customers, the team label gets the customer appended, so team "X" at
                    // customer "Y" becomes "X - Y".
                    day.Shifts.Add(new ShiftViewModel
                    {
                        Customer = s.CustomerName,
                        Team = hasMultipleCustomers ? $"{s.TeamName} - {s.CustomerName}" : s.TeamName,
                        TeamId = s.TeamId,
                        StartDate = s.From,
                        EndDate = s.To,
                        Remarks = s.Remarks,
                        Skills = string.Join(", ", s.Skills),
                        Location = s.Location,
                        FormattedDay = day.FormattedDay
                    });
                }

                daysViewModels.Add(day);
            }

            return daysViewModels;
        }

        private void ClearCredentialsIfUnauthorized(Exception ex)
        {
            // Matches on the exception message text, not a status code. It relies on the message
            // EnsureSuccessStatusCode builds for a 401, which holds "401 (Unauthorized)" on every
            // runtime, so methods that check IsSuccessStatusCode instead never reach this path,
            // because no exception is thrown for a 401.
            if (ex?.Message.Contains("401 (Unauthorized)") == true)
            {
                // The in-memory header is cleared first so later calls go out unauthenticated. The
                // stored keys are then deleted so that the next instance's constructor finds no
                // login to restore.
                ClearCredentials();

                if (SecureStorageSupportProvider.IsSupportedAndErrorless())
                {
                    // The display name is removed along with the user name and password, leaving
                    // no trace of the old login in storage.
                    CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("displayname"));
                    CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("username"));
                    CrossSecureStorage.Current.DeleteKey(SecureStorageNameProvider.GetValueName("password"));
                }
            }
        }

        /// <summary>
        /// Sets only the CustomerId header on the individual message; HttpClient still adds its
        /// default headers, including Authorization, when the message is sent.
        /// </summary>
        private HttpRequestMessage CreateRequestMessageWithCustomerIdHeader(Uri uri, int customerId)
        {
            return new HttpRequestMessage()
            {
                RequestUri = uri,
                Headers = {
                    { "CustomerId", customerId.ToString() }
                }
            };
        }

        private string GetFormattedAvailabilityTimes(DateTime from, DateTime to)
        {
            // A range is shown as a whole day only when both ends fall exactly at midnight and it
            // spans at least one day. For example, 00:00 to 00:00 the next day gets the whole-day
            // text, while 00:00 to 23:59 becomes "00:00 - 23:59 uur", as does 09:00 to 17:00 in
            // its own form. A multi-day range between midnights also counts as whole-day.
            if (from == from.Date && to == to.Date && to - from >= TimeSpan.FromDays(1))
            {
                return "Gehele dag";
            }

            return $"{from:HH:mm} - {to:HH:mm} uur";
        }
    }
}
