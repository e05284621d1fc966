namespace Melvator.Configuration
{
    /// <summary>
    /// An object that takes its settings from an <see cref="IConfiguration"/>.
    /// </summary>
    public interface IConfigurable
    {
        void Configure(IConfiguration config);
    }
}
