/*
 * Gives each test its own database. Create makes a uniquely named one on the test server, loads
 * schema.sql into it, opens the global SGBDM link on it as admin and returns its connection
 * string. Execute runs SQL without reading any results.
 */
using System;
using System.IO;
using LienSGBDM;
using Npgsql;

namespace Tests
{
    /// <summary>
    /// Base neuve créée avec program/schema.sql sur le PostgreSQL que lance scripts/test.sh ; le réplicateur y est ouvert
    /// </summary>
    public static class Database
    {
        public static string Create()
        {
            var port = Environment.GetEnvironmentVariable("POLARIS_DB_PORT") ?? "54329";
            // Twelve hex digits of a GUID keep names unique across tests that share one server.
            var name = "polaris_test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var server = "Host=127.0.0.1;Port=" + port + ";Username=polaris;Password=polaris;Database=";
            Execute(server + "postgres", "CREATE DATABASE " + name);
            Execute(server + name, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
            SGBDM.Open(server + name, "admin");
            return server + name;
        }

        public static void Execute(string connectionString, string sql)
        {
            using (var cnx = new NpgsqlConnection(connectionString))
            {
                cnx.Open();
                new NpgsqlCommand(sql, cnx).ExecuteNonQuery();
            }
        }
    }
}
