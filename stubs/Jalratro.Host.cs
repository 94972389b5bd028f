// Stand-in for the out-of-process plugin host: it creates the plugin's main class
// in this process instead of a separate one, so a plugin here never exits on its own.
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace Jalratro.Host
{
    public class PluginCatalogEntry
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Description { get; set; }
        public string AssemblyPath { get; set; }
        public string MainClass { get; set; }
        public int Bits { get; set; }
        public string Parameters { get; set; }
        public bool IsAutoReboot { get; set; }
        public int RestoreTimes { get; set; }
    }

    public class PluginErrorEventArgs : EventArgs
    {
    }

    public class Plugin
    {
        public event EventHandler<PluginErrorEventArgs> PluginErrorExit;

        public FrameworkElement View { get; set; }
    }

    public class PluginController
    {
        public Task<Plugin> LoadPluginAsync(PluginCatalogEntry entry)
        {
            var mainClass = Assembly.LoadFrom(entry.AssemblyPath).GetType(entry.MainClass, true);
            return Task.FromResult(new Plugin { View = (FrameworkElement)Activator.CreateInstance(mainClass) });
        }
    }
}
