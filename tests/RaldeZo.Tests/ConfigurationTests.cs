/*
 * Tests ConfigurationHelper.ChangeConnectionString against the test host's own config file. The
 * constructor keeps the file's text and Dispose writes it back, and xUnit makes a new instance per
 * test, so each test starts from the same connection strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace RaldeZo.Tests
{
    public class ConfigurationTests : IDisposable
    {
        private readonly string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
        private readonly string original;

        public ConfigurationTests()
        {
            original = File.ReadAllText(configFile);
        }

        public void Dispose()
        {
            File.WriteAllText(configFile, original);
        }

        private string ConnectionString(string name)
        {
            // Reads the file straight from disk; Single throws unless exactly one add element has
            // that name.
            return XDocument.Load(configFile).Descendants("add").Single(a => (string)a.Attribute("name") == name).Attribute("connectionString").Value;
        }

        [Fact]
        public void ConnectionStringChange()
        {
            Assert.True(ConfigurationHelper.ChangeConnectionString("RaldeZoEntities", "Data Source=127.0.0.1;Initial Catalog=New"));
            // Only the quoted provider connection string is replaced; the metadata and provider
            // parts stay.
            Assert.Equal("metadata=res://*/Model.csdl|res://*/Model.ssdl|res://*/Model.msl;provider=System.Data.SqlClient;provider connection string=\"Data Source=127.0.0.1;Initial Catalog=New\"", ConnectionString("RaldeZoEntities"));
        }

        [Fact]
        public void OnlyAnEntityConnectionStringOfThatNameChanges()
        {
            // An unknown name still reports true and changes nothing, while a plain SQL string
            // reports false and is left as it was.
            Assert.True(ConfigurationHelper.ChangeConnectionString("Missing", "Data Source=127.0.0.1"));
            Assert.Contains("Initial Catalog=Old", ConnectionString("RaldeZoEntities"));
            Assert.False(ConfigurationHelper.ChangeConnectionString("PlainSql", "Data Source=127.0.0.1;Initial Catalog=New"));
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=Old", ConnectionString("PlainSql"));
        }
    }
}
