/*
 * Rewrites the provider connection string inside an Entity Framework connection string held in the
 * running application's configuration file, then saves that file back to disk.
 */
using System;
using System.Data.Entity.Core.EntityClient;
using System.Linq;
using System.Xml.Linq;

namespace RaldeZo
{
    public static class ConfigurationHelper
    {
        #region ChangeConnectionString

        /// <summary>
        /// A match needs a name attribute equal to connStringName immediately followed by a
        /// connectionString attribute, so an entry with its attributes in another order is skipped;
        /// the file is saved and true returned even when nothing matched, while any exception
        /// prints its message to the console and yields false.
        /// </summary>
        public static bool ChangeConnectionString(string connStringName, string newValue)
        {
            try
            {
                XDocument doc = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                var tables = doc.Descendants("connectionStrings").Descendants();
                foreach (var setting in tables.Select(p => p))
                {
                    foreach (var settingElem in setting.Attributes())
                    {
                        if (settingElem.Name.LocalName == "name" && settingElem.Value == connStringName
                            && settingElem.NextAttribute != null && settingElem.NextAttribute.Name == "connectionString")
                        {
                            // Only ProviderConnectionString is replaced; the other keywords of the
                            // existing entity string are kept because the string is rebuilt
                            // through the builder.
                            EntityConnectionStringBuilder entityBuilder = new EntityConnectionStringBuilder(settingElem.NextAttribute.Value);
                            entityBuilder.ProviderConnectionString = newValue;  // Here you can set newValue to ProviderConnectionString.
                            settingElem.NextAttribute.Value = entityBuilder.ToString();
                        }
                    }
                }
                doc.Save(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
        }

        #endregion
    }
}
