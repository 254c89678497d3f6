/*
 * Drives a clock-in and clock-out screen. On arrival it loads a clock overview from the shared
 * proxy and fills the employer picker, and choosing an employer fills the cost-center picker. The
 * "in" and "out" tab flags decide whether a cost center is shown, checked and sent. The clock
 * command checks the selection, sends it through the proxy and reports the outcome in a dialog,
 * with IsSubmitted blocking overlapping taps and adding an ellipsis to the button label. The
 * private selectedCustomer and selectedCostCenter objects are kept in step with the name-based
 * picker properties by those properties' setters.
 */
using Dalmedor.Data;
using Dalmedor.Tools;
using Microsoft.AppCenter.Crashes;
using Plugin.Connectivity;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalmedor.ViewModels
{
    public class ClockPageViewModel : ViewModelBase
    {
        private readonly IPageDialogService dialogService;
        /// <summary>
        /// Last overview fetched in OnNavigatedTo; only its Customers list is read.
        /// </summary>
        private ClockOverviewDto clockOverview;
        /// <summary>
        /// Resolved from SelectedCustomerName by SetSelectedCustomer; it stays null until a
        /// customer is resolved.
        /// </summary>
        private ClockCustomerDto selectedCustomer;
        /// <summary>
        /// Resolved from SelectedCostCenterName within selectedCustomer's cost centers, and null
        /// when no name is selected.
        /// </summary>
        private ClockCostCenterDto selectedCostCenter;

        public ClockPageViewModel(IPageDialogService dialogService)
        {
            this.dialogService = dialogService;

            this.SelectTabCommand = new DelegateCommand<string>(this.SelectTab);
            this.ClockCommand = new DelegateCommand(this.Clock);
        }

        // Is loading

        private bool isLoading = true;
        public bool IsLoading
        {
            get { return this.isLoading; }
            set { SetProperty(ref this.isLoading, value); }
        }

        // Success

        private bool isSuccess = false;
        public bool IsSuccess
        {
            get { return this.isSuccess; }
            set { SetProperty(ref this.isSuccess, value); }
        }

        // Customers

        private List<ClockCustomerDto> customers;
        public List<ClockCustomerDto> Customers
        {
            get { return this.customers; }
            set { SetProperty(ref customers, value); }
        }

        private List<string> customerNames;
        public List<string> CustomerNames
        {
            get { return customerNames; }
            set { SetProperty(ref customerNames, value); }
        }

        private string selectedCustomerName;
        /// <summary>
        /// SetSelectedCustomer runs after every assignment, even an unchanged one, so each set
        /// re-resolves the customer and rebuilds the cost-center list.
        /// </summary>
        public string SelectedCustomerName
        {
            get { return this.selectedCustomerName; }
            set
            {
                SetProperty(ref this.selectedCustomerName, value);
                this.SetSelectedCustomer();
            }
        }

        // CostCenters

        private List<string> costCenterNames;
        public List<string> CostCenterNames
        {
            get { return costCenterNames; }
            set { SetProperty(ref costCenterNames, value); }
        }

        private string selectedCostCenterName;
        /// <summary>
        /// Every assignment re-resolves selectedCostCenter, including a null one, which clears it.
        /// </summary>
        public string SelectedCostCenterName
        {
            get { return selectedCostCenterName; }
            set
            {
                SetProperty(ref this.selectedCostCenterName, value);
                this.SetSelectedCostCenter();
            }
        }

        // Show selects
        private bool showCustomerSelect;
        /// <summary>
        /// Hidden when the overview has exactly one customer, because that customer is picked
        /// automatically.
        /// </summary>
        public bool ShowCustomerSelect
        {
            get { return this.showCustomerSelect; }
            set { SetProperty(ref this.showCustomerSelect, value); }
        }

        private bool showCostCenterSelect;
        /// <summary>
        /// True only on the "in" tab and only while the selected customer has cost centers.
        /// </summary>
        public bool ShowCostCenterSelect
        {
            get { return this.showCostCenterSelect; }
            set { SetProperty(ref this.showCostCenterSelect, value); }
        }

        // Templates

        private bool isInTemplate;
        public bool IsInTemplate
        {
            get { return this.isInTemplate; }
            set { SetProperty(ref this.isInTemplate, value); }
        }

        private bool isOutTemplate;
        public bool IsOutTemplate
        {
            get { return this.isOutTemplate; }
            set { SetProperty(ref this.isOutTemplate, value); }
        }

        public DelegateCommand<string> SelectTabCommand { get; private set; }
        private void SelectTab(string template)
        {
            // A null parameter or "in" in any casing selects the in tab; every other value selects
            // out, so "Uit" gives out.
            this.IsInTemplate = template == null || template.ToLower() == "in";
            this.IsOutTemplate = !this.IsInTemplate;

            // When the customer has no cost centers the picker flag is left unchanged, which
            // SetSelectedCustomer has already set to false.
            if (selectedCustomer != null && selectedCustomer.CostCenters != null && selectedCustomer.CostCenters.Any())
                this.ShowCostCenterSelect = this.IsInTemplate;

            this.SetButtonText();
        }

        // Clock

        private bool isSubmitted;
        public bool IsSubmitted
        {
            get { return this.isSubmitted; }
            set
            {
                // SetButtonText reads the backing field, so it must run after SetProperty has
                // stored the new value.
                SetProperty(ref this.isSubmitted, value);
                this.SetButtonText();
            }
        }

        private string buttonText = "Inklokken";
        public string ButtonText
        {
            get { return this.buttonText; }
            set { SetProperty(ref this.buttonText, value); }
        }

        public DelegateCommand ClockCommand { get; private set; }
        /// <summary>
        /// Runs as async void, so every failure is caught inside; the result is only visible
        /// through dialogs, IsSuccess and the button state.
        /// </summary>
        private async void Clock()
        {
            try
            {
                // Cleared first so a success from an earlier attempt does not stay visible during
                // this one.
                this.IsSuccess = false;

                // A tap while a request is pending exits here; the pending call resets the flag
                // when it finishes.
                if (this.IsSubmitted)
                    return;

                // Set before any await so a second tap is rejected at once; the setter also
                // changes the label, for example to "Inklokken...".
                this.IsSubmitted = true;

                var validationMessage = this.GetValidationMessage();
                if (validationMessage != null)
                {
                    await this.dialogService.DisplayAlertAsync("Validatiefout", validationMessage, "Ok");
                    this.IsSubmitted = false;
                    return;
                }

                // selectedCustomer is non-null here because validation passed. The cost-center
                // code is sent only when clocking in; clocking out passes null.
                var clockResult = await App.DalmedorProxy.ClockAsync(this.selectedCustomer.Id, this.IsInTemplate ? this.selectedCostCenter?.Code : null, this.IsInTemplate);
                // A null result is treated as a failed call, and the flag is reset so the user can
                // retry.
                if (clockResult == null)
                {
                    await this.dialogService.DisplayAlertAsync("Fout opgetreden", $"Er ging iets fout bij het {(IsInTemplate ? "in" : "uit")}klokken. Probeer het nogmaals.", "Ok");
                    this.IsSubmitted = false;
                    return;
                }
                else
                {
                    this.IsSuccess = clockResult.Success;
                    string title = clockResult.Success ? $"Succesvol {(IsInTemplate ? "in" : "uit")}geklokt" : "Fout opgetreden";
                    await this.dialogService.DisplayAlertAsync(title, clockResult.Message, "Ok");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are tracked in App Center with no dialog; the flag is reset below so
                // the button works again.
                Crashes.TrackError(ex);
            }

            this.IsSubmitted = false;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Each arrival resets the screen to the in tab before loading.
            this.SelectTab("In");

            this.IsLoading = true;

            this.clockOverview = await App.DalmedorProxy.GetClockOverviewAsync();
            // If the overview or its customer list is null, the lists stay as they were and only
            // the loading flag is cleared. An empty list selects no employer, which validation
            // then reports.
            if (this.clockOverview != null && this.clockOverview.Customers != null)
            {
                this.Customers = this.clockOverview.Customers;
                this.CustomerNames = Customers.Select(c => c.Name).ToList();
                // Preselects the first customer; the setter resolves it and fills the cost-center
                // picker.
                this.SelectedCustomerName = Customers.FirstOrDefault()?.Name;
            }

            this.IsLoading = false;
        }

        /// <summary>
        /// Customers must be set before SelectedCustomerName, as OnNavigatedTo does, because Count
        /// is read without a null check.
        /// </summary>
        private void SetSelectedCustomer()
        {
            // With a single customer that customer is used whatever name is selected, and the
            // picker is hidden.
            if (this.Customers.Count == 1)
            {
                this.selectedCustomer = Customers.FirstOrDefault();
                this.ShowCustomerSelect = false;
            }
            else
            {
                // With several customers the name decides, and no match leaves selectedCustomer
                // null.
                this.selectedCustomer = Customers.FirstOrDefault(c => c.Name == SelectedCustomerName);
                this.ShowCustomerSelect = true;
            }

            // When no customer resolves, the cost-center list and its selection keep their earlier
            // values.
            if (selectedCustomer != null)
            {
                if (selectedCustomer.CostCenters != null && selectedCustomer.CostCenters.Any())
                {
                    this.CostCenterNames = selectedCustomer.CostCenters.Select(c => c.Name).ToList();

                    // A single cost center is auto-selected and several force a choice: ["A"]
                    // selects "A", while ["A","B"] selects null.
                    this.SelectedCostCenterName = CostCenterNames.Count == 1 ? CostCenterNames.FirstOrDefault() : null;

                    this.ShowCostCenterSelect = this.IsInTemplate;
                }
                else
                {
                    this.CostCenterNames = new List<string>();
                    this.SelectedCostCenterName = null;
                    this.ShowCostCenterSelect = false;
                }
            }
        }

        private void SetSelectedCostCenter()
        {
            // Names are compared exactly, and duplicate names resolve to the first match.
            if (selectedCustomer != null && SelectedCostCenterName != null)
                selectedCostCenter = selectedCustomer.CostCenters.FirstOrDefault(c => c.Name == SelectedCostCenterName);
            else
                selectedCostCenter = null;
        }

        /// <summary>
        /// Returns a Dutch message for the first failed rule, or null when clocking may proceed.
        /// </summary>
        private string GetValidationMessage()
        {
            if (selectedCustomer == null)
                return "Selecteer een werkgever.";

            // A cost center is required only on the in tab and only when the customer has any.
            if (selectedCustomer.CostCenters != null && selectedCustomer.CostCenters.Any() && selectedCostCenter == null && IsInTemplate)
                return "Selecteer een kostenplaats.";

            return null;
        }

        private void SetButtonText()
        {
            // The out tab while submitted gives "Uitklokken...".
            var buttonText = (IsInTemplate ? "In" : "Uit") + "klokken";

            if (this.isSubmitted)
                buttonText += "...";

            this.ButtonText = buttonText;
        }
    }
}
