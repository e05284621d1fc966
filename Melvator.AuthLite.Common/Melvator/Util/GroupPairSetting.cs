namespace Melvator.Util
{
    /// <summary>
    /// One AuthLite group pair as stored in the partition: setting SessionTagSid_{Number} with
    /// the value "1-factor tag SID|2-factor tag SID".
    /// </summary>
    public class GroupPairSetting
    {
        public string Name { get; set; }
        public int? Number { get; set; }
        public string OneFactorTag { get; set; }
        public string TwoFactorTag { get; set; }

        public string Value
        {
            get { return OneFactorTag + "|" + TwoFactorTag; }
        }

        /// <summary>
        /// Pairs are equal when both tags are, whatever their slot.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as GroupPairSetting;
            return other != null && other.OneFactorTag == OneFactorTag && other.TwoFactorTag == TwoFactorTag;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
