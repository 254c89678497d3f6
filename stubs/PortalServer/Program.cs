// Stand-in for the portal's REST API (api/MyResources/...) that DalmedorProxy calls: HTTP Basic
// authentication on each request, data in memory loaded from seed.json and changed by the
// requests, dates computed from the request and today. It logs each request it serves.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Dalmedor.PortalServer
{
    public static class Portal
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            var store = new Store(seed);
            builder.Services.AddSingleton(store);
            var app = builder.Build();

            app.Use(async (context, next) =>
            {
                if (!store.IsAuthorized(context.Request.Headers.Authorization))
                {
                    context.Response.StatusCode = 401;
                }
                else
                {
                    await next();
                }

                Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString} {context.Response.StatusCode}");
            });

            var api = app.MapGroup("/api/MyResources");
            api.MapGet("/Profile", () => new { store.Seed.Employee.FullName });
            api.MapGet("/ScheduleV2", (DateTime ADayInWeek) => store.GetSchedule(ADayInWeek));
            api.MapPost("/ConfirmSchedule", (JsonElement body) => store.Confirm(body));
            api.MapPost("/DeviceToken", (DeviceTokenDto token) => store.DeviceTokens[token.DeviceId] = token.Token);
            api.MapDelete("/DeviceToken/{deviceId}", (string deviceId) => store.DeviceTokens.Remove(deviceId) ? Results.Ok() : Results.NotFound());
            api.MapGet("/Notification", (int Take, int Skip) => store.Notifications.OrderByDescending(n => n.DateCreated).Skip(Skip).Take(Take));
            api.MapPost("/Notification/Viewed/{id}", (int id) => store.MarkViewed(id));
            api.MapGet("/Customer", () => store.Seed.Customers.Select(c => new { c.Id, c.Name }));
            api.MapGet("/MyLeaveBalance", (HttpRequest request) => store.GetBalances(store.Customer(request)));
            api.MapGet("/Leave", () => store.Leaves.Select(l => l.ToDto(store)));
            api.MapDelete("/Leave/{key}", (string key) => store.DeleteLeave(key));
            api.MapGet("/AddLeave", (HttpRequest request) => store.GetAddLeaveInfo(store.Customer(request)));
            api.MapGet("/AddLeaveWeekBreakdownV2", (HttpRequest request, string LeaveStartDate, string LeaveEndDate) =>
                Store.GetBreakdown(store.Customer(request), Store.ParseMinute(LeaveStartDate), Store.ParseMinute(LeaveEndDate)));
            api.MapPost("/AddLeaveV2", (HttpRequest request, AddLeaveRequest leave) => store.AddLeave(store.Customer(request), leave));
            api.MapGet("/Availability", (DateTime aDayInTheWeek) => store.GetAvailability(aDayInTheWeek));
            api.MapPost("/Availability", (Period period) => store.AddAvailability(period));
            api.MapDelete("/Availability/{key}", (string key) => store.DeleteAvailability(key));
            api.MapGet("/AvailabilitySettings", () => new { ExtraAvailabilityTimeSlots = store.Seed.TimeSlots });
            api.MapGet("/Clock", () => new { Customers = store.Seed.Customers.Select(c => new { c.Id, c.Name, c.CostCenters }) });
            api.MapPost("/Clock", (HttpRequest request, ClockRequest clock) => store.Clock(store.Customer(request), clock));
            return app;
        }
    }

    public class Store
    {
        private readonly HashSet<DateTime> confirmedWeeks = new HashSet<DateTime>();
        private readonly HashSet<DateTime> confirmedRemarks = new HashSet<DateTime>();
        private readonly List<Period> extraAvailability = new List<Period>();
        private readonly Dictionary<int, DateTime> clockedIn = new Dictionary<int, DateTime>();

        public Store(Seed seed)
        {
            Seed = seed;
            Notifications = seed.Notifications.Select(n => new Notification
            {
                Id = n.Id, Header = n.Header, Body = n.Body, CustomerName = n.CustomerName,
                DateCreated = Today.AddDays(-n.DaysAgo).AddHours(9), HasBeenViewed = n.HasBeenViewed
            }).ToList();
            Leaves = seed.Leaves.Select(l => new Leave
            {
                Key = l.Key, LeaveTypeId = l.LeaveTypeId, Reason = l.Reason, State = l.State, Hours = l.Hours,
                From = Today.AddDays(l.StartDaysFromToday), To = Today.AddDays(l.StartDaysFromToday + l.Days),
                RequestedOn = Today.AddDays(l.StartDaysFromToday - 20).AddHours(10)
            }).ToList();
        }

        public static DateTime Today => DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);

        public static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

        public Seed Seed { get; }

        public Dictionary<string, string> DeviceTokens { get; } = new Dictionary<string, string>();

        public List<Notification> Notifications { get; }

        public List<Leave> Leaves { get; }

        public bool IsAuthorized(string header)
        {
            if (header == null || !header.StartsWith("Basic "))
            {
                return false;
            }

            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            return credentials == Seed.Employee.UserName + ":" + Seed.Employee.Password;
        }

        public SeedCustomer Customer(HttpRequest request)
            => Seed.Customers.Single(c => c.Id.ToString() == request.Headers["CustomerId"].ToString());

        public static DateTime Monday(DateTime day) => day.Date.AddDays(-(((int)day.DayOfWeek + 6) % 7));

        public static DateTime ParseMinute(string text) => DateTime.ParseExact(text, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

        private static DateTime At(DateTime day, string time) => day.Add(TimeSpan.Parse(time, CultureInfo.InvariantCulture));

        public object GetSchedule(DateTime dayInWeek)
        {
            var monday = Monday(dayInWeek);
            var days = Enumerable.Range(0, 7).Select(i => monday.AddDays(i)).Select(day => new
            {
                Date = day,
                Shifts = Seed.ShiftPattern.Where(s => s.DayOfWeek == (int)day.DayOfWeek).Select(s => new
                {
                    CustomerName = Seed.Customers.Single(c => c.Id == s.CustomerId).Name,
                    s.TeamName,
                    s.TeamId,
                    From = At(day, s.From),
                    To = s.To == null ? (DateTime?)null : At(day, s.To),
                    s.Remarks,
                    s.Skills,
                    s.Location
                }).ToList()
            }).ToList();
            var hasShifts = days.Any(d => d.Shifts.Any());
            return new
            {
                Week = new { Number = ISOWeek.GetWeekOfYear(monday), From = monday },
                Days = days,
                CanConfirm = hasShifts && !confirmedWeeks.Contains(monday),
                AllConfirmed = hasShifts && confirmedWeeks.Contains(monday),
                HasUnconfirmedRemarks = Seed.EmptyVacancyRemarks.Any() && !confirmedRemarks.Contains(monday),
                EmptyVacancyRemarks = Seed.EmptyVacancyRemarks,
                PlannedForMultipleCustomers = days.SelectMany(d => d.Shifts).Select(s => s.CustomerName).Distinct().Count() > 1
            };
        }

        public IResult Confirm(JsonElement body)
        {
            if (body.TryGetProperty("Monday", out var monday))
            {
                confirmedWeeks.Add(Monday(monday.GetDateTime()));
            }
            else if (body.TryGetProperty("RemarksMonday", out var remarksMonday))
            {
                confirmedRemarks.Add(Monday(remarksMonday.GetDateTime()));
            }
            else
            {
                return Results.BadRequest();
            }

            return Results.Ok();
        }

        public IResult MarkViewed(int id)
        {
            var notification = Notifications.SingleOrDefault(n => n.Id == id);
            if (notification == null)
            {
                return Results.NotFound();
            }

            notification.HasBeenViewed = true;
            return Results.Ok();
        }

        public object GetBalances(SeedCustomer customer) => customer.Balances.Select(b => new
        {
            b.Type,
            b.TypeName,
            CurrentBalance = b.Mutations.Sum(m => m.Hours),
            LeaveBalances = b.Mutations.Select(m => new { Date = Today.AddDays(-m.DaysAgo), m.Hours, m.Reason })
        });

        public IResult DeleteLeave(string key)
        {
            var leave = Leaves.SingleOrDefault(l => l.Key == key);
            if (leave == null)
            {
                return Results.NotFound();
            }

            if (!leave.IsDeletable)
            {
                return Results.BadRequest("Dit verlof kan niet meer verwijderd worden.");
            }

            Leaves.Remove(leave);
            return Results.Ok();
        }

        public object GetAddLeaveInfo(SeedCustomer customer) => new
        {
            customer.ViewNetHoursField,
            MinStartDate = Today,
            StartDate = Today.AddDays(1),
            EndDate = Today.AddDays(2),
            FirstDayOfWeek = 1,
            LeaveTemplates = new[] { new { Id = 0, Name = "Deel van een dag" }, new { Id = 1, Name = "Eén dag" }, new { Id = 2, Name = "Meerdere dagen" } },
            customer.LeaveTypes,
            customer.NetToZeroLeaveTypeIds
        };

        /// <summary>
        /// One row per week the range touches, with the contract's hours for its working days.
        /// A range that does not end after its start is refused.
        /// </summary>
        public static object GetBreakdown(SeedCustomer customer, DateTime start, DateTime end)
        {
            if (end <= start)
            {
                return Results.BadRequest("Het einde van het verlof ligt niet na het begin.");
            }

            var rows = new List<object>();
            for (var monday = Monday(start); monday <= end; monday = monday.AddDays(7))
            {
                var rowStart = start > monday ? start : monday;
                var rowEnd = end < monday.AddDays(7) ? end : monday.AddDays(7);
                var workingDays = Enumerable.Range(0, (rowEnd.Date - rowStart.Date).Days + 1)
                    .Select(i => rowStart.Date.AddDays(i))
                    .Count(d => d < rowEnd && d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday);
                rows.Add(new
                {
                    WeekNumber = ISOWeek.GetWeekOfYear(monday),
                    DateOfFirstDayOfWeek = monday,
                    StartDate = rowStart,
                    EndDate = rowEnd,
                    NetHours = customer.ContractHoursPerWeek * workingDays / 5m,
                    ContractHours = (decimal?)customer.ContractHoursPerWeek
                });
            }

            return rows;
        }

        public object AddLeave(SeedCustomer customer, AddLeaveRequest request)
        {
            var errors = new List<string>();
            var periods = request.LeavePeriods ?? new List<LeavePeriodRequest>();
            if (customer.LeaveTypes.Any() && request.LeaveTypeId == null)
            {
                errors.Add("Selecteer een verlofsoort.");
            }
            else if (request.LeaveTypeId != null && customer.LeaveTypes.All(t => t.Id != request.LeaveTypeId))
            {
                errors.Add("Onbekende verlofsoort.");
            }

            DateTime from = default, to = default;
            if (!periods.Any())
            {
                errors.Add("Geef een periode op.");
            }
            else if (request.LeaveTemplateId == 1)
            {
                from = periods[0].StartDate.Date;
                to = from.AddDays(1);
            }
            else if (request.LeaveTemplateId == 0)
            {
                from = At(periods[0].StartDate.Date, periods[0].FromTime);
                to = At(periods[0].StartDate.Date, periods[0].ToTime);
            }
            else
            {
                from = periods.First().StartDate;
                to = periods.Last().EndDate ?? from;
            }

            if (periods.Any() && to <= from)
            {
                errors.Add("Het einde van het verlof ligt niet na het begin.");
            }

            if (periods.Any() && from.Date < Today)
            {
                errors.Add("Verlof kan niet in het verleden beginnen.");
            }

            var messages = errors.Any()
                ? errors.Select(e => new { Type = 10, Message = e }).ToList()
                : new[] { new { Type = 1, Message = "Je verlofaanvraag is ingediend." } }.ToList();
            if (!errors.Any())
            {
                var hours = periods.Sum(p => p.NetHours);
                Leaves.Add(new Leave
                {
                    Key = "L-" + Guid.NewGuid().ToString("N").Substring(0, 8), LeaveTypeId = request.LeaveTypeId, Reason = request.Reason,
                    State = "Awaiting", From = from, To = to, RequestedOn = Now, Hours = hours > 0 ? (double?)hours : null
                });
            }

            return new { InputValidationFailed = errors.Any(), Messages = messages, MessagesJoined = string.Join(Environment.NewLine, messages.Select(m => m.Message)) };
        }

        public object GetAvailability(DateTime dayInWeek)
        {
            var monday = Monday(dayInWeek);
            var recurring = Enumerable.Range(0, 7).Select(i => monday.AddDays(i))
                .SelectMany(day => Seed.RecurringAvailability.Where(r => r.DayOfWeek == (int)day.DayOfWeek).Select(r => new
                {
                    Key = $"R-{day:yyyyMMdd}-{r.From}",
                    From = At(day, r.From),
                    To = At(day, r.To),
                    Type = "RecurringlyAvailable",
                    IsDeletable = false,
                    NotDeletableReason = "Vaste beschikbaarheid wijzig je via je planner."
                }));
            var extra = extraAvailability.Where(p => Monday(p.From) == monday).Select(p => new
            {
                p.Key, p.From, p.To, Type = "ExtraAvailable", IsDeletable = true, NotDeletableReason = (string)null
            });
            return recurring.Concat(extra).OrderBy(a => a.From);
        }

        public IResult AddAvailability(Period period)
        {
            if (period.From >= period.To)
            {
                return Results.BadRequest("Het einde ligt niet na het begin.");
            }

            if (extraAvailability.Any(p => p.From < period.To && period.From < p.To))
            {
                return Results.BadRequest("Er is al extra beschikbaarheid in deze periode.");
            }

            period.Key = "E-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            extraAvailability.Add(period);
            return Results.Ok();
        }

        public IResult DeleteAvailability(string key)
        {
            if (key.StartsWith("R-"))
            {
                return Results.BadRequest("Vaste beschikbaarheid kan niet verwijderd worden.");
            }

            return extraAvailability.RemoveAll(p => p.Key == key) > 0 ? Results.Ok() : Results.NotFound();
        }

        public object Clock(SeedCustomer customer, ClockRequest request)
        {
            string failure = null;
            if (request.IsInClock && clockedIn.ContainsKey(customer.Id))
            {
                failure = "Je bent al ingeklokt.";
            }
            else if (!request.IsInClock && !clockedIn.ContainsKey(customer.Id))
            {
                failure = "Je bent niet ingeklokt.";
            }
            else if (request.IsInClock && customer.CostCenters.Any() && customer.CostCenters.All(c => c.Code != request.CostCenterCode))
            {
                failure = "Onbekende kostenplaats.";
            }

            if (failure != null)
            {
                return new { Success = false, Message = failure, Date = (DateTime?)null, request.IsInClock };
            }

            var now = Now;
            if (request.IsInClock)
            {
                clockedIn[customer.Id] = now;
            }
            else
            {
                clockedIn.Remove(customer.Id);
            }

            return new { Success = true, Message = $"{(request.IsInClock ? "Ingeklokt" : "Uitgeklokt")} om {now:HH:mm} uur.", Date = (DateTime?)now, request.IsInClock };
        }
    }

    public class Leave
    {
        public string Key { get; set; }
        public int? LeaveTypeId { get; set; }
        public string Reason { get; set; }
        public string State { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public DateTime RequestedOn { get; set; }
        public double? Hours { get; set; }

        public bool IsDeletable => State == "Awaiting";

        public object ToDto(Store store) => new
        {
            Key,
            LeaveType = store.Seed.Customers.SelectMany(c => c.LeaveTypes).FirstOrDefault(t => t.Id == LeaveTypeId)?.Name,
            Reason,
            From,
            To,
            ConfirmationState = State,
            ConfirmedOrDeclinedOn = State == "Confirmed" || State == "Declined" ? RequestedOn.AddDays(2) : (DateTime?)null,
            RequestedOn,
            IsDeletable,
            TotalHoursOfLeave = Hours
        };
    }

    public class Notification
    {
        public int Id { get; set; }
        public string Header { get; set; }
        public string Body { get; set; }
        public string CustomerName { get; set; }
        public DateTime DateCreated { get; set; }
        public bool HasBeenViewed { get; set; }
    }

    public class Period
    {
        public string Key { get; set; }
        public DateTime From { get; set; }
        public DateTime To { get; set; }
    }

    public class DeviceTokenDto
    {
        public string Token { get; set; }
        public string DeviceId { get; set; }
        public string Platform { get; set; }
        public string OsVersion { get; set; }
    }

    public class ClockRequest
    {
        public string CostCenterCode { get; set; }
        public bool IsInClock { get; set; }
    }

    public class AddLeaveRequest
    {
        public int LeaveTemplateId { get; set; }
        public int? LeaveTypeId { get; set; }
        public string Reason { get; set; }
        public List<LeavePeriodRequest> LeavePeriods { get; set; }
    }

    public class LeavePeriodRequest
    {
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string FromTime { get; set; }
        public string ToTime { get; set; }
        public decimal NetHours { get; set; }
    }

    public class Seed
    {
        public SeedEmployee Employee { get; set; }
        public List<SeedCustomer> Customers { get; set; }
        public List<SeedShift> ShiftPattern { get; set; }
        public List<SeedRemark> EmptyVacancyRemarks { get; set; }
        public List<SeedLeave> Leaves { get; set; }
        public List<SeedAvailability> RecurringAvailability { get; set; }
        public List<SeedTimeSlot> TimeSlots { get; set; }
        public List<SeedNotification> Notifications { get; set; }
    }

    public class SeedEmployee
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FullName { get; set; }
    }

    public class SeedCustomer
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool ViewNetHoursField { get; set; }
        public decimal ContractHoursPerWeek { get; set; }
        public List<SeedLeaveType> LeaveTypes { get; set; }
        public List<int> NetToZeroLeaveTypeIds { get; set; }
        public List<SeedCostCenter> CostCenters { get; set; }
        public List<SeedBalance> Balances { get; set; }
    }

    public class SeedLeaveType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class SeedCostCenter
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class SeedBalance
    {
        public string Type { get; set; }
        public string TypeName { get; set; }
        public List<SeedMutation> Mutations { get; set; }
    }

    public class SeedMutation
    {
        public int DaysAgo { get; set; }
        public decimal Hours { get; set; }
        public string Reason { get; set; }
    }

    public class SeedShift
    {
        public int DayOfWeek { get; set; }
        public int CustomerId { get; set; }
        public string TeamName { get; set; }
        public int TeamId { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public List<string> Skills { get; set; }
        public string Location { get; set; }
        public string Remarks { get; set; }
    }

    public class SeedRemark
    {
        public string TeamName { get; set; }
        public string Remark { get; set; }
    }

    public class SeedLeave
    {
        public string Key { get; set; }
        public int? LeaveTypeId { get; set; }
        public string Reason { get; set; }
        public int StartDaysFromToday { get; set; }
        public int Days { get; set; }
        public string State { get; set; }
        public double? Hours { get; set; }
    }

    public class SeedAvailability
    {
        public int DayOfWeek { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }

    public class SeedTimeSlot
    {
        public string From { get; set; }
        public string To { get; set; }
    }

    public class SeedNotification
    {
        public int Id { get; set; }
        public string Header { get; set; }
        public string Body { get; set; }
        public string CustomerName { get; set; }
        public int DaysAgo { get; set; }
        public bool HasBeenViewed { get; set; }
    }
}
