namespace AuthLiteManagementUI
{
    // define a delegate to receive progress callbacks for AuthLite Data Management tasks.
    internal delegate void ProgressSink(
        int percent,
        object state);
}
