using System;
using System.Diagnostics;
using log4net;

namespace Melvator.AuthLite.Audit
{
	/// <summary>
	/// Audit records of the handlers: written to the log4net logger of this class and to the
	/// event log <see cref="LogName"/> under <see cref="SourceName"/> (the installer registers
	/// both). Where no event log can be written (Mono without MONO_EVENTLOG_TYPE), the log4net
	/// record stands alone.
	/// </summary>
	public static class AuditLog
	{
		public const string LogName = "AuthLite Audit";
		public const string SourceName = "AuthLite Audit Source";

		private static readonly ILog log = LogManager.GetLogger(typeof(AuditLog));

		public static void Success(IAuthContext context, string subsystem, string username, string domain, string message)
		{
			Write(EventLogEntryType.SuccessAudit, subsystem, username, domain, message);
		}

		public static void Failure(IAuthContext context, string subsystem, string username, string domain, string message)
		{
			Write(EventLogEntryType.FailureAudit, subsystem, username, domain, message);
		}

		public static void Warn(IAuthContext context, string subsystem, string username, string domain, string message)
		{
			Write(EventLogEntryType.Warning, subsystem, username, domain, message);
		}

		private static void Write(EventLogEntryType type, string subsystem, string username, string domain, string message)
		{
			string text = string.Format("{0} {1}: {2}\\{3}: {4}", subsystem, type, domain, username, message);
			if (type == EventLogEntryType.SuccessAudit)
				log.Info(text);
			else
				log.Warn(text);
			try
			{
				EventLog.WriteEntry(SourceName, text, type);
			}
			catch (Exception ex)
			{
				log.Debug("Audit record not written to the event log.", ex);
			}
		}
	}
}
