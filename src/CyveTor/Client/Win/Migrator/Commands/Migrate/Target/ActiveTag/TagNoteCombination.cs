/*
 * Immutable pairing of a tag array with notes text; the array reference is kept, so callers can
 * still change its elements.
 */
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.ActiveTag
{
    public class TagNoteCombination
    {
        private readonly string[] _tags;
        private readonly string _notes;

        public string[] Tags => _tags;

        public string Notes => _notes;

        public TagNoteCombination(String[] tags, string notes)
        {
            _tags = tags;
            _notes = notes;
        }
    }
}
