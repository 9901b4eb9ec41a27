/*
 * Opens and closes the connections used by the query helpers. close accepts null or an already
 * closed connection, and disposes any non-null one.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public static class SQLConnection
{
    public static SqlConnection open(string connectionString)
    {
        SqlConnection connection = new SqlConnection(connectionString);
        connection.Open();
        return connection;
    }

    public static void close(SqlConnection connection)
    {
        if (connection != null)
        {
            if (connection.State != ConnectionState.Closed)
                connection.Close();
            connection.Dispose();
        }
    }
}
