using UnityEngine;
using System;
using System.Data;
using Mono.Data.Sqlite;

namespace briraTix.Dalnodex.DataAccess
{
    public class BaseDAO
    {
        protected IDbConnection dbConnection;
        protected IDbCommand dbCommand;
        protected IDataReader dbReader;
        protected IDbTransaction dbTransaction;

        /// <summary>
        /// Must be called before any other method here; every helper creates its commands from this
        /// connection.
        /// </summary>
        public void SetDBConnection(IDbConnection iDbConnection)
        {
            dbConnection = iDbConnection;
            dbCommand = dbConnection.CreateCommand();
        }

        /// <summary>
        /// The action is expected to fill in the shared dbCommand; the transaction commits only
        /// when it changes at least one row, and rolls back when it changes none or fails.
        /// </summary>
        protected void PerformNonQueryTransaction(Action transactionAction, Action<SqliteException> exceptionAction = null)
        {
            using (dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.Connection = dbConnection;

                try
                {
                    dbTransaction = dbConnection.BeginTransaction();

                    transactionAction();

                    if (dbCommand.ExecuteNonQuery() > 0)
                    {
                        dbTransaction.Commit();
                    }
                    else
                    {
                        dbTransaction.Rollback();
                    }
                }
                catch (SqliteException e)
                {
                    if (exceptionAction != null)
                    {
                        exceptionAction(e);
                    }
                    else
                    {
                        Debug.LogError("Sql exception " + e);
                    }
                    
                }
                finally
                {
                    // Disposing a transaction that was not committed rolls it back.
                    dbTransaction?.Dispose();
                    dbCommand.Dispose();
                }
            }
        }

        /// <summary>
        /// Appends a statement to the shared dbCommand, its @0, @1... bound to the values given
        /// (renamed so that each statement of a command keeps its own).
        /// </summary>
        protected void AddStatement(string sql, params object[] values)
        {
            string prefix = "@p" + dbCommand.Parameters.Count + "_";
            dbCommand.CommandText += sql.Replace("@", prefix) + ";";
            for (int i = 0; i < values.Length; i++)
            {
                IDbDataParameter parameter = dbCommand.CreateParameter();
                parameter.ParameterName = prefix + i;
                parameter.Value = values[i] ?? DBNull.Value;
                dbCommand.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Dates are kept as text that SafeDateTimeParse reads back.
        /// </summary>
        protected static string DateText(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Text, Number and Flag read a column of dbReader's current row.
        /// </summary>
        protected string Text(string column)
        {
            return dbReader[column] as string;
        }

        protected int Number(string column)
        {
            return Convert.ToInt32(dbReader[column]);
        }

        protected bool Flag(string column)
        {
            return Convert.ToBoolean(dbReader[column]);
        }

        /// <summary>
        /// Empty, "0", "0000-00-00" and unparseable text all map to DateTime.MinValue instead of
        /// throwing.
        /// </summary>
        protected static DateTime SafeDateTimeParse(string dateString)
        {
            if (String.IsNullOrEmpty(dateString) || dateString == "0" || dateString == "0000-00-00")
            {
                return new DateTime();
            }
            else
            {
                DateTime date;

                if (!DateTime.TryParse(dateString, out date))
                {
                    return new DateTime();
                }

                return date;
            }
        }

        /// <summary>
        /// readDataAction must read through the shared dbReader while inside the call; the reader
        /// is closed as soon as it returns. The query's @0, @1... take the values given.
        /// </summary>
        protected void ReadData(string query, Action readDataAction, Action<SqliteException> exceptionAction = null, params object[] values)
        {
            using (dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.Connection = dbConnection;
                AddStatement(query, values);

                try
                {
                    dbReader = dbCommand.ExecuteReader();

                    readDataAction();
                }


                catch (SqliteException e)
                {
                    if (exceptionAction != null)
                    {
                        exceptionAction(e);
                    }
                    else
                    {
                        Debug.LogError("Sql exception " + e);
                    }
                    
                }
                finally
                {
                    // dbReader keeps the reader from any earlier call, so a failed ExecuteReader
                    // leads to closing the stale reader instead.
                    if (dbReader != null)
                    {
                        dbReader.Close();
                    }
                    dbCommand.Dispose();
                }
            }
        }
    }
}
