using System.Collections.Generic;

namespace Melvator.Util
{
    /// <summary>
    /// A replay window as the settings program edits and stores it: for how long, by whom and
    /// from where a used OTP may be presented again.
    /// </summary>
    public class ReplayWindow
    {
        public string name;
        /// <summary>Seconds an OTP may be replayed.</summary>
        public uint duration;
        /// <summary>Seconds for the initiators, when they differ from <see cref="duration"/>.</summary>
        public uint? initiatorDuration;
        public string sddlPermissions;
        public string sddlInitiators;
        public List<IPAddressRange> ipRangesPermission = new List<IPAddressRange>();
        public List<IPAddressRange> ipRangesInitiator = new List<IPAddressRange>();
        public bool overlapped;
        public bool sameSession;

        public override string ToString()
        {
            return string.Format("{0} ({1} s)", name, duration);
        }
    }
}
