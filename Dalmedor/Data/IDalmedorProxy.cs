/*
 * Declares the backend calls the app relies on: credentials and profile, weekly schedule and
 * remark confirmation, device-token registration, paged notifications, leaves and balances,
 * availability, and clocking in or out. Credential calls are synchronous, while every data call
 * returns a Task. Two enums give status message kinds and leave templates.
 */
using Dalmedor.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalmedor.Data {
	public interface IDalmedorProxy {
		bool CredentialsAreSet ();
		void SetCredentials (string userName, string password);
		void ClearCredentials ();
		Task<ProfileDto> GetProfileAsync ();

		Task<Schedule> GetScheduleAsync (DateTime date);
		/// <summary>
		/// Schedule and remark confirmations take the week's Monday, while GetScheduleAsync takes
		/// any DateTime.
		/// </summary>
		Task<bool> ConfirmScheduleAsync (DateTime monday);
		Task<bool> ConfirmRemarksAsync (DateTime monday);

		Task<bool> RegisterDeviceTokenAsync (string token, string deviceId, string platform, string osVersion);
		Task<bool> UnregisterDeviceIdAsync (string deviceId);

		/// <summary>
		/// The defaults ask for the first 25; take 25 with skip 25 asks for the next 25.
		/// </summary>
		Task<List<NotificationDto>> GetNotificationsAsync (int take = 25, int skip = 0);
		Task<bool> ConfirmReadNotificationAsync (int notificationId);

		Task<List<Leave>> GetLeavesAsync ();
		Task<bool> DeleteLeaveAsync (string key);
		Task<List<LeaveBalance>> GetLeaveBalancesAsync ();
		Task<List<CustomerDto>> GetCustomersAsync();
		Task<AddLeaveInfoDto> GetAddLeaveInfoAsync (int customerId);
		Task<List<AddLeaveInfoBreakdownDto>> GetAddLeaveInfoBreakdownAsync (int customerId, DateTime startDate, DateTime endDate);
		Task<AddLeaveResponseDto> AddLeaveAsync (int customerId, AddLeaveDto leave);

		Task<List<Availability>> GetAvailabilityAsync (DateTime date);
		Task<List<ExtraAvailabilityTemplate>> GetAvailabilityTemplatesAsync ();
		Task<bool> AddExtraAvailabilityAsync (AddAvailabilityDto availability);
		Task<bool> DeleteAvailabilityAsync (string key);

		Task<ClockOverviewDto> GetClockOverviewAsync ();
		Task<ClockResultDto> ClockAsync (int customerId, string costCenterCode, bool isInClock);
	}

	/// <summary>
	/// Explicit values keep each member's number fixed if members are reordered.
	/// </summary>
	public enum StatusMessageType
	{
		Edited = 0,
		Created = 1,
		Deleted = 2,
		Other = 3,
		Success = 4,
		NotOk = 5,
		SystemError = 6,
		Declined = 7,
		Confirmed = 8,
		Warning = 9,
		Error = 10
	}

	public enum LeaveTemplateEnum
	{
		PartOfDay = 0,

		FullDay = 1,

		MultipleDays = 2,
	}
}
