// Stands in for the maker's storage library: the sequence numbers of change log entries.
namespace Shared.Storage
{
    public class RandomSequence
    {
        public int Value { get; }

        public RandomSequence(int value)
        {
            Value = value;
        }
    }

    public static class RandomSequenceExtensions
    {
        // A missing sequence starts a new one at 1.
        public static RandomSequence Next(this RandomSequence sequence)
        {
            return new RandomSequence(sequence == null ? 1 : sequence.Value + 1);
        }
    }
}
