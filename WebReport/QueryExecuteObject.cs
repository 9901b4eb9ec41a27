/*
 * Runs parameterized reads against the WebReportConnection section's connection string. It also
 * runs a list of commands as one transaction on a given connection string. Each call opens its own
 * connection and closes it in a finally block, so no connection outlives a call, even when it
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Runs queries on the [WRConnection] database of WebConfig.ini
/// </summary>
public static class QueryExecuteObject
{
    private static string connectionString()
    {
        return WebConfigINI.DatabaseConnetion(WebConfigINI.SectionName.WebReportConnection);
    }

    /// <summary>
    /// When there are no rows, the result is an empty table, not null.
    /// </summary>
    public static DataTable dataTable(string query, params SqlParameter[] parameters)
    {
        DataTable dt = new DataTable();
        SqlConnection cn = SQLConnection.open(connectionString());
        try
        {
            using (SqlDataAdapter adapter = new SqlDataAdapter(query, cn))
            {
                // A SqlParameter that already belongs to another command makes AddRange throw, so
                // parameter objects cannot be reused across calls.
                adapter.SelectCommand.Parameters.AddRange(parameters);
                adapter.Fill(dt);
            }
        }
        finally
        {
            SQLConnection.close(cn);
        }
        return dt;
    }

    public static object ExecuteScalar(string query, params SqlParameter[] parameters)
    {
        SqlConnection cn = SQLConnection.open(connectionString());
        try
        {
            using (SqlCommand cmd = new SqlCommand(query, cn))
            {
                cmd.Parameters.AddRange(parameters);
                // Gives the first column of the first row. It returns null when there are no rows,
                // and DBNull.Value when that cell is NULL.
                return cmd.ExecuteScalar();
            }
        }
        finally
        {
            SQLConnection.close(cn);
        }
    }

    public static void BeginCommit(List<string> commands, string connectionString)
    {
        SqlConnection cn = SQLConnection.open(connectionString);
        // All commands share one transaction. If any command fails, the earlier ones are rolled
        // back and the original exception is rethrown. An empty list just commits.
        SqlTransaction transaction = cn.BeginTransaction();
        try
        {
            foreach (string command in commands)
            {
                using (SqlCommand cmd = new SqlCommand(command, cn, transaction))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            transaction.Commit();
        }
        catch (Exception)
        {
            transaction.Rollback();
            throw;
        }
        finally
        {
            SQLConnection.close(cn);
        }
    }
}
