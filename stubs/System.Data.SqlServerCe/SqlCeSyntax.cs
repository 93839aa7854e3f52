// Part of the SQL Server Compact stand-in: turns the T-SQL forms the callers use into SQLite.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    public static class SqlCeSyntax
    {
        public static string ParameterName(string name)
        {
            return name.StartsWith("@") ? name : "@" + name;
        }

        // Drops dbo., ISNULL -> IFNULL, SELECT TOP n -> a LIMIT n subquery, "IN @list" with a list value -> "IN (@list_0, @list_1, ...)".
        public static string Rewrite(string sql, List<KeyValuePair<string, object>> parameters)
        {
            sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\s*\.\s*", string.Empty, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = RewriteTop(sql);

            foreach (var parameter in parameters.ToArray())
            {
                if (!(parameter.Value is IEnumerable list) || parameter.Value is string || parameter.Value is byte[])
                {
                    continue;
                }

                var items = list.Cast<object>().Select((value, index) => new KeyValuePair<string, object>(parameter.Key + "_" + index, value)).ToArray();
                sql = Regex.Replace(sql, @"\bIN\s+" + Regex.Escape(parameter.Key) + @"\b", "IN (" + string.Join(", ", items.Select(i => i.Key)) + ")", RegexOptions.IgnoreCase);
                parameters.Remove(parameter);
                parameters.AddRange(items);
            }

            return sql;
        }

        /// <summary>
        /// Unlike SQL Server Compact, which runs TOP itself, here each SELECT TOP n is rewritten
        /// into a LIMIT subquery for SQLite; for example, SELECT TOP (5) a FROM t becomes SELECT *
        /// FROM (SELECT a FROM t LIMIT 5).
        /// </summary>
        private static string RewriteTop(string sql)
        {
            var top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", RegexOptions.IgnoreCase);
            for (var match = top.Match(sql); match.Success; match = top.Match(sql))
            {
                var bodyStart = match.Index + match.Length;
                var bodyEnd = FindSelectEnd(sql, bodyStart);
                var body = sql.Substring(bodyStart, bodyEnd - bodyStart);
                var trimmed = body.TrimEnd();
                sql = sql.Substring(0, match.Index)
                    + "SELECT * FROM (SELECT" + match.Groups[1].Value + trimmed + " LIMIT " + match.Groups[2].Value + match.Groups[3].Value + ")"
                    + body.Substring(trimmed.Length) + sql.Substring(bodyEnd);
            }

            return sql;
        }

        // The select ends at a closing bracket of its parent, a ';' or a set operator at its own level.
        private static int FindSelectEnd(string sql, int start)
        {
            var depth = 0;
            for (var i = start; i < sql.Length; i++)
            {
                var c = sql[i];
                if (c == '\'')
                {
                    i = sql.IndexOf('\'', i + 1);
                    if (i < 0)
                    {
                        return sql.Length;
                    }
                }
                else if (c == '(')
                {
                    depth++;
                }
                else if (c == ')')
                {
                    if (depth-- == 0)
                    {
                        return i;
                    }
                }
                else if (depth == 0 && (c == ';' || Regex.IsMatch(sql.Substring(i, Math.Min(10, sql.Length - i)), @"^(UNION|EXCEPT|INTERSECT)\b", RegexOptions.IgnoreCase) && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]))))
                {
                    return i;
                }
            }

            return sql.Length;
        }
    }
}
