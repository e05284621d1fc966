/*
 * Builds NtlmValidationMessageHandler instances that carry the timestamp window and LM
 * compatibility level read by Configure. Configure reads the window from configuration in
 * milliseconds and the level from the local machine's LSA registry key. It must run before
 * CreateNewMessageHandler for those values to apply; otherwise the defaults of one day and level 3
 * are used.
 */
using System;
using log4net;
using Melvator.Configuration;
using Microsoft.Win32;
namespace Melvator.AuthLite.Service.MessageHandlers
{
	public class NtlmValidationMessageHandlerFactory : Melvator.AuthLite.Auth.IMessageHandlerFactory, IDisposable, Configuration.IConfigurable
	{
		private static ILog log = log4net.LogManager.GetLogger(typeof(NtlmValidationMessageHandlerFactory));

		internal const int DEFAULT_LM_COMPATIBILITY_LEVEL = 3;
		internal static readonly TimeSpan DEFAULT_NTLM_TIMESTAMP_WINDOW = TimeSpan.FromDays(1);

		private int lmCompatibilityLevel = DEFAULT_LM_COMPATIBILITY_LEVEL;
		private TimeSpan validTimestampWindow = NtlmValidationMessageHandlerFactory.DEFAULT_NTLM_TIMESTAMP_WINDOW;

		public NtlmValidationMessageHandlerFactory()
		{
		}

		public int LmCompatibilityLevel
		{
			get { return lmCompatibilityLevel; }
			set { lmCompatibilityLevel = value; }
		}

		public void Dispose()
		{
		}

		~NtlmValidationMessageHandlerFactory()
		{
			this.Dispose();
		}

		public void Configure(Melvator.Configuration.IConfiguration config)
		{
			// The setting is in milliseconds. The default is 86,400,000, one day, and a value of
			// 300000 gives a five-minute window.
			long ms = ConfigUtil.GetLong(config, "ValidTimestampWindow", (long)DEFAULT_NTLM_TIMESTAMP_WINDOW.TotalMilliseconds);
			validTimestampWindow = TimeSpan.FromMilliseconds(ms);
			// A missing key and a missing LmCompatibilityLevel value both fall back to level 3.
			// The key is disposed in the finally block whether or not reading succeeds.
			RegistryKey lsaKey = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa");
            try
            {
                if (lsaKey == null)
                {
                    log.DebugFormat("Lsa registry key not found.  Defaulting LmCompatibilityLevel to: {0}", DEFAULT_LM_COMPATIBILITY_LEVEL);
                    lmCompatibilityLevel = DEFAULT_LM_COMPATIBILITY_LEVEL;
                }
                else
                {
                    lmCompatibilityLevel = Convert.ToInt32(lsaKey.GetValue("LmCompatibilityLevel", DEFAULT_LM_COMPATIBILITY_LEVEL));
                }
            }
            finally
            {
                if (lsaKey != null)
                    lsaKey.Dispose();
            }
			log.DebugFormat("LmCompatibilityLevel: {0}", lmCompatibilityLevel);
		}

		/// <summary>
		/// Each call returns a new handler holding copies of the current settings, so a later
		/// Configure does not change handlers already created.
		/// </summary>
		public Melvator.AuthLite.Auth.IMessageHandler CreateNewMessageHandler(IAuthContext context)
		{
			return new NtlmValidationMessageHandler()
				{
					ValidTimestampWindow = validTimestampWindow,
					LmCompatibilityLevel = lmCompatibilityLevel
				};
		}
	}
}
