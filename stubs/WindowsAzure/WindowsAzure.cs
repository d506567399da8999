// Stand-in for the Windows Azure SDK 1.x assemblies (Microsoft.WindowsAzure.ServiceRuntime,
// Microsoft.WindowsAzure.Diagnostics, Microsoft.WindowsAzure.StorageClient): only the members this
// program calls. Settings come from the running application's appSettings; queues are handed on to
// the storage emulator (Azurite) through WindowsAzure.Storage. RoleHost raises RoleEnvironment.Changing
// when a role's settings change.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.Linq;
using System.Threading;
using Storage = Microsoft.WindowsAzure.Storage;

namespace Microsoft.WindowsAzure
{
    public class CloudStorageAccount
    {
        private readonly Storage.CloudStorageAccount account;

        private CloudStorageAccount(Storage.CloudStorageAccount account)
        {
            this.account = account;
        }

        /// <summary>The connection string held by the setting, e.g. UseDevelopmentStorage=true.</summary>
        public static CloudStorageAccount FromConfigurationSetting(string settingName)
        {
            string value = ConfigurationManager.AppSettings[settingName];
            if (value == null)
                throw new InvalidOperationException("No configuration setting " + settingName);
            return new CloudStorageAccount(Storage.CloudStorageAccount.Parse(value));
        }

        public StorageClient.CloudQueueClient CreateCloudQueueClient()
        {
            return new StorageClient.CloudQueueClient(account.CreateCloudQueueClient());
        }
    }
}

namespace Microsoft.WindowsAzure.StorageClient
{
    public class CloudQueueClient
    {
        private readonly Storage.Queue.CloudQueueClient client;

        internal CloudQueueClient(Storage.Queue.CloudQueueClient client)
        {
            this.client = client;
        }

        public CloudQueue GetQueueReference(string queueAddress)
        {
            return new CloudQueue(client.GetQueueReference(queueAddress));
        }
    }

    public class CloudQueue
    {
        private readonly Storage.Queue.CloudQueue queue;

        internal CloudQueue(Storage.Queue.CloudQueue queue)
        {
            this.queue = queue;
        }

        public bool CreateIfNotExist()
        {
            return queue.CreateIfNotExists();
        }
    }
}

namespace Microsoft.WindowsAzure.Diagnostics
{
    /// <summary>The diagnostics agent is not rebuilt: Start checks that the setting names a storage account, and logs stay on standard error.</summary>
    public class DiagnosticMonitor
    {
        public static DiagnosticMonitor Start(string diagnosticsStorageAccountConfigurationSettingName)
        {
            CloudStorageAccount.FromConfigurationSetting(diagnosticsStorageAccountConfigurationSettingName);
            Console.Error.WriteLine("DiagnosticMonitor started with " + diagnosticsStorageAccountConfigurationSettingName);
            return new DiagnosticMonitor();
        }
    }
}

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    public abstract class RoleEntryPoint
    {
        public virtual bool OnStart()
        {
            return true;
        }

        public virtual void Run()
        {
            Thread.Sleep(Timeout.Infinite);
        }

        public virtual void OnStop()
        {
        }
    }

    public abstract class RoleEnvironmentChange
    {
    }

    public class RoleEnvironmentConfigurationSettingChange : RoleEnvironmentChange
    {
        public RoleEnvironmentConfigurationSettingChange(string configurationSettingName)
        {
            ConfigurationSettingName = configurationSettingName;
        }

        public string ConfigurationSettingName { get; private set; }
    }

    public class RoleEnvironmentChangingEventArgs : CancelEventArgs
    {
        public RoleEnvironmentChangingEventArgs(IList<RoleEnvironmentChange> changes)
        {
            Changes = new ReadOnlyCollection<RoleEnvironmentChange>(changes);
        }

        public ReadOnlyCollection<RoleEnvironmentChange> Changes { get; private set; }
    }

    public static class RoleEnvironment
    {
        public static event EventHandler<RoleEnvironmentChangingEventArgs> Changing;

        /// <summary>Called by the role host: true when a handler asks for the role to be restarted.</summary>
        public static bool RaiseChanging(string[] changedSettings)
        {
            var args = new RoleEnvironmentChangingEventArgs(changedSettings.Select(s => (RoleEnvironmentChange)new RoleEnvironmentConfigurationSettingChange(s)).ToList());
            var handler = Changing;
            if (handler != null)
                handler(null, args);
            return args.Cancel;
        }
    }
}
