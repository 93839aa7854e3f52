/*
 * Turns an activity's text data, XML optionally prefixed by '9', into name/value pairs from the
 * root's child elements. Foreign keys are remapped through an id map. Pairs are yielded lazily, so
 * any parse error surfaces during enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
	public static class SourceEntityTextDataHelper
	{
		public static IEnumerable<KeyValuePair<string, object>> GetMappedValuesFromTextData(string textData, Dictionary<int, int> relatedActivityIdMap)
		{
			if (string.IsNullOrEmpty(textData))
			{
				yield break;
			}

			if (textData.First() == '9')
			{
				// A text of only "9" becomes empty here and yields nothing.
				textData = textData.Substring(1);
			}

			var xml = !string.IsNullOrEmpty(textData) ? XDocument.Parse(textData).Root : null;
			if (xml == null)
			{
				yield break;
			}

			foreach (var element in xml.Elements())
			{
				if (element.Attributes().Any() || element.Name.LocalName == "v")
				{
					continue;
				}

				if (element.Name.LocalName == "foreignkey")
				{
					int resultId;
					// For example, value "5" with map {5→12} yields ("foreignkey", 12) as an int;
					// non-numeric or unmapped values are dropped.
					if (!int.TryParse(element.Value, out resultId))
					{
						continue;
					}

					if (!relatedActivityIdMap.ContainsKey(resultId))
					{
						continue;
					}
					
					resultId = relatedActivityIdMap[resultId];
					yield return new KeyValuePair<string, object>(element.Name.LocalName, resultId);
				}
				else
				{
					yield return new KeyValuePair<string, object>(element.Name.LocalName, element.Value);
				}
			}
		}
	}
}
