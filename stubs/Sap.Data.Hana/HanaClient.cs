// Stand-in for SAP's HANA ADO.NET client (Sap.Data.Hana), which no registry serves and whose server can't run
// here. It keeps the members that PDFScannerCore calls and hands the work on to Npgsql against the PostgreSQL
// stand-in database. It rewrites only what PostgreSQL reads otherwise: positional ? markers, and the HANA form
// UPDATE alias SET alias."C" = ... FROM "schema"."table" alias WHERE ...
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace Sap.Data.Hana
{
    /// <summary>
    /// Reads the HANA form UserID=...;Password=...;Server=host:port.
    /// </summary>
    public class HanaConnectionStringBuilder : DbConnectionStringBuilder
    {
        public HanaConnectionStringBuilder(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string UserName
        {
            get { return TryGetValue("UserID", out object value) ? value.ToString() : ""; }
        }

        public string Password
        {
            get { return TryGetValue("Password", out object value) ? value.ToString() : ""; }
        }

        public string Server
        {
            get { return TryGetValue("Server", out object value) ? value.ToString() : ""; }
        }
    }

    public class HanaConnection : IDisposable
    {
        internal NpgsqlConnection Inner = new NpgsqlConnection();

        public HanaConnection() { }

        public HanaConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Set in the HANA form; kept as the matching Npgsql string. The database is Npgsql's default, the
        /// user's name.
        /// </summary>
        public string ConnectionString
        {
            get { return Inner.ConnectionString; }
            set
            {
                HanaConnectionStringBuilder hana = new HanaConnectionStringBuilder(value);
                string[] server = hana.Server.Split(':');
                NpgsqlConnectionStringBuilder npgsql = new NpgsqlConnectionStringBuilder
                {
                    Host = server[0],
                    Username = hana.UserName,
                    Password = hana.Password
                };
                if (server.Length > 1)
                    npgsql.Port = int.Parse(server[1]);
                Inner.ConnectionString = npgsql.ConnectionString;
            }
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class HanaParameter
    {
        public HanaParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; set; }
        public object Value { get; set; }
    }

    public class HanaCommand : IDisposable
    {
        static readonly Regex UpdateFrom = new Regex(
            @"^\s*UPDATE\s+(\w+)\s+SET\s+(.*?)\s+FROM\s+(""(?:[^""]|"""")*""\.""(?:[^""]|"""")*"")\s+\1\s+WHERE\s",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public HanaCommand() { }

        public HanaCommand(string commandText, HanaConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public HanaConnection Connection { get; set; }
        public List<HanaParameter> Parameters { get; } = new List<HanaParameter>();

        public HanaDataReader ExecuteReader()
        {
            return new HanaDataReader(ToNpgsql().ExecuteReader());
        }

        /// <summary>
        /// The Npgsql command for this one, its SQL rewritten and its parameters bound in order to $1, $2...
        /// </summary>
        internal NpgsqlCommand ToNpgsql()
        {
            NpgsqlCommand command = new NpgsqlCommand(Rewrite(CommandText), Connection.Inner);
            command.CommandType = CommandType;
            foreach (HanaParameter parameter in Parameters)
                command.Parameters.Add(new NpgsqlParameter { Value = parameter.Value ?? DBNull.Value });
            return command;
        }

        static string Rewrite(string sql)
        {
            Match update = UpdateFrom.Match(sql);
            if (update.Success)
            {
                string alias = update.Groups[1].Value;
                string assignments = Regex.Replace(update.Groups[2].Value, @"\b" + alias + @"\.(?="")", "");
                sql = "UPDATE " + update.Groups[3].Value + " " + alias + " SET " + assignments + " WHERE " + sql.Substring(update.Length);
            }

            // ? becomes $n outside string literals and quoted names.
            StringBuilder result = new StringBuilder();
            char quote = '\0';
            int marker = 0;
            foreach (char c in sql)
            {
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"')
                {
                    quote = c;
                }
                else if (c == '?')
                {
                    result.Append("$" + ++marker);
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        public void Dispose() { }
    }

    public class HanaDataReader
    {
        private readonly NpgsqlDataReader reader;

        internal HanaDataReader(NpgsqlDataReader reader)
        {
            this.reader = reader;
        }

        public bool HasRows
        {
            get { return reader.HasRows; }
        }

        public object this[int ordinal]
        {
            get { return reader[ordinal]; }
        }

        public bool Read()
        {
            return reader.Read();
        }

        public void Close()
        {
            reader.Close();
        }
    }

    /// <summary>
    /// Opens the command's connection for Fill and closes it again when it was closed before.
    /// </summary>
    public class HanaDataAdapter : IDisposable
    {
        private readonly NpgsqlDataAdapter adapter;

        public HanaDataAdapter(HanaCommand command)
        {
            adapter = new NpgsqlDataAdapter(command.ToNpgsql());
        }

        public int Fill(DataTable dataTable)
        {
            return adapter.Fill(dataTable);
        }

        public int Fill(DataSet dataSet)
        {
            return adapter.Fill(dataSet);
        }

        public void Dispose()
        {
            adapter.Dispose();
        }
    }
}
