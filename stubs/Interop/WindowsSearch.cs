// Stand-in for Windows Search (Microsoft.Search.Interop), which only Windows provides. It is not the index:
// the query helper builds the Windows Search SQL from its properties and the user's query, as the pane needs,
// and the connection string names the Windows Search OLE DB provider.
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Search.Interop
{
    public class CSearchManagerClass
    {
        public CSearchCatalogManager GetCatalog(string pszCatalog)
        {
            return new CSearchCatalogManager(pszCatalog);
        }
    }

    public class CSearchCatalogManager
    {
        internal CSearchCatalogManager(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public CSearchQueryHelper GetQueryHelper()
        {
            return new CSearchQueryHelper(Name);
        }
    }

    public class CSearchQueryHelper
    {
        private readonly string m_catalog;

        internal CSearchQueryHelper(string catalog)
        {
            m_catalog = catalog;
            QuerySelectColumns = "System.ItemUrl";
            QueryWhereRestrictions = string.Empty;
            QuerySorting = string.Empty;
        }

        public string ConnectionString
        {
            get { return "Provider=Search.CollatorDSO;Extended Properties=\"Application=Windows\""; }
        }

        public string QuerySelectColumns { get; set; }

        /// <summary>
        /// Conditions appended to the WHERE clause, each starting with AND
        /// </summary>
        public string QueryWhereRestrictions { get; set; }

        public string QuerySorting { get; set; }

        /// <summary>
        /// The SQL that asks the catalog for the items holding every word of the user's query
        /// </summary>
        public string GenerateSQLFromUserQuery(string pszQuery)
        {
            string columns = string.Join(", ", QuerySelectColumns.Split(',').Select(c => "\"" + c.Trim() + "\""));
            string terms = string.Join(" AND ", Regex.Matches(pszQuery ?? string.Empty, @"""[^""]+""|\S+").Cast<Match>()
                .Select(m => "CONTAINS(*, '" + (m.Value.StartsWith("\"") ? m.Value : "\"" + m.Value + "*\"").Replace("'", "''") + "')"));
            string sql = "SELECT " + columns + " FROM \"" + m_catalog + "\" WHERE " + (terms.Length == 0 ? "1=1" : terms);
            if (!string.IsNullOrWhiteSpace(QueryWhereRestrictions))
            {
                sql += " " + QueryWhereRestrictions.Trim();
            }
            if (!string.IsNullOrWhiteSpace(QuerySorting))
            {
                sql += " ORDER BY " + QuerySorting;
            }
            return sql;
        }
    }
}
