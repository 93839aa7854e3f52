/*
 * In-memory settings source whose update swaps the held settings wholesale.
 */
using System.Threading;
using System.Threading.Tasks;
using Oblatix.ManicTime.Shared;
using Oblatix.ManicTime.Shared.AppSettings;

namespace CyveTor.Client.Win.Migrator
{
    public class MigratorSettingsSourceSource : MemorySettingsSource, IDynamicSettingsSourceUpdater
    {
        public MigratorSettingsSourceSource(DynamicSettings settings)
            : base(settings)
        {
        }

        public Task UpdateAsync(DynamicSettings settings, CancellationToken cancellationToken)
        {
            Settings = settings;
            // Finishes at once and ignores the cancellation token, so callers never actually wait.
            return Task.FromResult<bool>(true);
        }
    }
}
