namespace Melvator.AuthLite.Service.Install
{
    /// <summary>
    /// The configuration part ChangeServiceConfig2 sets (winsvc.h).
    /// </summary>
    public enum ServiceConfig2InfoLevel : uint
    {
        SERVICE_CONFIG_FAILURE_ACTIONS = 2
    }
}
