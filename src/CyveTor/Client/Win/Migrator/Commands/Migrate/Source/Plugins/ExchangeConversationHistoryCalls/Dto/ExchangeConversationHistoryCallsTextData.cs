/*
 * Text data of a call history activity, holding only the Incoming call part, which may be null.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto
{
    public class ExchangeConversationHistoryCallsTextData
    {
        public ExchangeIncomingOutgoingCallTextData Incoming { get; set; }
    }
}
