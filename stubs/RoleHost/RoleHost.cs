// Stand-in for the Windows Azure fabric that loads and runs a role. Usage: mono RoleHost.exe path/Role.dll
// The role's RoleEntryPoint subclass runs in an AppDomain whose configuration file is the dll's .config:
// Initialize() then Start() for the CTP runtime, OnStart() then Run() for SDK 1.x. When the .config's
// appSettings change, RoleEnvironment.Changing is raised with one change per setting, and the role is
// restarted when a handler sets Cancel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace RoleHost
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string dll = Path.GetFullPath(args[0]);
            string config = dll + ".config";
            DateTime written = File.GetLastWriteTimeUtc(config);
            Dictionary<string, string> settings = ReadSettings(config);
            AppDomain domain;
            RoleRunner runner = StartRole(dll, out domain);
            while (true)
            {
                Thread.Sleep(1000);
                if (File.GetLastWriteTimeUtc(config) == written)
                    continue;
                written = File.GetLastWriteTimeUtc(config);
                Dictionary<string, string> now = ReadSettings(config);
                string[] changed = settings.Keys.Union(now.Keys)
                    .Where(k => !settings.ContainsKey(k) || !now.ContainsKey(k) || settings[k] != now[k]).ToArray();
                settings = now;
                if (changed.Length == 0)
                    continue;
                Console.Error.WriteLine("RoleHost: settings changed: " + string.Join(", ", changed));
                // Only Changing is raised here; when no handler cancels, the Azure runtime goes on
                // to raise Changed, which this host never does.
                if (runner.RaiseChanging(changed))
                {
                    Console.Error.WriteLine("RoleHost: restarting the role");
                    runner.Stop();
                    AppDomain.Unload(domain);
                    runner = StartRole(dll, out domain);
                }
            }
        }

        static RoleRunner StartRole(string dll, out AppDomain domain)
        {
            var setup = new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(dll), ConfigurationFile = dll + ".config" };
            domain = AppDomain.CreateDomain(Path.GetFileNameWithoutExtension(dll), null, setup);
            var runner = (RoleRunner)domain.CreateInstanceFromAndUnwrap(typeof(RoleRunner).Assembly.Location, typeof(RoleRunner).FullName);
            runner.Start(dll);
            return runner;
        }

        static Dictionary<string, string> ReadSettings(string config)
        {
            return XDocument.Load(config).Descendants("appSettings").Elements("add")
                .ToDictionary(e => (string)e.Attribute("key"), e => (string)e.Attribute("value"));
        }
    }

    /// <summary>Lives in the role's AppDomain; reaches the role and its runtime by reflection only.</summary>
    public class RoleRunner : MarshalByRefObject
    {
        private object role;

        public void Start(string dll)
        {
            Type type = Assembly.LoadFrom(dll).GetTypes().First(t => !t.IsAbstract && IsRole(t));
            role = Activator.CreateInstance(type);
            Console.Error.WriteLine("RoleHost: starting " + type.FullName);
            // When Run (or Start) returns or throws, this thread simply ends and the role is not
            // started again, whereas the Azure fabric recycles a role instance whose Run returns.
            var thread = new Thread(() =>
            {
                try
                {
                    if (type.GetMethod("Initialize") != null)
                    {
                        if ((bool)Call("Initialize"))
                            Call("Start");
                    }
                    else if ((bool)Call("OnStart"))
                        Call("Run");
                }
                catch (TargetInvocationException e)
                {
                    Console.Error.WriteLine("RoleHost: the role failed: " + e.InnerException);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            if (role.GetType().GetMethod("OnStop") != null)
                Call("OnStop");
        }

        public bool RaiseChanging(string[] changedSettings)
        {
            Type environment = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("Microsoft.WindowsAzure.ServiceRuntime.RoleEnvironment")).FirstOrDefault(t => t != null);
            return environment != null && (bool)environment.GetMethod("RaiseChanging").Invoke(null, new object[] { changedSettings });
        }

        private object Call(string method)
        {
            return role.GetType().GetMethod(method).Invoke(role, null);
        }

        private static bool IsRole(Type type)
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
                if (t.Name == "RoleEntryPoint")
                    return true;
            return false;
        }
    }
}
