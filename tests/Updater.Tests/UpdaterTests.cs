/*
 * xUnit tests for the updater. They check the registry helper against a per-run key under
 * HKEY_CURRENT_USER, how Newtonsoft.Json reads two response shapes, and that the Newtonsoft.Json
 * assembly stored as a resource can be loaded from its bytes.
 */
using System;
using System.Reflection;
using System.Resources;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

namespace Updater.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void InstallPathIsMissingUntilWrittenThenReadBack()
        {
            var registry = new RegistryHelper();
            // A fresh GUID subkey means each run starts with no value there, so the first read
            // truly sees a missing entry.
            string subkey = @"SOFTWARE\UpdaterTests\" + Guid.NewGuid().ToString("N");
            try
            {
                // A missing value is expected to read back as an empty string rather than null or
                // an exception.
                Assert.Equal("", registry.GetRegistryData(Registry.CurrentUser, subkey, "InstallPath"));

                registry.SetRegistryData(Registry.CurrentUser, subkey, "InstallPath", @"C:\Program Files (x86)\CZB");

                Assert.Equal(@"C:\Program Files (x86)\CZB", registry.GetRegistryData(Registry.CurrentUser, subkey, "InstallPath"));
            }
            finally
            {
                // Deletes the whole parent key, including subkeys left by other runs; false stops
                // it from throwing when the key is absent.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\UpdaterTests", false);
            }
        }

        [Fact]
        public void MissingSubkeyIsReportedAbsent()
        {
            var registry = new RegistryHelper();

            Assert.False(registry.IsRegistryExist(Registry.CurrentUser, @"SOFTWARE\UpdaterTests\" + Guid.NewGuid().ToString("N"), "InstallPath"));
        }

        [Fact]
        public void EnvelopeWithoutResultIsRead()
        {
            // The JSON has no "result" member, so result keeps its default of null.
            var response = JsonConvert.DeserializeObject<WTResponse<string>>("{\"errorCode\":\"500\",\"errorMsg\":\"busy\"}");

            Assert.Equal("500", response.errorCode);
            Assert.Null(response.result);
        }

        [Fact]
        public void VersionAnswerCarriesVersionInfo()
        {
            string json = "{\"code\":200,\"msg\":\"ok\",\"object\":{\"appName\":\"windows\",\"latestVersion\":\"2.5\","
                + "\"minVersion\":\"2.3\",\"versionUrl\":\"http://127.0.0.1/czb.zip\",\"content\":\"fixes\"}}";

            // The JSON member "object" is expected to fill versionInfo.
            var result = JsonConvert.DeserializeObject<AppVersionResult>(json);

            Assert.Equal(200, result.code);
            Assert.Equal("ok", result.msg);
            Assert.Equal("2.5", result.versionInfo.latestVersion);
            Assert.Equal("2.3", result.versionInfo.minVersion);
            Assert.Equal("http://127.0.0.1/czb.zip", result.versionInfo.versionUrl);
            Assert.Equal("fixes", result.versionInfo.content);
        }

        [Fact]
        public void EmbeddedNewtonsoftJsonResourceLoads()
        {
            // Read as App.CurrentDomain_AssemblyResolve reads it.
            var rm = new ResourceManager("Updater.Properties.Resources", typeof(RegistryHelper).Assembly);

            byte[] bytes = (byte[])rm.GetObject("Newtonsoft_Json");

            // Loading the raw bytes and checking the assembly name shows the resource holds a real
            // Newtonsoft.Json image.
            Assert.Equal("Newtonsoft.Json", Assembly.Load(bytes).GetName().Name);
        }
    }
}
