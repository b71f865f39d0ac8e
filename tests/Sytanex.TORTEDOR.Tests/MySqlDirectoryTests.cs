/*
 * Runs MySqlDirectoryService against a live MariaDB server reached through three environment
 * variables. Each test gets its own table, which Dispose drops. Execute opens a new connection for
 * each statement and binds up to six named parameters in column order; Insert reuses it for one
 * row. Service builds the source with the table name as SearchFilter and a comma list as
 * FieldMapping, which maps columns onto contact fields by position. Each test creates its table,
 * checks the connection, calls Refresh, then queries with GetMatchEntities and Search.
 */
using System;
using System.Linq;
using MySqlConnector;
using Sytanex.TORTEDOR.Services.Directory;
using Xunit;

namespace Sytanex.TORTEDOR.Tests
{
    /// <summary>
    /// The MySQL source against MariaDB on 127.0.0.1, which .ci/run installs and starts and names
    /// in TORTEDOR_TEST_MYSQL_CONNECTION (server, port and a database the user may create tables
    /// in), TORTEDOR_TEST_MYSQL_USER and TORTEDOR_TEST_MYSQL_PASSWORD. Each test has a table of
    /// its own.
    /// </summary>
    [Collection("LocalData")]
    public class MySqlDirectoryTests : IDisposable
    {
        private readonly string _connectionString = Environment.GetEnvironmentVariable("TORTEDOR_TEST_MYSQL_CONNECTION");
        private readonly string _user = Environment.GetEnvironmentVariable("TORTEDOR_TEST_MYSQL_USER");
        private readonly string _password = Environment.GetEnvironmentVariable("TORTEDOR_TEST_MYSQL_PASSWORD");
        /// <summary>
        /// An N-format GUID holds only letters and digits, so the table name can go inside
        /// backquotes in the SQL text without escaping.
        /// </summary>
        private readonly string _table = "contacts_" + Guid.NewGuid().ToString("N");

        public void Dispose()
        {
            // Skipped when the connection string is unset, because Execute would otherwise fail
            // the test again during cleanup.
            if (_connectionString != null)
                Execute("DROP TABLE IF EXISTS `" + _table + "`");
        }

        [Fact]
        public void TheMySqlSourceReadsTheMappedColumnsOfTheTable()
        {
            Execute("CREATE TABLE `" + _table + "` (given VARCHAR(50), family VARCHAR(50), phone VARCHAR(20), mail VARCHAR(80), dept VARCHAR(50), mobile VARCHAR(20))");
            Insert("Ann", "Lee", "1002", "ann.lee@example.com", "Sales", "+491701110002");
            // This row's mobile is null and is stored as SQL NULL through the DBNull step in
            // Execute.
            Insert("Bert", "Roe", "1003", "bert.roe@example.com", "Service", null);
            // Title (the sixth field) is not mapped.
            var service = Service(_password, "given, family, phone, mail, dept, , mobile");

            var error = string.Empty;
            // The error text is the assert message, so a failed check shows the server's reason.
            Assert.True(service.CheckMySqlConnection(ref error), error);
            // Refresh comes after the check and before any lookup, which then reads the loaded
            // rows.
            service.Refresh();

            // A number written with spaces and a country prefix is expected to match the stored
            // mobile, and only one row matches.
            var ann = service.GetMatchEntities("+49 170 1110002").Single();
            // The empty sixth slot in the mapping leaves Title null.
            Assert.Equal(new[] { "Ann", "Lee", "1002", "ann.lee@example.com", "Sales", null }, new[] { ann.FirstName, ann.LastName, ann.PhoneNBR, ann.Mail, ann.Department, ann.Title });
            // Both search terms are lower case while the stored values are capitalised.
            Assert.Null(service.Search("roe", "service").Single().MobileNBR);
        }

        [Fact]
        public void AWrongPasswordFailsTheCheckWithTheServersMessage()
        {
            // The table is made with the good credentials through Execute, so the failure below
            // comes only from the service's wrong password.
            Execute("CREATE TABLE `" + _table + "` (given VARCHAR(50))");

            var error = string.Empty;
            Assert.False(Service("wrong", "given").CheckMySqlConnection(ref error));
            Assert.Contains("Access denied", error);
        }

        private MySqlDirectoryService Service(string password, string fieldMapping)
        {
            return new MySqlDirectoryService
            {
                ConnectionString = _connectionString,
                UserName = _user,
                Password = password,
                SearchFilter = _table,
                FieldMapping = fieldMapping
            };
        }

        private void Insert(params string[] values)
        {
            Execute("INSERT INTO `" + _table + "` VALUES (@given, @family, @phone, @mail, @dept, @mobile)", values);
        }

        private void Execute(string sql, params string[] values)
        {
            if (_connectionString == null || _user == null || _password == null)
                Assert.Fail("TORTEDOR_TEST_MYSQL_CONNECTION, _USER and _PASSWORD are not set: run the tests through .ci/run, which installs and starts MariaDB on 127.0.0.1.");
            // The environment's user and password are set on the builder, on top of whatever the
            // connection string holds.
            var builder = new MySqlConnectionStringBuilder(_connectionString) { UserID = _user, Password = _password };
            using (var connection = new MySqlConnection(builder.ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                // At most six values may be passed; they are matched to these names by position,
                // in the column order of the insert.
                var names = new[] { "@given", "@family", "@phone", "@mail", "@dept", "@mobile" };
                for (var i = 0; i < values.Length; i++)
                {
                    // Casting to object lets the null check pick DBNull.Value for a null string,
                    // which is how SQL NULL is sent.
                    command.Parameters.AddWithValue(names[i], (object)values[i] ?? DBNull.Value);
                }
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
