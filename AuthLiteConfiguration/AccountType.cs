namespace AuthLiteConfiguration
{
    /// <summary>
    /// What kind of account a SID or name stands for (shaped like SID_NAME_USE).
    /// </summary>
    public enum AccountType
    {
        User = 1,
        Group = 2,
        Domain = 3,
        Alias = 4,
        WellknownGroup = 5,
        DeletedAccount = 6,
        Invalid = 7,
        Unknown = 8,
        Computer = 9
    }
}
