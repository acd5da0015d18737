namespace RalneLin.Agent.Core
{
    /// <summary>
    /// What a web page's script may ask of the agent.
    /// </summary>
    public interface IBrowserBridge
    {
        void SetToken(string displayJson, string authorizationToken);

        void StartRalneLinService();

        bool IsBackgroundServiceStarted();

        void StopRalneLinService();

        string GetDisplayJson();
    }
}
