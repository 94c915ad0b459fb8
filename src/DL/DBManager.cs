/*
 * Runs MySQL stored procedures over one connection, chosen by the Web.config connection string
 * named after an Application value, and returns each call's result sets as a DataSet; Dispose
 * releases that connection.
 */
using MySqlConnector;
using System;
using System.Collections;
using System.Configuration;
using System.Data;

namespace B2Sell.DL
{
    public class DBManager : IDisposable
    {
        private MySqlConnection objConnection;

        public DBManager(Application application)
        {
            objConnection = new MySqlConnection(ConfigurationManager.ConnectionStrings[application.ToString()].ConnectionString);
        }

        public DataSet ExecuteQuery(string procedureName, Hashtable parameters)
        {
            using (MySqlCommand objCommand = new MySqlCommand(procedureName, objConnection))
            {
                objCommand.CommandType = CommandType.StoredProcedure;
                // Each key is cast to string and used as the parameter name; a null table throws
                // here.
                foreach (DictionaryEntry objEntry in parameters)
                {
                    objCommand.Parameters.AddWithValue((string)objEntry.Key, objEntry.Value);
                }
                DataSet dsResult = new DataSet();
                // Fill opens the closed connection and closes it again afterwards, so no explicit
                // Open is needed; each result set becomes one table.
                new MySqlDataAdapter(objCommand).Fill(dsResult);
                return dsResult;
            }
        }

        public void Dispose()
        {
            objConnection.Dispose();
        }
    }
}
