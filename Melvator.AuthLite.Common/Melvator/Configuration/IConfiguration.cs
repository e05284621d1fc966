using System;
using System.Collections.Generic;

namespace Melvator.Configuration
{
    /// <summary>
    /// A tree of named string values: a node's values by name, and its child nodes.
    /// </summary>
    public interface IConfiguration : IDisposable
    {
        /// <summary>The node's name.</summary>
        string Name { get; }

        /// <summary>A value, or null if it is absent.</summary>
        string this[string name] { get; }

        /// <summary>A child node, or null if it is absent.</summary>
        IConfiguration GetChild(string name);

        IEnumerable<IConfiguration> Children { get; }

        /// <summary>A value; throws <see cref="ConfigurationException"/> if it is absent.</summary>
        string GetRequiredValue(string name);

        bool GetBool(string name, bool defaultValue);

        /// <summary>Configures an <see cref="IConfigurable"/> target from this node.</summary>
        void Configure(object target);
    }
}
