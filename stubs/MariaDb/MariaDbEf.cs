// Stand-in for SQL Server: runs the add-on's EF6 code on MariaDB.
// EF's own SQL Server provider writes the T-SQL; this rewrites it for MariaDB and runs it through MySqlConnector.
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.SqlServer;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace MariaDbEf
{
    // EF6 provider: SQL Server provider generates T-SQL, we hand back a MySqlCommand with MariaDB SQL.
    public sealed class MariaDbProviderServices : DbProviderServices
    {
        public static readonly MariaDbProviderServices Instance = new MariaDbProviderServices();
        static DbProviderServices Sql => SqlProviderServices.Instance;

        /// <summary>
        /// The manifest token is fixed at "2008" without opening the connection, whereas
        /// SqlProviderServices asks the connected server for its version.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection) => "2008";
        protected override DbProviderManifest GetDbProviderManifest(string token) => Sql.GetProviderManifest("2008");

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree tree)
        {
            DbCommand src = Sql.CreateCommandDefinition(manifest, tree).CreateCommand();
            var cmd = new MySqlCommand(TSql.ToMariaDb(src.CommandText)) { CommandType = src.CommandType };
            foreach (DbParameter p in src.Parameters)
                cmd.Parameters.Add(new MySqlParameter(p.ParameterName, p.Value) { Direction = p.Direction });
            return CreateCommandDefinition(cmd); // clones the prototype (ICloneable) per execution
        }
    }

    // Rewrites raw SQL given to Database.SqlQuery/ExecuteSqlCommand ("exec Proc").
    public sealed class MariaDbCommandInterceptor : IDbCommandInterceptor
    {
        static void Fix(DbCommand c) { if (c is MySqlCommand) c.CommandText = TSql.ToMariaDb(c.CommandText); }
        public void ReaderExecuting(DbCommand c, DbCommandInterceptionContext<DbDataReader> x) => Fix(c);
        public void NonQueryExecuting(DbCommand c, DbCommandInterceptionContext<int> x) => Fix(c);
        public void ScalarExecuting(DbCommand c, DbCommandInterceptionContext<object> x) => Fix(c);
        public void ReaderExecuted(DbCommand c, DbCommandInterceptionContext<DbDataReader> x) { }
        public void NonQueryExecuted(DbCommand c, DbCommandInterceptionContext<int> x) { }
        public void ScalarExecuted(DbCommand c, DbCommandInterceptionContext<object> x) { }
    }

    public static class TSql
    {
        static readonly Regex Tokens = new Regex(@"'(?:[^']|'')*'|\[dbo\]\.|\[([^\]]*)\]|(?i:\bSELECT\s+TOP\s*\(\s*([^)]+?)\s*\)\s*)|[()]");
        static readonly Regex Exec = new Regex(@"^\s*exec(?:ute)?\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static string ToMariaDb(string sql)
        {
            var m = Exec.Match(sql);
            if (m.Success) return "CALL " + m.Groups[1].Value + "(" + m.Groups[2].Value + ")";
            if (sql.IndexOf('[') < 0 && sql.IndexOf("TOP", StringComparison.OrdinalIgnoreCase) < 0 && !Regex.IsMatch(sql, @"^\s*(INSERT|DELETE)\b")) return sql;

            // one pass: quote identifiers, drop [dbo]., turn SELECT TOP (n) into LIMIT n at the end of that SELECT's scope
            var sb = new StringBuilder(sql.Length + 32);
            var pendingLimit = new System.Collections.Generic.Stack<(int depth, string n)>();
            int depth = 0, pos = 0;
            foreach (Match t in Tokens.Matches(sql))
            {
                sb.Append(sql, pos, t.Index - pos); pos = t.Index + t.Length;
                string v = t.Value;
                if (v[0] == '\'') sb.Append(v);
                else if (v == "[dbo].") { }
                else if (t.Groups[1].Success) sb.Append('`').Append(t.Groups[1].Value.Replace("`", "``")).Append('`');
                else if (t.Groups[2].Success) { sb.Append("SELECT "); pendingLimit.Push((depth, t.Groups[2].Value)); }
                else if (v == "(") { depth++; sb.Append(v); }
                else { while (pendingLimit.Count > 0 && pendingLimit.Peek().depth == depth) sb.Append(" LIMIT ").Append(pendingLimit.Pop().n); depth--; sb.Append(v); }
            }
            sb.Append(sql, pos, sql.Length - pos);
            while (pendingLimit.Count > 0) sb.Append(" LIMIT ").Append(pendingLimit.Pop().n);
            sql = sb.ToString();

            // T-SQL CAST target types MariaDB lacks (EF emits cast(1 as bit) for Any()/bool projections, CAST(NULL AS varchar(1)) in unions)
            sql = Regex.Replace(sql, @"\bAS\s+(?:(bit)|bigint|smallint|tinyint|n?varchar\((?:max|\d+)\)|(datetime2))\s*\)",
                c => c.Groups[1].Success ? "AS UNSIGNED)" : c.Groups[2].Success ? "AS DATETIME(6))" : c.Value.IndexOf("char", StringComparison.OrdinalIgnoreCase) >= 0 ? "AS CHAR)" : "AS SIGNED)", RegexOptions.IgnoreCase);
            // DML: INSERT [t] -> INSERT INTO, DELETE [t] -> DELETE FROM, statement separators, identity read-back
            sql = Regex.Replace(sql, @"^(\s*)INSERT\s+(?!INTO\b)", "$1INSERT INTO ", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"^(\s*)DELETE\s+(?!FROM\b)", "$1DELETE FROM ", RegexOptions.IgnoreCase);
            if (Regex.IsMatch(sql, @"^\s*(INSERT|UPDATE)\b", RegexOptions.IgnoreCase))
                sql = Regex.Replace(sql, @";?\r?\n(?=SELECT\s)", ";\n")
                           .Replace("@@ROWCOUNT", "ROW_COUNT()")
                           .Replace("scope_identity()", "LAST_INSERT_ID()");
            return sql;
        }
    }

    public sealed class MariaDbConfiguration : DbConfiguration
    {
        public const string Invariant = "MySqlConnector";
        public MariaDbConfiguration()
        {
            SetProviderFactory(Invariant, MySqlConnectorFactory.Instance);
            SetProviderServices(Invariant, MariaDbProviderServices.Instance);
            AddInterceptor(new MariaDbCommandInterceptor());
            // Passing null turns off database initialization for this context, so EF neither
            // creates the database nor checks its schema, unlike EF's default
            // CreateDatabaseIfNotExists initializer.
            SetDatabaseInitializer<DALDAVEL.DALDAVELContext.DALDAVEL_DbContext>(null);
        }
    }
}
