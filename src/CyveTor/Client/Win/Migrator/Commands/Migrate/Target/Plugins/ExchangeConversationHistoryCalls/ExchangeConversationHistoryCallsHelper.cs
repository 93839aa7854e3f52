/*
 * Builds target properties for an Exchange conversation-history calls timeline from its JSON text.
 * The subject and the participants are both derived by static methods of
 * ExchangeIncomingOutgoingCallTextData from the single deserialized Incoming value.
 */
using System.Collections.Generic;

using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto;

using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Plugins.ExchangeConversationHistoryCalls
{
    public static class ExchangeConversationHistoryCallsHelper
    {
        public static bool MigrateTargetValues(string textData, out Dictionary<string, object> properties)
        {
            var exchangeConversationHistoryCallsTextData = JsonConvert.DeserializeObject<ExchangeConversationHistoryCallsTextData>(textData);

            // No other part of the deserialized data is written; both keys change together
            // whenever Incoming changes, and no key is added for anything else.
            properties = new Dictionary<string, object>
                             {
                                 { "Subject", ExchangeIncomingOutgoingCallTextData.GetSubject(exchangeConversationHistoryCallsTextData.Incoming) },
                                 { "Participants", ExchangeIncomingOutgoingCallTextData.GetParticipants(exchangeConversationHistoryCallsTextData.Incoming) }
                             };

            return true;
        }
    }
}
