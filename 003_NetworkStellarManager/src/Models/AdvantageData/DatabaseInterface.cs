using Microsoft.Data.SqlClient;

namespace NetworkStellarManager.Models.AdvantageData
{
    public static class DatabaseInterface
    {
        /// <summary>
        /// Runs an INSERT, UPDATE, DELETE (or any statement) on SQL Server and says whether it ran.
        /// </summary>
        public static bool SqlIUD(string query, string connectionString)
        {
            try
            {
                using (var connection = new SqlConnection(connectionString))
                using (var command = new SqlCommand(query, connection))
                {
                    connection.Open();
                    command.ExecuteNonQuery();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }
    }
}
