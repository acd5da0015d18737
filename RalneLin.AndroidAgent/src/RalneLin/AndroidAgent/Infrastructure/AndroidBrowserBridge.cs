/*
 * Exposes agent management to JavaScript in a WebView. Each exported method forwards unchanged to
 * an AgentManagmentService built from the service manager and application settings, and returns
 * its result where there is one.
 */
using Android.Runtime;
using Android.Webkit;
using RalneLin.Agent.Core;
using RalneLin.Agent.Core.Infrastructure;
using Java.Interop;

namespace RalneLin.AndroidAgent.Infrastructure
{
    /// <summary>
    /// Preserve keeps all members from being removed by the linker, because they are only called
    /// from JavaScript by name.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class AndroidBrowserBridge : Java.Lang.Object, IBrowserBridge
    {
        AgentManagmentService baseBridge;

        public AndroidBrowserBridge(IServiceManager manager, ApplicationSettings settings)
        {
            baseBridge = new AgentManagmentService(manager, settings);
        }

        /// <summary>
        /// Export and JavascriptInterface together publish the method to page script; a method
        /// without both is not callable from JavaScript.
        /// </summary>
        [Export]
        [JavascriptInterface]
        public void SetToken(string displayJson, string authorizationToken)
        {
            baseBridge.SetToken(displayJson, authorizationToken);
        }

        [Export]
        [JavascriptInterface]
        public void StartRalneLinService()
        {
            baseBridge.StartRalneLinService();
        }

        [Export]
        [JavascriptInterface]
        public bool IsBackgroundServiceStarted()
        {
            return baseBridge.IsBackgroundServiceStarted();
        }

        [Export]
        [JavascriptInterface]
        public void StopRalneLinService()
        {
            baseBridge.StopRalneLinService();
        }

        [Export]
        [JavascriptInterface]
        public string GetDisplayJson()
        {
            return baseBridge.GetDisplayJson();
        }
    }
}
