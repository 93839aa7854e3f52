/*
 * Converts the source database's QuickBooks export settings into a QuickBooksSettings object for
 * the migration target. It reads the settings once through the SourceDatabaseReader and returns
 * null when the source has none. Otherwise it copies the pending-invoice flag and twelve item
 * references one at a time through QuickBooksSettingsExtensions setters.
 */
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using Shared.Storage.QuickBooksSettings;
using System.Threading;

internal class QuickBooksSettingsMapper
{
  /// <summary>
  /// The reader must be non-null because it is dereferenced before any check, and the token is only
  /// passed on to the read.
  /// </summary>
  public static QuickBooksSettings MapQuickBooksSettings(SourceDatabaseReader reader, CancellationToken cancellationToken)
  {
    SourceQuickBooksExportSettings sourceQuickBooksExportSettings = reader.GetQuickBooksExportSettings(cancellationToken);
    // A missing source record yields null rather than a default settings object, so callers must
    // handle null.
    if (sourceQuickBooksExportSettings == null)
      return null;
    QuickBooksSettings quickBooksSettings = new QuickBooksSettings();
    // Each setter gets the new instance plus the matching source value, which is copied as is with
    // no conversion or validation here.
    QuickBooksSettingsExtensions.SetIncludePendingInvoices(quickBooksSettings, sourceQuickBooksExportSettings.IncludePendingInvoices);
    QuickBooksSettingsExtensions.SetCommisionItemReference(quickBooksSettings, sourceQuickBooksExportSettings.CommisionItemReference);
    QuickBooksSettingsExtensions.SetTipsItemReference(quickBooksSettings, sourceQuickBooksExportSettings.TipsItemReference);
    QuickBooksSettingsExtensions.SetFuelChargeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.FuelChargeItemReference);
    QuickBooksSettingsExtensions.SetTransportationChargeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.TransportationChargeItemReference);
    QuickBooksSettingsExtensions.SetValuationChargeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.ValuationChargeItemReference);
    QuickBooksSettingsExtensions.SetSurchargeInsuranceItemReference(quickBooksSettings, sourceQuickBooksExportSettings.SurchargeInsuranceItemReference);
    QuickBooksSettingsExtensions.SetCODChargeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.CODChargeItemReference);
    QuickBooksSettingsExtensions.SetNonBarCodeChargeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.NonBarCodeChargeItemReference);
    QuickBooksSettingsExtensions.SetHandlingChargeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.HandlingChargeItemReference);
    QuickBooksSettingsExtensions.SetBookingFeeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.BookingFeeItemReference);
    QuickBooksSettingsExtensions.SetPackingFeeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.PackingFeeItemReference);
    QuickBooksSettingsExtensions.SetMultipleShipmentChargeItemReference(quickBooksSettings, sourceQuickBooksExportSettings.MultipleShipmentChargeItemReference);
    return quickBooksSettings;
  }
}
