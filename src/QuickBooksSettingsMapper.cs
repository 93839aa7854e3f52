using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.QuickBooksExport;
using Shared.Storage.QuickBooksSettings;
using System.Threading;

/// <summary>
/// Converts the old client's accounting-export settings into the new settings object, copying one
/// field per setter.
/// </summary>
internal class QuickBooksSettingsMapper
{
  public static QuickBooksSettings MapQuickBooksSettings(SourceDatabaseReader reader, CancellationToken cancellationToken)
  {
    // A null result means the source database holds no export settings, and the mapper then
    // returns null instead of an empty settings object.
    SourceQuickBooksExportSettings sourceQuickBooksExportSettings = aip.fkd(reader, cancellationToken);
    if (sourceQuickBooksExportSettings == null)
      return (QuickBooksSettings) null;
    // Every setter below writes into this one instance, so the order of the calls does not change
    // the result.
    QuickBooksSettings quickBooksSettings = aiq.fkf();
    QuickBooksSettingsExtensions.SetIncludePendingInvoices(quickBooksSettings, air.fkh(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetCommisionItemReference(quickBooksSettings, ait.fkl(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetTipsItemReference(quickBooksSettings, aiv.fkp(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetFuelChargeItemReference(quickBooksSettings, aix.fkt(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetTransportationChargeItemReference(quickBooksSettings, aiz.fkx(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetValuationChargeItemReference(quickBooksSettings, ajb.flb(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetSurchargeInsuranceItemReference(quickBooksSettings, ajd.flf(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetCODChargeItemReference(quickBooksSettings, ajf.flj(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetNonBarCodeChargeItemReference(quickBooksSettings, ajh.fln(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetHandlingChargeItemReference(quickBooksSettings, ajj.flr(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetBookingFeeItemReference(quickBooksSettings, ajl.flv(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetPackingFeeItemReference(quickBooksSettings, ajn.flz(sourceQuickBooksExportSettings));
    QuickBooksSettingsExtensions.SetMultipleShipmentChargeItemReference(quickBooksSettings, ajp.fmd(sourceQuickBooksExportSettings));
    // Each setter takes its value from the source settings object, so each field maps one-to-one
    // from the old client.
    return quickBooksSettings;
  }
}
