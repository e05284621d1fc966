/*
 * A service process installer whose uninstall tolerates a service that is not installed.
 */
using System;
using System.Configuration.Install;
using System.ComponentModel;
using System.Collections;
using System.ServiceProcess;

namespace Melvator.AuthLite.Service.Install
	{
    /// <summary>
    /// A <see cref="ServiceProcessInstaller"/> for an AuthLite Service.
    /// </summary>
	public class NonDumbServiceProcessInstaller : ServiceProcessInstaller
	{
		public override void Uninstall(IDictionary savedState)
			{
			try
				{
				try
					{
					base.Uninstall(savedState);
					}
				catch(System.ComponentModel.Win32Exception ex)
					{
					Context.LogMessage("Caught win32exception " + ex.NativeErrorCode.ToString());
					// Error 1060 is logged as not installed, and the uninstall returns normally.
					// Any other code is rethrown, and the outer catch logs it again before
					// rethrowing.
					if(ex.NativeErrorCode == 1060)
						Context.LogMessage("Service is not installed.");
					else
						throw;
					}
				}
			catch(Exception ex)
				{
				Context.LogMessage("Caught exception " + ex.ToString());
				throw;
				}
			}
		}
	}
