// Stands in for the maker's storage library: the settings, timesheet and accounting-export documents.
using System;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.TimeSheet;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.AppSettings
{
    public class SettingsDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public SettingsDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            documentDatabase.Configure(DocumentConfiguration.Create<DynamicSettings>());
        }

        public Task<DynamicSettings> SaveDynamicSettings(DynamicSettings settings, CancellationToken cancellationToken)
        {
            return documentDatabase.CreateAsync(settings, cancellationToken);
        }
    }
}

namespace Shared.Storage.Timesheets
{
    public class Timesheet
    {
        public int TimesheetId { get; set; }

        public string Name { get; set; }

        public string NameTranslationKey { get; set; }

        public string Filter { get; set; }

        public bool UseTimeFormat { get; set; }

        public string DateRangeType { get; set; }

        public int DateRangeFrom { get; set; }

        public int DateRangeTo { get; set; }

        public TotalType TotalType { get; set; }

        public bool IncludeComments { get; set; }

        public bool HideZeroResultColumns { get; set; }

        public int[] ColumnTypes { get; set; }

        public string[] TimelineKeys { get; set; }

        public bool EnableRounding { get; set; }

        public int RoundingPrecision { get; set; }

        public RoundingOption RoundingOption { get; set; }

        public bool NeverRoundToZero { get; set; }

        public DateTime UpdatedUtcTime { get; set; }
    }

    public class TimesheetDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public TimesheetDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            documentDatabase.Configure<Timesheet>(config => config
                .UsingKey(timesheet => timesheet.TimesheetId, false)
                .WithUpdatedTime(timesheet => timesheet.UpdatedUtcTime, false)
                .WithInitializer((timesheet, metadata) =>
                {
                    timesheet.TimesheetId = int.Parse(metadata.Id);
                    timesheet.UpdatedUtcTime = metadata.UpdatedUtcTime;
                    return timesheet;
                }));
        }

        // Stores the timesheet as a new document; the result carries its id.
        public Task<Timesheet> SaveTimesheetAsync(Timesheet timesheet, CancellationToken cancellationToken)
        {
            return documentDatabase.CreateAsync(timesheet, cancellationToken);
        }
    }
}

namespace Shared.Storage.QuickBooksSettings
{
    public class QuickBooksSettings
    {
        public bool IncludePendingInvoices { get; set; }
        public string CommisionItemReference { get; set; }
        public string TipsItemReference { get; set; }
        public string FuelChargeItemReference { get; set; }
        public string TransportationChargeItemReference { get; set; }
        public string ValuationChargeItemReference { get; set; }
        public string SurchargeInsuranceItemReference { get; set; }
        public string CODChargeItemReference { get; set; }
        public string NonBarCodeChargeItemReference { get; set; }
        public string HandlingChargeItemReference { get; set; }
        public string BookingFeeItemReference { get; set; }
        public string PackingFeeItemReference { get; set; }
        public string MultipleShipmentChargeItemReference { get; set; }
    }

    public static class QuickBooksSettingsExtensions
    {
        public static void SetIncludePendingInvoices(this QuickBooksSettings settings, bool value) => settings.IncludePendingInvoices = value;
        public static void SetCommisionItemReference(this QuickBooksSettings settings, string value) => settings.CommisionItemReference = value;
        public static void SetTipsItemReference(this QuickBooksSettings settings, string value) => settings.TipsItemReference = value;
        public static void SetFuelChargeItemReference(this QuickBooksSettings settings, string value) => settings.FuelChargeItemReference = value;
        public static void SetTransportationChargeItemReference(this QuickBooksSettings settings, string value) => settings.TransportationChargeItemReference = value;
        public static void SetValuationChargeItemReference(this QuickBooksSettings settings, string value) => settings.ValuationChargeItemReference = value;
        public static void SetSurchargeInsuranceItemReference(this QuickBooksSettings settings, string value) => settings.SurchargeInsuranceItemReference = value;
        public static void SetCODChargeItemReference(this QuickBooksSettings settings, string value) => settings.CODChargeItemReference = value;
        public static void SetNonBarCodeChargeItemReference(this QuickBooksSettings settings, string value) => settings.NonBarCodeChargeItemReference = value;
        public static void SetHandlingChargeItemReference(this QuickBooksSettings settings, string value) => settings.HandlingChargeItemReference = value;
        public static void SetBookingFeeItemReference(this QuickBooksSettings settings, string value) => settings.BookingFeeItemReference = value;
        public static void SetPackingFeeItemReference(this QuickBooksSettings settings, string value) => settings.PackingFeeItemReference = value;
        public static void SetMultipleShipmentChargeItemReference(this QuickBooksSettings settings, string value) => settings.MultipleShipmentChargeItemReference = value;
    }

    public class QuickBooksSettingsDatabase
    {
        private readonly DocumentDatabase documentDatabase;

        public QuickBooksSettingsDatabase(DocumentDatabase documentDatabase)
        {
            this.documentDatabase = documentDatabase;
            documentDatabase.Configure(DocumentConfiguration.Create<QuickBooksSettings>());
        }

        public Task<QuickBooksSettings> SaveQuickBooksSettingsDocument(QuickBooksSettings settings, CancellationToken cancellationToken)
        {
            return documentDatabase.CreateAsync(settings, cancellationToken);
        }
    }
}
