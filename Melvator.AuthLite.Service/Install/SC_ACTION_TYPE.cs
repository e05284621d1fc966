namespace Melvator.AuthLite.Service.Install
{
    /// <summary>
    /// What the service control manager does when the service fails (winsvc.h).
    /// </summary>
    public enum SC_ACTION_TYPE : uint
    {
        SC_ACTION_NONE = 0,
        SC_ACTION_RESTART = 1
    }
}
