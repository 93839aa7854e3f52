using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Helpers
{
	public static class JsonSerializerSettingsFactory
	{
		/// <summary>
		/// Plain settings: no converters, dates left as Json.NET reads them.
		/// </summary>
		public static JsonSerializerSettings CreateRaw()
		{
			return new JsonSerializerSettings();
		}
	}
}
