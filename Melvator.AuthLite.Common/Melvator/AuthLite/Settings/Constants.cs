namespace Melvator.AuthLite.Settings
{
	/// <summary>
	/// Constants shared by the programs.
	/// </summary>
	public static class Constants
	{
		/// <summary>
		/// Event log threshold per slider position: log4net levels Error, Warn, Info, Debug, Trace.
		/// </summary>
		public static readonly int[] EventLevelValueMap = { 70000, 60000, 40000, 30000, 20000 };
	}
}
