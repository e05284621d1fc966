/*
 * Layers two configurations so that lookups fall through from the first to the second. Child nodes
 * are chained the same way, so a lookup under a child still falls through. Children merges the
 * child names of both parts, ignoring case, in first-then-second order, and yields one chained
 * child per name. Disposing the chain disposes both parts.
 */
using System;
using System.Collections.Generic;

namespace Melvator.Configuration
{
    /// <summary>
    /// Two configurations read as one: a value or child of the first wins over the second's.
    /// Either may be null.
    /// </summary>
    public class ChainedConfiguration : ConfigurationBase
    {
        private readonly IConfiguration first;
        private readonly IConfiguration second;

        public ChainedConfiguration(IConfiguration first, IConfiguration second)
        {
            this.first = first;
            this.second = second;
        }

        public override string Name
        {
            get { return first != null ? first.Name : second.Name; }
        }

        public override string this[string name]
        {
            get
            {
                // Only null falls through: an empty string from the first part still wins.
                string value = first == null ? null : first[name];
                if (value == null && second != null)
                {
                    value = second[name];
                }

                return value;
            }
        }

        public override IConfiguration GetChild(string name)
        {
            return Chain(first == null ? null : first.GetChild(name),
                second == null ? null : second.GetChild(name));
        }

        public override IEnumerable<IConfiguration> Children
        {
            get
            {
                List<string> names = new List<string>();
                foreach (IConfiguration part in new IConfiguration[] { first, second })
                {
                    if (part == null)
                    {
                        continue;
                    }

                    foreach (IConfiguration child in part.Children)
                    {
                        if (!names.Exists(n => string.Equals(n, child.Name, StringComparison.OrdinalIgnoreCase)))
                        {
                            names.Add(child.Name);
                        }

                        // Each child opened here only to read its name is disposed at once. The
                        // children yielded below are opened again through GetChild.
                        child.Dispose();
                    }
                }

                foreach (string name in names)
                {
                    yield return GetChild(name);
                }
            }
        }

        public override void Dispose()
        {
            if (first != null)
            {
                first.Dispose();
            }

            if (second != null)
            {
                second.Dispose();
            }
        }

        private static IConfiguration Chain(IConfiguration a, IConfiguration b)
        {
            if (a == null || b == null)
            {
                // When only one side has the child, that node is returned unwrapped; when neither
                // has it, the result is null. For example, a child found only in the second part
                // comes back as the second's own node.
                return a ?? b;
            }

            return new ChainedConfiguration(a, b);
        }
    }
}
