// Stand-in for Microsoft.ServiceHosting.ServiceRuntime, the role runtime of the Windows Azure CTP:
// only the members this program calls. Settings come from the appSettings of the running
// application (web.config, or the role's .config under RoleHost); logs go to standard error;
// a local resource is a folder under the temporary folder, created on demand.
using System;
using System.Configuration;
using System.IO;

namespace Microsoft.ServiceHosting.ServiceRuntime
{
    public enum RoleStatus
    {
        Healthy
    }

    public abstract class RoleEntryPoint
    {
        public virtual bool Initialize()
        {
            return true;
        }

        public abstract void Start();

        public abstract RoleStatus GetHealthStatus();
    }

    public interface ILocalResource
    {
        string RootPath { get; }
    }

    public static class RoleManager
    {
        private class LocalResource : ILocalResource
        {
            public string RootPath { get; set; }
        }

        public static void WriteToLog(string eventLogName, string message)
        {
            Console.Error.WriteLine("{0:u} [{1}] {2}", DateTime.Now, eventLogName, message);
        }

        public static string GetConfigurationSetting(string name)
        {
            return ConfigurationManager.AppSettings[name];
        }

        public static ILocalResource GetLocalResource(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "LocalResources", name);
            Directory.CreateDirectory(path);
            return new LocalResource { RootPath = path };
        }
    }
}
