using Npgsql;

// The tests share one database and the session keys a sign-in reads from it: they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BackOffice.Tests
{
    /// <summary>Puts test rows in and reads them back through PostgreSQL, the database behind the site.</summary>
    public static class Db
    {
        static readonly string ConnectionString = "Host=127.0.0.1;Port=5432;Username=backoffice;Password=backoffice;Database="
            + (System.Environment.GetEnvironmentVariable("BACKOFFICE_DB") ?? "backoffice");

        public static int Execute(string sql, params object[] values)
        {
            using var con = new NpgsqlConnection(ConnectionString);
            con.Open();
            using var cmd = new NpgsqlCommand(sql, con);
            foreach (var v in values) cmd.Parameters.Add(new NpgsqlParameter { Value = v });
            return cmd.ExecuteNonQuery();
        }

        public static object Scalar(string sql, params object[] values)
        {
            using var con = new NpgsqlConnection(ConnectionString);
            con.Open();
            using var cmd = new NpgsqlCommand(sql, con);
            foreach (var v in values) cmd.Parameters.Add(new NpgsqlParameter { Value = v });
            return cmd.ExecuteScalar();
        }
    }
}
