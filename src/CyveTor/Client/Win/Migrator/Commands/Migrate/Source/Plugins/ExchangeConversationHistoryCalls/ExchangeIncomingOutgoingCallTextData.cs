/*
 * Subject and participants of one call part, with static readers that return null for a null part
 * instead of throwing.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls
{
    public class ExchangeIncomingOutgoingCallTextData
    {
        public string Subject { get; set; }

        public string[] Participants { get; set; }

        /// <summary>
        /// Null when the call part is missing.
        /// </summary>
        public static string GetSubject(ExchangeIncomingOutgoingCallTextData callTextData)
        {
            return callTextData?.Subject;
        }

        /// <summary>
        /// Follows GetSubject's rule: a null call part gives null participants.
        /// </summary>
        public static string[] GetParticipants(ExchangeIncomingOutgoingCallTextData callTextData)
        {
            return callTextData?.Participants;
        }
    }
}
