using System;
using System.Threading;
using System.Threading.Tasks;
using CyveTor.Client.Win.Migrator.Infrastructure.ConsoleWriting;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate
{
    /// <summary>
    /// One progress bar for the whole migration, written to the console as whole percents. Each
    /// part (the source copy, each migration step) is given its share of the bar when it starts.
    /// </summary>
    public class ProgressReport : IDisposable
    {
        private readonly object _lock = new object();
        private double _value;
        private int _written = -1;
        private bool _disposed;

        /// <summary>
        /// Starts a part measured in bytes that fills the given percent of the bar; the returned
        /// action takes the running total.
        /// </summary>
        public Action<long> Start(long total, int percent)
        {
            var step = new Step(this, total, percent);
            return done => step.Report(done);
        }

        /// <summary>Starts a part of the given number of steps that fills the given percent of the bar.</summary>
        public Step CreateStep(int steps, int percent)
        {
            return new Step(this, steps, percent);
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
            }
        }

        private void Set(Step step, double value)
        {
            lock (_lock)
            {
                _value += value - step.Reported;
                step.Reported = value;
                int percent = (int)Math.Min(100, _value);
                // Only a new whole percent makes a line.
                if (_disposed || percent <= _written)
                    return;

                _written = percent;
                MigratorConsoleWriter.Write(new ConsoleEntry.Progress(percent));
            }
        }

        public class Step
        {
            private readonly ProgressReport _report;
            private readonly double _total;
            private readonly int _percent;
            internal double Reported;

            internal Step(ProgressReport report, double total, int percent)
            {
                _report = report;
                _total = total;
                _percent = percent;
            }

            public Task ReportAsync(int done, CancellationToken cancellationToken)
            {
                cancellationToken.ThrowIfCancellationRequested();
                Report(done);
                return Task.FromResult(true);
            }

            public void Complete(int steps)
            {
                Report(steps);
            }

            internal void Report(double done)
            {
                _report.Set(this, _total <= 0 ? _percent : _percent * Math.Min(done, _total) / _total);
            }
        }
    }
}
