/*
 * Defines the single hook a plugin implements to return its output.
 */
namespace Uploadinator {
    public interface IPlugin {
        PluginResult OnTriggered(PluginTriggerEventArgs e);
    }
}
