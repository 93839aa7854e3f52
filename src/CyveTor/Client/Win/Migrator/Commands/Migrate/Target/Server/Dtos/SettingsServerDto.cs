namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server.Dtos
{
    /// <summary>
    /// One server connection as kept in the new dynamic settings; the password is protected for
    /// the new store.
    /// </summary>
    public class SettingsServerDto
    {
        public string Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public bool SyncTagsFromServer { get; set; }

        /// <summary>
        /// Marks the server the client works with; the others are kept beside it.
        /// </summary>
        public bool IsPrimary { get; set; }
    }
}
