/*
 * Export settings: a flag for including pending invoices, then one item reference string per kind
 * of charge or fee, such as tips, fuel, handling or packing. The references are kept as plain
 * strings, none of them is checked here, and any of them may be null.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport
{
    public class SourceQuickBooksExportSettings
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
}
