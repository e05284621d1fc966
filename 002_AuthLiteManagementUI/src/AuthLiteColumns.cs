namespace AuthLiteManagementUI
{
    /// <summary>
    /// Values 0 to 5 look like column positions.
    /// </summary>
    public enum AuthLiteColumns
    {
        None = -1,
        Username = 0,
        Domain = 1,
        PublicId = 2,
        KeyMode = 3,
        OtpCounter = 4,
        LastModified = 5,
        All = 0x7FFFFFFF
    }
}
