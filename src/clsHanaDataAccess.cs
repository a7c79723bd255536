/*
 * Base data-access layer for SAP HANA queries and Service Layer reads, inherited by the DAL
 * classes. OpenConnection builds a connection from the configured string reduced to user, password
 * and server. Callers pass it to FillDataset or FillDataset_Params, which run the query through a
 * data adapter into a DataSet, and ConvertTo then maps each row onto an entity by matching column
 * names to property names. GetRecord reads a single scalar over a connection it opens and disposes
 * itself. GetDataFromServiceLayer logs in for a database and returns the JSON text of the
 * response's value member.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Sap.Data.Hana;
using PDFScannerCore.Entity;
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using PDFScannerCore.Helpers;

namespace PDFScannerCore
{
    public class clsHanaDataAccess
    {
        /// <summary>
        /// Replaced by every OpenConnection call, so it holds only the most recently created
        /// connection.
        /// </summary>
        private HanaConnection conn;

        public clsHanaDataAccess() { }
        /// <summary>
        /// Creates a new connection on each call and returns it unopened. The query helpers hand it
        /// to a data adapter rather than opening it here.
        /// </summary>
        public HanaConnection OpenConnection()
        {
            try
            {
                conn = new HanaConnection();
                conn.ConnectionString = GetSqlConnectionString();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return conn;
        }
        /// <summary>
        /// Parses the configured connection string and rebuilds it from UserName, Password and
        /// Server only, so every other key is dropped. For example, user U, password P and server
        /// h:30015 yield "UserID=U;Password=P;Server=h:30015".
        /// </summary>
        public string GetSqlConnectionString()
        {
            try
            {
                HanaConnectionStringBuilder sqlBuilder = new HanaConnectionStringBuilder(ConfigManager.GetConnectionString());
                var connString = "UserID=" + sqlBuilder.UserName + ";" +
                                          "Password=" + sqlBuilder.Password + ";" +
                                          "Server=" + sqlBuilder.Server;
                return connString;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Escapes a name for use inside a double-quoted identifier by doubling each embedded
        /// quote, so MY"DB becomes MY""DB, and null becomes "". Callers still write the surrounding
        /// quotes themselves.
        /// </summary>
        protected string QuoteIdentifier(string name)
        {
            return (name ?? "").Replace("\"", "\"\"");
        }
        private void CloseConnection(HanaConnection conn)
        {
            conn.Close();
        }
        /// <summary>
        /// Collects the column names once, then builds one T per row through getObject. If anything
        /// throws, including a null table, the list is returned as it stood. That is the empty
        /// list, because lst is only replaced after every row has converted.
        /// </summary>
        public List<T> ConvertTo<T>(DataTable datatable) where T : new()
        {
            List<string> columnsNames;
            List<T> lst = new List<T>();
            try
            {
                columnsNames = new List<string>();
                foreach (DataColumn DataColumn in datatable.Columns)
                    columnsNames.Add(DataColumn.ColumnName);

                lst = datatable.AsEnumerable().ToList().ConvertAll<T>(row => getObject<T>(row, columnsNames));

                return lst;
            }
            catch
            {
                return lst;
            }
        }
        /// <summary>
        /// Fills each public property of a new T from the column whose name matches it ignoring
        /// case. Properties without a matching column keep their defaults.
        /// </summary>
        public T getObject<T>(DataRow row, List<string> columnsName) where T : new()
        {
            T obj = new T();
            try
            {
                string columnname = "";
                string value = "";
                PropertyInfo[] Properties;
                Properties = typeof(T).GetProperties();
                foreach (PropertyInfo objProperty in Properties)
                {
                    try
                    {
                        // The match ignores case, so a column CARDCODE fills a property CardCode.
                        // Find returns null when nothing matches, and the next check skips that
                        // property.
                        columnname = columnsName.Find(name => name.ToLower() == objProperty.Name.ToLower());

                        if (!string.IsNullOrEmpty(columnname))
                        {
                            value = row[columnname].ToString();
                            // A DBNull or empty cell gives "", so the property is left at its
                            // default instead of being set.
                            if (!string.IsNullOrEmpty(value))
                            {
                                // For nullable property types only, '$' and ',' are stripped
                                // first: "$1,234.50" becomes "1234.50" and then 1234.50 for a
                                // decimal?. Non-nullable properties get the raw text.
                                if (Nullable.GetUnderlyingType(objProperty.PropertyType) != null)
                                {
                                    value = row[columnname].ToString().Replace("$", "").Replace(",", "");
                                    // Convert.ChangeType parses with the current culture. A value
                                    // that fails to convert throws into the empty catch below,
                                    // which leaves only this property unset and moves on to the
                                    // next.
                                    objProperty.SetValue(obj, Convert.ChangeType(value, Nullable.GetUnderlyingType(objProperty.PropertyType)), null);
                                }
                                else
                                {
                                    value = row[columnname].ToString();
                                    objProperty.SetValue(obj, Convert.ChangeType(value, objProperty.PropertyType), null);
                                }
                            }


                        }
                    }
                    catch { }
                }
                return obj;
            }
            catch
            {
                return obj;
            }
        }

        /// <summary>
        /// Maps only the first row onto a T, matching public fields and then properties by exact,
        /// case-sensitive column name and assigning the cell object without conversion. A table
        /// with no rows throws at Rows[0].
        /// </summary>
        private T BindData_ToClass<T>(DataTable dt)
        {
            DataRow dr = dt.Rows[0];
            List<string> columnsNames = new List<string>();
            foreach (DataColumn DataColumn in dt.Columns)
                columnsNames.Add(DataColumn.ColumnName);
            T obj = Activator.CreateInstance<T>();
            FieldInfo[] fieldInfo = typeof(T).GetFields();
            foreach (var item in fieldInfo)
            {
                if (columnsNames.Contains(item.Name))
                {
                    item.SetValue(obj, dr[item.Name]);
                }
            }
            PropertyInfo[] myPropertyInfo = typeof(T).GetProperties();
            foreach (var item in myPropertyInfo)
            {
                if (columnsNames.Contains(item.Name))
                {
                    item.SetValue(obj, dr[item.Name]);
                }
            }
            return obj;
        }
        /// <summary>
        /// Runs an unparameterized query. Errors are rethrown.
        /// </summary>
        public DataTable FillDatatable(string query, HanaConnection conn)
        {
            DataTable datatable = new DataTable();
            HanaCommand cmd = null;
            HanaDataAdapter adap = null;

            try
            {
                cmd = new HanaCommand(query, conn);
                adap = new HanaDataAdapter(cmd);
                adap.Fill(datatable);

                return datatable;
            }
            catch (Exception) { throw; }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Closed)
                {
                    conn.Close();
                }
                if (datatable != null)
                    datatable.Dispose();
                if (cmd != null)
                    cmd.Dispose();
                if (adap != null)
                    adap.Dispose();
            }
            return datatable;
        }
        /// <summary>
        /// Logs in for dbName and, when the session id is non-empty and does not contain "error",
        /// GETs ServiceLayerURL + "/b1s/v1/" + serviceUrl with that session. For "ProfitCenters"
        /// the endpoint ends in /b1s/v1/ProfitCenters.
        /// </summary>
        public string GetDataFromServiceLayer(string serviceUrl, string dbName)
        {
            ServiceLayer SAPB1 = new ServiceLayer();
            

            string B1SessionID = SAPB1.Login(dbName);
            if (B1SessionID != "" && !B1SessionID.Contains("error"))
            {
                SAPB1.endPoint = ConfigManager.GetServiceLayerURL() + "/b1s/v1/" + serviceUrl;
                SAPB1.B1SESSION = B1SessionID;
                SAPB1.httpMethod = httpVerb.GET;

                string responseStr;

                bool Success = SAPB1.getRequest(out responseStr);

                // Parses the response as a JSON object and returns its value member as JSON text.
                // A response without that member makes the indexer yield null, and ToString then
                // throws.
                JObject jsonData = JsonConvert.DeserializeObject<JObject>(responseStr);

                return jsonData["value"].ToString();
            }
            else
            {
                // A failed login returns "" rather than throwing, and callers pass it straight to
                // their deserializer.
                return "";
            }
        }

        /// <summary>
        /// Follows the same steps as FillDatatable but fills a DataSet, so callers read the result
        /// through Tables[0].
        /// </summary>
        public DataSet FillDataset(string query, HanaConnection conn)
        {
            DataSet dataset = new DataSet();
            HanaCommand cmd = null;
            HanaDataAdapter adap = null;

            try
            {
                cmd = new HanaCommand(query, conn);
                adap = new HanaDataAdapter(cmd);
                adap.Fill(dataset);

                return dataset;
            }
            catch (Exception) { throw; }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Closed)
                {
                    conn.Close();
                }

                if (dataset != null)
                    dataset.Dispose();
                if (cmd != null)
                    cmd.Dispose();
                if (adap != null)
                    adap.Dispose();
            }
            return dataset;
        }
        /// <summary>
        /// Forwards to the parameterized overload with an empty parameter array.
        /// </summary>
        public string GetRecord(string query)
        {
            return GetRecord(query, new HanaParameter[0]);
        }
        /// <summary>
        /// Opens its own connection instead of using OpenConnection. It returns the first column of
        /// the first row, "" when there are no rows, and rethrows on failure.
        /// </summary>
        public string GetRecord(string query, params HanaParameter[] parameters)
        {
            string result = "";
            HanaDataReader dReader = null;
            HanaCommand command = null;

            try
            {

                var connString = GetSqlConnectionString();
                using (HanaConnection conn = new HanaConnection(connString))
                {
                    // This connection is opened here and disposed by the using block,
                    // independently of the conn field.
                    conn.Open();

                    command = new HanaCommand(query, conn);
                    command.Parameters.AddRange(parameters);
                    dReader = command.ExecuteReader();

                    // Reads only the first column of the first row and ignores any further rows. A
                    // DBNull cell gives "" through ToString.
                    if (dReader.HasRows)
                    {
                        dReader.Read();
                        result = dReader[0].ToString();
                    }

                    if (dReader != null)
                        dReader.Close();
                    if (command != null)
                        command.Dispose();
                    return result;
                }
            }
            catch (Exception)
            {
                throw;
            }

        }
        /// <summary>
        /// Queries use positional ? markers, bound in the order the parameters are given. On
        /// failure, message holds the exception text and the exception is rethrown.
        /// </summary>
        public DataSet FillDataset_Params(string commandText, CommandType commandType, HanaConnection conn, out string message, params HanaParameter[] parameters)
        {
            // Starts empty, so callers see "" after a successful fill.
            message = string.Empty;
            DataSet dataset = new DataSet();
            HanaDataAdapter adap = null;
            HanaCommand command = null;

            try
            {
                command = new HanaCommand();
                // Parameter names are not matched against the query text. The first parameter
                // given binds the first ? marker, whatever its name.
                command.Parameters.AddRange(parameters);
                command.CommandType = commandType;
                command.CommandText = commandText;
                command.Connection = conn;
                adap = new HanaDataAdapter(command);
                // Fill opens a closed connection itself and closes it again afterwards, which is
                // why callers can pass the unopened connection from OpenConnection.
                adap.Fill(dataset);

                return dataset;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                throw;
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Closed)
                {
                    conn.Close();
                }

                if (dataset != null)
                    dataset.Dispose();
                if (command != null)
                    command.Dispose();
                if (adap != null)
                    adap.Dispose();
            }
            return dataset;
        }
    }
}
