/*
 * Contract for the debug panel: load state, visibility with a change event, unloading and tabs;
 * ActiveTab is nullable.
 */
namespace SRDebugger.Services
{
    public interface IDebugPanelService
    {
        bool IsLoaded { get; }
        bool IsVisible { get; set; }
		DefaultTabs? ActiveTab { get; }
        event System.Action<IDebugPanelService, bool> VisibilityChanged;

        void Unload();
        void OpenTab(DefaultTabs tab);
    }
}
