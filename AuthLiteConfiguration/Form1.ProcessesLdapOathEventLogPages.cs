/*
 * Reads and writes the form's settings tabs: two-factor process groups, the active logon process
 * viewer, LDAP OTP and sticky 2FA allow lists, DNS tracking, the new-users group, OATH token
 * provisioning, token settings and event log settings. Most tabs follow one cycle: a Populate
 * method copies partition settings from dm into controls and disables that tab's Go button, edit
 * handlers enable the button again, and the Go handler writes the settings inside a
 * PauseExternalSettingsWatcher scope before calling ReloadSettings and repopulating. Two-factor
 * process groups go to the registry through RegistryUtilities instead of dm. The logon process
 * viewer and token provisioning wrap a sub-request in an AuthLiteInfrastructureRequest and send it
 * through _client.ProcessRequest.
 */
using System;
using System.DirectoryServices;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using log4net;
using System.Diagnostics;
using Tulpep.ActiveDirectoryObjectPicker;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Melvator.AuthLite.CSALnetClient;
using Melvator.AuthLite.Common;
using Melvator.AuthLite.DataStore;
using Melvator.AuthLite.Protocol;
using Melvator.AuthLite.Settings;
using Melvator.Oath;
using Melvator.Security;
using Melvator.Util;
using Melvator.YubiAuth;
using System.Text.RegularExpressions;
using System.Drawing;
using ThoughtWorks.QRCode.Codec;
using System.Web;

namespace AuthLiteConfiguration
{
	public partial class Form1: System.Windows.Forms.Form
	{
		/// <summary>
		/// Saves each selector item to registry values. The first item uses unsuffixed
		/// names. Each non-empty group item gets a "_N" suffix, with N counting from 1 over
		/// non-empty group items only, so the numbers stay contiguous. For example, groups A
		/// (empty), B and C are saved as B under _1 and C under _2.
		/// </summary>
		private void TwoFactorProcessesGo_Click(object sender, EventArgs e)
		{
			// The using scope keeps the watcher pauser alive across every registry write, the
			// reload and the repopulation, and disposes it only after PopulateTwoFactorProcesses
			// returns.
			using (var watcherPauser = new PauseExternalSettingsWatcher(this))
			{
				// lastIndex only advances after a non-empty group item is saved, so after the loop
				// it is one past the highest slot written, and the cleanup loop below starts from
				// it.
				uint lastIndex = 1;

				foreach (TwoFactorProcessGroupSelectorItem item in TwoFactorProcessGroupSelector.Items)
				{
					// The first item is found by reference comparison with Items[0], and its
					// settings use the unsuffixed value names.
					var generic = item == TwoFactorProcessGroupSelector.Items[0];
					var decoratorString = generic ? "" : "_";
					// decoratorSid reads lastIndex before any increment for this item, so a group
					// is saved as "TwoFactorProcesses_2" only if exactly one earlier non-empty
					// group took "_1".
					var decoratorSid = generic ? "" : lastIndex.ToString();

					if (!item.IsEmpty())
					{
						try
						{
							// The multi-string value is deleted before the loop adds each process
							// to it, so the stored list is rebuilt from item.Processes and not
							// merged with what was saved before.
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcesses{decoratorString}{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail the first time around */
						}
						foreach (string process in item.Processes)
							RegistryUtilities.AddToRegistrySettingMultiString(
								$@"Software\Melvator Software\AuthLite\Settings",
								"",
								$"TwoFactorProcesses{decoratorString}{decoratorSid}",
								process);

						// Both flags are stored as the strings "true" or "false", not as numbers.
						RegistryUtilities.SetRegistrySetting($"TwoFactorProcessRDP{decoratorString}{decoratorSid}", item.RDP ? "true" : "false");
						RegistryUtilities.SetRegistrySetting($"TwoFactorProcessSystem{decoratorString}{decoratorSid}", item.System ? "true" : "false");
						if (!generic)
						{
							// The SID value records which group owns this numbered slot. When the
							// item has no Group, its Name is stored instead. The cleanup loop
							// depends on this value being non-empty to find stale slots.
							RegistryUtilities.SetRegistrySetting($"TwoFactorProcessSID_{decoratorSid}", item.Group == null ? item.Name : item.Group.Sid.ToString());
							lastIndex++;
						}
					}
					else if (generic)
					{
						// An empty generic item has its unsuffixed values removed. An empty group
						// item writes and deletes nothing here, and its old slot is left for the
						// cleanup loop.
						try
						{
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcesses{decoratorString}{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail */
						}
						try
						{
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcessRDP{decoratorString}{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail */
						}
						try
						{
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcessSystem{decoratorString}{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail */
						}
						try
						{
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcessSID_{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail */
						}
					}
				}

				/* Delete old entries */
				for (var index = lastIndex; index < 1000; index++)
				{
					// Cleanup walks slots upward from lastIndex, deletes each slot whose SID value
					// is non-empty, and stops at the first missing or empty one, with 999 as the
					// upper bound. Example: three groups were saved before and one is saved now,
					// so lastIndex is 2, slots _2 and _3 are removed, and the loop breaks at _4.
					var sidString = RegistryUtilities.GetRegistrySetting("TwoFactorProcessSID_" + index.ToString());
					var decoratorString = "_";
					var decoratorSid = index.ToString();
					if (sidString != null && sidString.Length > 0)
					{
						log.DebugFormat("Removing 2FP settings for {0}", sidString);
						try
						{
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcesses{decoratorString}{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail */
						}
						try
						{
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcessRDP{decoratorString}{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail */
						}
						try
						{
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcessSystem{decoratorString}{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail */
						}
						try
						{
							RegistryUtilities.DeleteRegistrySetting($"TwoFactorProcessSID_{decoratorSid}");
						}
						catch (Exception)
						{
							/* we expect this might fail */
						}
					}
					else
					{
						log.DebugFormat("No more old 2FP settings to remove");
						break;
					}
				}
				// Reloading and repopulating re-reads the renumbered slots, so the selector shows
				// what is actually stored.
				ReloadSettings();
				PopulateTwoFactorProcesses();
			}
		}

		/// <summary>
		/// The _2fpUpdating flag suppresses this handler and the two checkbox handlers below, so
		/// control changes made while it is set do not reach the selected item.
		/// </summary>
		private void TwoFactorProcessGroupSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_2fpUpdating)
			{
				PopulateTwoFactorProcessesHelper();
			}
		}

		private void TwoFactorProcessRDP_CheckedChanged(object sender, EventArgs e)
		{
			if (!_2fpUpdating)
			{
				// The checkbox only changes the in-memory item. Nothing reaches the registry until
				// TwoFactorProcessesGo_Click saves every item.
				var selected = TwoFactorProcessGroupSelector.SelectedItem as TwoFactorProcessGroupSelectorItem;
				// The item text is HTML-encoded before it goes into the debug log.
				log.DebugFormat("RDP CheckedChanged. Selected: {0}", HttpUtility.HtmlEncode(selected.ToString()));
				selected.RDP = TwoFactorProcessRDP.Checked;
				TwoFactorServicesGo.Enabled = true;
			}
		}

		private void TwoFactorProcessSystem_CheckedChanged(object sender, EventArgs e)
		{
			if (!_2fpUpdating)
			{
				var selected = TwoFactorProcessGroupSelector.SelectedItem as TwoFactorProcessGroupSelectorItem;
				log.DebugFormat("System CheckedChanged. Selected: {0}", HttpUtility.HtmlEncode(selected.ToString()));
				selected.System = TwoFactorProcessSystem.Checked;
				TwoFactorServicesGo.Enabled = true;
			}
		}

		private void TwoFactorProcessAdd_Click(object sender, EventArgs e)
		{
			var n = new NewProcess();
			if (DialogResult.OK == n.ShowDialog())
			{
				// The name is added to both the list box and the selected item's Processes so the
				// two stay in step for the save.
				TwoFactorProcessList.Items.Add(n.ProcessName);
				var selected = TwoFactorProcessGroupSelector.SelectedItem as TwoFactorProcessGroupSelectorItem;
				log.DebugFormat("Add process. Selected: {0}", HttpUtility.HtmlEncode(selected.ToString()));
				selected.Processes.Add(n.ProcessName);
			}

			// This line runs whether or not the dialog was accepted.
			TwoFactorServicesGo.Enabled = true;
		}

		private void TwoFactorProcessRemove_Click(object sender, EventArgs e)
		{
			var selected = TwoFactorProcessGroupSelector.SelectedItem as TwoFactorProcessGroupSelectorItem;
			log.DebugFormat("Remove process. Selected: {0}", HttpUtility.HtmlEncode(selected.ToString()));
			// The selection is copied first because removing from Items while enumerating
			// SelectedItems would change the collection being enumerated.
			List<string> todelete = new List<string>();
			foreach (string process in TwoFactorProcessList.SelectedItems)
			{
				todelete.Add(process);
			}

			// BeginUpdate and EndUpdate suspend repainting while several entries are removed.
			TwoFactorProcessList.BeginUpdate();
			foreach (string s in todelete)
			{
				TwoFactorProcessList.Items.Remove(s);
				selected.Processes.Remove(s);
			}
			TwoFactorProcessList.EndUpdate();

			TwoFactorServicesGo.Enabled = true;
		}

		private void ViewActiveLogonProcesses_Click(object sender, EventArgs e)
		{
			ActiveLogonProcesses w = new ActiveLogonProcesses();
			AuthLiteGetActiveAuthenticationProcessesRequest gaapr = new AuthLiteGetActiveAuthenticationProcessesRequest();
			// The infrastructure request carries the domain and one sub-request. The response
			// carries either the matching sub-response or an ErrorMessage.
			AuthLiteInfrastructureRequest ir = new AuthLiteInfrastructureRequest();

			ir.Domain = _nbDomain;
			ir.GetActiveAuthenticationProcessRequest = gaapr;

			string errPrefix = "Could not get the list of logon processes";

			try
			{
				AuthLiteInfrastructureResponse resp = _client.ProcessRequest(ir);
				AuthLiteGetActiveAuthenticationProcessesResponse gaapresp = resp.GetActiveAuthenticationProcessesResponse;
				AuthLiteErrorMessage errresp = resp.ErrorMessage;

				if (gaapresp != null)
				{
					if (gaapresp.AuthenticationProcessPairs != null)
					{
						foreach (AuthLiteAuthenticationProcessPair ap in gaapresp.AuthenticationProcessPairs)
						{
							string processid = ap.logonProcess;
							// A pair with an empty logon process ID is shown with a placeholder.
							if (processid == "")
							{
								processid = "<not registered>";
							}
							string exename = "";
							try
							{
								// Only the text after the last backslash is kept. With no
								// backslash, LastIndexOf gives -1 and the whole name is kept, so
								// "C:\x\a.exe" gives "a.exe".
								exename = ap.fileName.Substring(ap.fileName.LastIndexOf('\\') + 1);
							}
							catch (ArgumentOutOfRangeException)
							{
								/* Expected to sometimes fail */
							}
							if (exename == "")
							{
								exename = "<no filename>";
							}
							string exeargs = "";
							try
							{
								// The arguments are the text after the last occurrence of the exe
								// name, in any case; without it, the whole command line. Example:
								// "C:\x\a.exe /s" gives " /s".
								int exeAt = ap.commandLine.LastIndexOf(exename, StringComparison.OrdinalIgnoreCase);
								exeargs = exeAt < 0 ? ap.commandLine : ap.commandLine.Substring(exeAt + exename.Length);
							}
							catch (ArgumentOutOfRangeException)
							{
								/* Expected to sometimes fail */
							}
							if (exeargs == "")
							{
								exeargs = "<no commandline>";
							}

							// Each process pair becomes one line of text in the dialog's list.
							w.ProcessList.Items.Add(String.Format("ID: {0}   File: {1}   Commandline: {2}", processid, exename, exeargs));
						}
					}
					// The dialog opens even when AuthenticationProcessPairs is null, and then the
					// list is empty. A response with neither part shows nothing.
					w.ShowDialog();
				}
				else if (errresp != null)
				{
					MessageBox.Show(String.Format("{0}, error: {1} {2}", errPrefix, errresp.Code, errresp.Message));
				}
			}
			catch (LsaOperationException lsaEx)
			{
				// The LSA-specific catch must come before the general one, because C# rejects a
				// catch clause that an earlier clause already covers.
				log.DebugFormat("{0}, LSA operation exception: {1}", errPrefix, lsaEx.ToString());
				MessageBox.Show(String.Format("{0}, LSA exception: {1}", errPrefix, lsaEx.ToString()));
			}
			catch (Exception ex)
			{
				log.DebugFormat("{0}, exception {1}", errPrefix, ex.ToString());
				MessageBox.Show(String.Format("{0}, exception: {1}", errPrefix, ex.ToString()));
			}
		}

		private void PopulateLdap()
		{
			try
			{
				/* Get the allow list */
				_canUseLdapOtpsSDDL = dm.GetPartitionSetting("CanUseLdapOtp", false);
				// An empty setting is replaced with a fallback SDDL string so that the SDDL
				// parsing below always gets input.
				if (_canUseLdapOtpsSDDL == "")
				{
					_canUseLdapOtpsSDDL = @"D:AI";
				}

				Utils.PopulateListFromSDDL(_canUseLdapOtpsSDDL, allowedLdap);
				// Principals from the SDDL and IP ranges from their own setting go into the same
				// allowedLdap list box. LdapGo_Click saves that list box twice, once as SDDL and
				// once as serialized IP ranges.
				Utils.AddToListBoxFromList(allowedLdap, IPAddressRange.Deserialize(dm.GetPartitionSetting("CanUseLdapOtpIPRanges", false)));

				string cacheSeconds = dm.GetPartitionSetting("LDAPCacheSeconds", false);
				if (cacheSeconds == "")
				{
					// An unset cache duration is shown as 5 seconds. On save the text is written
					// back exactly as typed.
					cacheSeconds = "5";
				}

				ldapCacheSeconds.Text = cacheSeconds;
				// Setting ldapCacheSeconds.Text above can raise TextChanged, which enables LdapGo,
				// so the button is disabled after that assignment.
				LdapGo.Enabled = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void LdapGo_Click(object sender, EventArgs e)
		{
			using (var watcherPauser = new PauseExternalSettingsWatcher(this))
			{
				// The button is disabled before writing. On any failure it is enabled again and
				// the exception rethrown, so the user can retry.
				LdapGo.Enabled = false;

				try
				{
					dm.SetPartitionSetting("CanUseLdapOtp", Utils.BuildSDDLFromLists(allowedLdap), false);
					dm.SetPartitionSetting("LDAPCacheSeconds", ldapCacheSeconds.Text, false);
					dm.SetPartitionSetting("CanUseLdapOtpIPRanges", IPAddressRange.Serialize(Utils.BuildListFromListBox<IPAddressRange>(allowedLdap)), false);
				}
				catch (Exception)
				{
					LdapGo.Enabled = true;
					throw;
				}

				ReloadSettings();
				PopulateLdap();
			}
		}

		private void ldapAdd_Click(object sender, EventArgs e)
		{
			Utils u = new Utils();
			u.Owner = this;
			// The picker offers computers and groups from _locations. LdapGo is enabled even if
			// nothing was chosen.
			u.AddToList(allowedLdap, ObjectTypes.Computers | ObjectTypes.Groups, _locations);
			LdapGo.Enabled = true;
		}

		private void ldapRemove_Click(object sender, EventArgs e)
		{
			Utils.RemoveFromList(allowedLdap);
			LdapGo.Enabled = true;
		}

		private void ldapCacheSeconds_TextChanged(object sender, EventArgs e)
		{
			LdapGo.Enabled = true;
		}

		private void ldapAddIPRange_Click(object sender, EventArgs e)
		{
			var dialog = new EditIPSubnet();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				// The range object from the dialog is added as a list item, and
				// BuildListFromListBox<IPAddressRange> later reads items of that type back out.
				allowedLdap.Items.Add(dialog.range);
				LdapGo.Enabled = true;
			}
		}

		private void PopulateNameResolution()
		{
			try
			{
				// Any stored value other than exactly "false", including an empty or unset one,
				// leaves DNS tracking checked.
				useDnsForTracking.Checked = (dm.GetPartitionSetting("UseDNSForTracking", false) != "false");
				nameResolutionGo.Enabled = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void nameResolutionGo_Click(object sender, EventArgs e)
		{
			using (var watcherPauser = new PauseExternalSettingsWatcher(this))
			{
				// The checkbox is saved as "true" or "false", and PopulateNameResolution then
				// reads it back with the same rule.
				dm.SetPartitionSetting("UseDNSForTracking", (useDnsForTracking.Checked ? "true" : "false"), false);
				ReloadSettings();

				PopulateNameResolution();
			}
		}

		private void trackComputerIPs_CheckedChanged(object sender, EventArgs e)
		{
			nameResolutionGo.Enabled = true;
		}

		private void PopulateSticky2FA()
		{
			try
			{
				_canUseStickyOtpsSDDL = dm.GetPartitionSetting("CanUseStickyOtp", false);
				// This uses the same fallback SDDL and shared list box arrangement as
				// PopulateLdap, for the sticky OTP allow list.
				if (_canUseStickyOtpsSDDL == "")
				{
					_canUseStickyOtpsSDDL = @"D:AI";
				}

				Utils.PopulateListFromSDDL(_canUseStickyOtpsSDDL, allowedStickyOtp);
				Utils.AddToListBoxFromList(allowedStickyOtp, IPAddressRange.Deserialize(dm.GetPartitionSetting("CanUseStickyOtpIPRanges", false)));
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void Sticky2FAGo_Click(object sender, EventArgs e)
		{
			using (var watcherPauser = new PauseExternalSettingsWatcher(this))
			{
				Sticky2FAGo.Enabled = false;

				try
				{
					// Principals are saved as SDDL and the IP range items of the same list box are
					// saved separately. On failure the button is enabled again and the exception
					// rethrown.
					dm.SetPartitionSetting("CanUseStickyOtp", Utils.BuildSDDLFromLists(allowedStickyOtp), false);
					dm.SetPartitionSetting("CanUseStickyOtpIPRanges", IPAddressRange.Serialize(Utils.BuildListFromListBox<IPAddressRange>(allowedStickyOtp)), false);
					Sticky2FAGo.Enabled = false;
				}
				catch (Exception)
				{
					Sticky2FAGo.Enabled = true;
					throw;
				}

				ReloadSettings();
				PopulateSticky2FA();
			}
		}

		private void sticky2FAAdd_Click(object sender, EventArgs e)
		{
			Utils u = new Utils();
			u.Owner = this;
			u.AddToList(allowedStickyOtp, ObjectTypes.Computers | ObjectTypes.Groups, _locations);
			Sticky2FAGo.Enabled = true;
		}

		private void sticky2FARemove_Click(object sender, EventArgs e)
		{
			Utils.RemoveFromList(allowedStickyOtp);
			Sticky2FAGo.Enabled = true;
		}

		private void sticky2FAAddIPRange_Click(object sender, EventArgs e)
		{
			var dialog = new EditIPSubnet();
			if (dialog.ShowDialog() == DialogResult.OK)
			{
				allowedStickyOtp.Items.Add(dialog.range);
				Sticky2FAGo.Enabled = true;
			}
		}

		private void AddToBootstrap(string domain, string username)
		{
			/* Add this user to the approved new users group */
			var bootstrapGroupSidString = dm.GetPartitionSetting("BootstrapGroup", false);
			// The bootstrap group is stored as a SID string. When the conversion gives null, the
			// method does nothing.
			var bootstrapGroupSid = StringUtil.StringSidToSid(bootstrapGroupSidString);
			if (bootstrapGroupSid != null)
			{
				log.DebugFormat("bootstrap group sid: {0}", bootstrapGroupSid.Value);

				DirectoryEntry gentry = new DirectoryEntry(string.Format("LDAP://<SID={0}>", bootstrapGroupSid.Value));
				log.Debug("bound to bootstrap group DirectoryEntry");
				ActiveDs.NameTranslateClass translator = new ActiveDs.NameTranslateClass();
				translator.Init((int)ActiveDs.ADS_NAME_INITTYPE_ENUM.ADS_NAME_INITTYPE_GC, "");

				translator.Set((int)ActiveDs.ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_NT4, string.Format("{0}\\{1}", domain, username));
				string ndn = StringUtil.FixDNForADSI(translator.Get((int)ActiveDs.ADS_NAME_TYPE_ENUM.ADS_NAME_TYPE_1779));
				log.DebugFormat("translated {0}\\{1} to distinguished name {2}", domain, username, ndn);
				// Adding to the member property only changes the cached entry. The directory
				// changes when CommitChanges succeeds.
				gentry.Properties["member"].Add(ndn);
				log.Debug("added member");
				try
				{
					gentry.CommitChanges();
					log.Debug("Committed changes");
				}
				catch (System.DirectoryServices.DirectoryServicesCOMException ex)
				{
					// Only this one COM error code is swallowed. Every other directory error
					// propagates to the caller.
					if (ex.ErrorCode != -2147019886) throw;
					/* ignore if not possible, because we may be on the PDC, and already added it */
				}
				// The entry is closed through LdapConnectionUtil and then directly, after the
				// commit attempt.
				LdapConnectionUtil.Close(gentry);
				gentry.Close();
				log.DebugFormat("Added {0}\\{1} to the new users group.", domain, username);
			}
		}

		private void PopulateBootstrap()
		{
			// LoadGroupControl takes the field and the control by ref, so it can replace both when
			// the stored group is loaded.
			LoadGroupControl("BootstrapGroup", ref _bootstrapGroup, ref bootstrapGroup, "Group for New Users");
		}

		private void bootstrapGo_Click(object sender, EventArgs e)
		{
			using (var watcherPauser = new PauseExternalSettingsWatcher(this))
			{
				SaveGroupControl("BootstrapGroup", ref _bootstrapGroup);
				bootstrapGo.Enabled = false;
				ReloadSettings();

				PopulateBootstrap();
			}
		}

		private void bootstrapChooseGroup_Click(object sender, EventArgs e)
		{
			// The Go button is enabled only when ChooseGroupControl reports that a group was
			// chosen. Clearing always enables it.
			if (ChooseGroupControl(ref _bootstrapGroup, bootstrapGroup))
			{
				bootstrapGo.Enabled = true;
			}
		}

		private void bootstrapClearGroup_Click(object sender, EventArgs e)
		{
			ClearGroupControl(ref _bootstrapGroup, ref bootstrapGroup);
			bootstrapGo.Enabled = true;
		}

		private void PopulateOathProvision()
		{
			// The seed and key ID boxes get the oathAutoSeed and oathAutoDesc sentinel texts, and
			// oathProvisionGo_Click compares against these to decide whether to generate the seed
			// and description.
			oathProvisionDomain.Text = _nbDomain;
			oathProvisionSeed.Text = oathAutoSeed;
			oathProvisionKeyID.Text = oathAutoDesc;
		}

		private void TheTabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Switching tabs hides the QR code and clears the displayed secrets and username so a
			// generated secret does not stay on screen.
			picEncoded.Visible = false;
			oathSecretHex.Text = "";
			oathKeySecret.Text = "";
			oathProvisionUsername.Text = "";
		}

		private void tabOathProvision_Enter(object sender, EventArgs e)
		{
			string bootstrapGroup = dm.GetPartitionSetting("BootstrapGroup", false);
			// The bootstrap option is available only when a new-users group is configured. When
			// disabled it is also unchecked, so a leftover check cannot request an ADD.
			oathProvisionBootstrap.Enabled = (bootstrapGroup != null && bootstrapGroup != "");
			if (!oathProvisionBootstrap.Enabled)
			{
				oathProvisionBootstrap.Checked = false;
			}
		}

		private void oathSelectUser_Click(object sender, EventArgs e)
		{
			Utils u = new Utils();
			IdentityResolver chosen = u.ChooseItem(ObjectTypes.Users, Locations.JoinedDomain);
			if (chosen != null)
			{
				// The picker's Name is split at the backslash: the first part becomes the domain
				// and the second the username.
				var parts = chosen.Name.Split('\\');
				oathProvisionDomain.Text = parts[0];
				oathProvisionUsername.Text = parts[1];
			}
		}

		private void oathProvisionGo_Click(object sender, EventArgs e)
		{
			using (var watcherPauser = new PauseExternalSettingsWatcher(this))
			{
				/* Validate the entered username */
				if (!DUIsValid(oathProvisionDomain.Text, oathProvisionUsername.Text))
				{
					return;
				}

				// The wait cursor and disabled button are set before the request, and DoEvents
				// lets the form repaint first. The finally block restores both on every exit from
				// the try, including the early returns below.
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				UseWaitCursor = true;
				oathProvisionGo.Enabled = false;
				Application.DoEvents();
				try
				{
					// An unset digit length reads as "0" and fails this check, so provisioning
					// needs an explicit 6 or 8 in Token Settings.
					string existingOtpDigits = dm.GetPartitionSetting("OathOTPLength", "0", false);
					if (existingOtpDigits != "6" && existingOtpDigits != "8")
					{
						MessageBox.Show("Please change Token Settings -> OATH Digits to 6 or 8 before proceeding");
						return;
					}

					AuthLiteKey k = new AuthLiteKey();
					k.AesKey = "00000000000000000000000000000000";
					k.Domain = oathProvisionDomain.Text;
					k.Username = oathProvisionUsername.Text;
					k.OtpCounter = 0;
					byte[] seed;
					int drift = 0;
					// Int32.Parse throws on non-numeric text. That happens outside the inner
					// catch, so the exception leaves the handler, although finally still restores
					// the cursor and button.
					int stepSizeInSeconds = Int32.Parse(oathProvisionInterval.Text.Trim());

					// The sentinel text means a fresh 20-byte random seed. A typed seed must
					// parse, and it sets drift to int.MaxValue. That drift value later selects
					// ET_STRICT_OATH_TOKEN for online tokens and is sent as OathDrift.
					if (oathProvisionSeed.Text == oathAutoSeed)
					{
						seed = CryptoUtil.GetRandomBytes(20); /* 160 bits of key is recommended practically in rfc6238 */
					}
					else
					{
						seed = ParseSeed(oathProvisionSeed.Text);
						if (seed == null)
						{
							MessageBox.Show("Could not parse the seed value that was entered",
								"Error",
								MessageBoxButtons.OK,
								MessageBoxIcon.Error);
							return;
						}
						else
						{
							drift = int.MaxValue;
						}
					}
					k.OathSecret = Hex.Encode(seed);

					//regenerate PublicID to prevent duplicates
					k.PublicId = Hex.Encode(CryptoUtil.GetRandomBytes(16));

					// The issuer is the domain plus "online" or "offline", for example "DOM
					// online", and it appears in the otpauth URI.
					string issuer = String.Format("{0} {1}", oathProvisionDomain.Text, oathProvisionForOnline.Checked ? "online" : "offline");

					if (oathProvisionKeyID.Text == oathAutoDesc)
					{
						k.DescriptiveID = string.Format("{0}\\{1} {2}", oathProvisionDomain.Text, oathProvisionUsername.Text, oathProvisionForOnline.Checked ? "online" : "offline");
					}
					else
					{
						k.DescriptiveID = oathProvisionKeyID.Text;
					}

					if (k.DescriptiveID == "")
					{
						MessageBox.Show("Please enter a description or serial number for this token", "Description cannot be blank", MessageBoxButtons.OK);
						return;
					}

					// OathDrift and OathInterval are set on k only for non-default values and
					// otherwise stay null. The request then falls back to 0 and 30, and the QR
					// code leaves out period. Example: an interval of 60 sets OathInterval to 60
					// and adds "&period=60".
					if (drift != 0)
						k.OathDrift = drift;
					if (stepSizeInSeconds != Int32.Parse("30"))
						k.OathInterval = stepSizeInSeconds;

					/* This provisioning tool cannot create sticky OTPs */
					byte[] aesKey = new byte[16];

					/* Create a random public id */
					byte[] publicId = CryptoUtil.GetRandomBytes(16);

					// The stored algorithm name defaults to "SHA1" and is matched
					// case-insensitively. An unknown name makes Enum.Parse throw outside the inner
					// catch.
					AuthLiteTokenAlgorithm algorithm = (AuthLiteTokenAlgorithm)Enum.Parse(typeof(AuthLiteTokenAlgorithm), dm.GetPartitionSetting("DefaultOathAlgorithm", "SHA1", false), true);

					/* Provision the new token in the CSAL */
					AuthLiteProvisionTokenRequest ptr = new AuthLiteProvisionTokenRequest();

					ptr.AesKey = aesKey;
					ptr.BootstrapOperation = oathProvisionBootstrap.Checked ? AuthLiteBootstrapOperation.ADD : AuthLiteBootstrapOperation.NONE;
					ptr.DescriptiveID = k.DescriptiveID;
					ptr.Domain = k.Domain;
					ptr.OathDrift = k.OathDrift.HasValue ? k.OathDrift.Value : 0;
					ptr.OathInterval = k.OathInterval.HasValue ? (ushort)k.OathInterval.Value : UInt16.Parse("30");
					ptr.OathSecret = seed;
					ptr.ProvisionType = AuthLiteProvisionTokenType.NEW;
					ptr.PublicId = publicId;
					// An offline token is LOCAL_OATH_TOKEN. An online token is OATH_TOKEN with a
					// generated seed (drift 0) and ET_STRICT_OATH_TOKEN with a typed seed.
					ptr.TokenType = oathProvisionForOnline.Checked ? (drift == 0 ? AuthLiteTokenType.OATH_TOKEN : AuthLiteTokenType.ET_STRICT_OATH_TOKEN) : AuthLiteTokenType.LOCAL_OATH_TOKEN;
					ptr.Username = k.Username;
					ptr.TokenAlgorithm = algorithm;

					AuthLiteInfrastructureRequest ir = new AuthLiteInfrastructureRequest();
					ir.Domain = _nbDomain;
					ir.ProvisionTokenRequest = ptr;

					string errPrefix = "Could not set up OATH token";

					try
					{
						// A response holds a ProvisionTokenResponse, an ErrorMessage, or neither,
						// and each case gets its own message.
						AuthLiteInfrastructureResponse resp = _client.ProcessRequest(ir);
						AuthLiteProvisionTokenResponse ptrr = resp.ProvisionTokenResponse;
						AuthLiteErrorMessage errresp = resp.ErrorMessage;

						if (ptrr != null)
						{
							// Both success statuses show the QR code. The partial-success warning
							// follows once the code is displayed.
							if (ptrr.Status == AuthLiteProvisionStatus.SUCCESS || ptrr.Status == AuthLiteProvisionStatus.SUCCESS_NEW_USER_NOT_ADDED)
							{
								/* Create a QR code for enrollment */
								QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
								// Byte mode, scale 3 and error correction level M are applied to
								// every enrollment code. The version is chosen after the URI is
								// built.
								qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
								qrCodeEncoder.QRCodeScale = 3;
								qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;

								// SHA1, 6 digits and 30 seconds are the otpauth defaults, so those
								// parameters are left out.
								string algorithmParam = algorithm == AuthLiteTokenAlgorithm.SHA1 ? "" : "&algorithm=SHA256";
								string periodParam = k.OathInterval.HasValue ? "&period=" + k.OathInterval.Value : "";
								string digitsParam = "";
								if (existingOtpDigits == "8")
								{
									digitsParam = "&digits=8";
								}
								// The seed is shown as hex and as base32. Only the base32 form
								// goes into the URI's secret parameter.
								oathSecretHex.Text = ByteUtil.ToSafeHexString(seed);
								string seedBase32 = Base32Encoding.ToString(seed);
								oathKeySecret.Text = seedBase32;
								string qrCode = String.Format("otpauth://totp/{0}?secret={1}&issuer={2}{3}{4}{5}",
									HttpUtility.UrlEncode(k.DescriptiveID).Replace("+", "%20"),
									seedBase32,
									HttpUtility.UrlEncode(issuer).Replace("+", "%20"),
									algorithmParam,
									digitsParam,
									periodParam);
								// The QR version is chosen from the URI text so the encoder has
								// enough capacity for it.
								qrCodeEncoder.QRCodeVersion = QRUtil.VersionForString(qrCode);
								Image encodedImage = qrCodeEncoder.Encode(qrCode);
								// Images wider than 150 pixels are shown in a separate dialog.
								// Smaller ones go into the picture box, which the tab-change
								// handler hides again.
								if (encodedImage.Width > 150)
								{
									/* too large to fit in settings dialog */
									Form q = new Melvator.AuthLite.Common.UI.QRCode() { PicEncoded = { Image = encodedImage } };
									q.ShowDialog();
								}
								else
								{
									picEncoded.Image = encodedImage;
									picEncoded.Visible = true;
								}

								if (ptrr.Status == AuthLiteProvisionStatus.SUCCESS_NEW_USER_NOT_ADDED)
								{
									/* Note that we can't tell whether this was because the user is precreated or they are not in the new users group */
									MessageBox.Show("WARNING: Token was assigned, but could not add this user to the New Users Group");
								}
							}
							else
							{
								MessageBox.Show(String.Format("{0}, status: {1}", errPrefix, ptrr.Status.ToString()));
							}
						}
						else if (errresp != null)
						{
							MessageBox.Show(String.Format("{0}, operation error: {1} {2}", errPrefix, errresp.Code, errresp.Message));
						}
						else
						{
							MessageBox.Show(String.Format("{0}, nothing in response", errPrefix));
						}
					}
					catch (LsaOperationException lsaEx)
					{
						MessageBox.Show(String.Format("{0}, LSA exception: {1}", errPrefix, lsaEx.ToString()));
					}
					catch (Exception ex)
					{
						MessageBox.Show(String.Format("{0}, exception: {1}", errPrefix, ex.ToString()));
					}
				}
				finally
				{
					System.Windows.Forms.Cursor.Current = Cursors.Default;
					UseWaitCursor = false;
					oathProvisionGo.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Hex, then base32, then base64 is tried, and the first decoder that does not throw wins.
		/// A string the hex decoder accepts is never tried as base32 or base64. Null is returned
		/// only when all three decoders throw.
		/// </summary>
		byte[] ParseSeed(string stringSeed)
		{
			stringSeed = stringSeed.Trim();
			//base16
			try
			{
				return Hex.Decode(stringSeed);
			}
			catch (Exception)
			{
			}
			//base32
			try
			{
				return Base32Encoding.ToBytes(stringSeed);
			}
			catch (Exception)
			{
			}
			//base64
			try
			{
				return Convert.FromBase64String(stringSeed);
			}
			catch (Exception)
			{
			}
			//nothing parsed
			return null;
		}

		private void oathProvisionSeed_Enter(object sender, EventArgs e)
		{
			// Entering the box clears the sentinel so the user can type. Leaving it empty puts the
			// sentinel back, so the Go handler still sees "generate automatically".
			if (oathProvisionSeed.Text == oathAutoSeed)
			{
				oathProvisionSeed.Text = "";
			}
		}

		private void oathProvisionSeed_Leave(object sender, EventArgs e)
		{
			if (oathProvisionSeed.Text == "")
			{
				oathProvisionSeed.Text = oathAutoSeed;
			}
		}

		private void oathProvisionKeyID_Enter(object sender, EventArgs e)
		{
			// The key ID box uses the same sentinel pattern as the seed box, with oathAutoDesc
			// meaning that the description is built automatically.
			if (oathProvisionKeyID.Text == oathAutoDesc)
			{
				oathProvisionKeyID.Text = "";
			}
		}

		private void oathProvisionKeyID_Leave(object sender, EventArgs e)
		{
			if (oathProvisionKeyID.Text == "")
			{
				oathProvisionKeyID.Text = oathAutoDesc;
			}
		}

		private void TokenSettingsChanged(object sender, EventArgs e)
		{
			// This one handler is shared by the token settings controls, and it only enables the
			// Go button.
			tokenSettingsGo.Enabled = true;
		}

		private void PopulateTokenSettings()
		{
			try
			{
				// PublicIDLength is stored as a count of hex characters, default 32, and shown as
				// bytes by halving. Integer division drops any remainder, so 33 shows as 16.
				// tokenSettingsGo_Click doubles the value again, so entering 6 saves "12".
				int yubikeyPublicIDBytesValue = int.Parse(dm.GetPartitionSetting("PublicIDLength", "32", false)) / 2;
				yubikeyPublicIDBytes.Text = yubikeyPublicIDBytesValue.ToString();
				oathTokenDigits.Text = dm.GetPartitionSetting("OathOTPLength", "0", false);
				OktaBaseUrl.Text = dm.GetPartitionSetting("OktaApiUrl", "", true);
				OktaAPIKey.Text = dm.GetPartitionSetting("OktaApiKey", "", true);
				tokenSettingsGo.Enabled = false;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString());
			}
		}

		private void tokenSettingsGo_Click(object sender, EventArgs e)
		{
			using (var watcherPauser = new PauseExternalSettingsWatcher(this))
			{
				// int.Parse runs before any write, so non-numeric text throws and nothing is
				// saved.
				int yubikeyPublicIDBytesValue = int.Parse(yubikeyPublicIDBytes.Text);
				dm.SetPartitionSetting("PublicIDLength", "32", (yubikeyPublicIDBytesValue * 2).ToString(), false);
				// The digit count is saved exactly as typed. Provisioning accepts only "6" or "8".
				dm.SetPartitionSetting("OathOTPLength", "0", oathTokenDigits.Text, false);
				dm.SetPartitionSetting("OktaApiUrl", "", OktaBaseUrl.Text, true);
				dm.SetPartitionSetting("OktaApiKey", "", OktaAPIKey.Text, true);
				ReloadSettings();

				PopulateTokenSettings();
			}
		}

		private void PopulateEventLog()
		{
			string levelSetting = dm.GetPartitionSetting("EventLogThreshold", false);
			if (levelSetting == null || levelSetting == "")
			{
				levelSetting = "40000"; /* Informational */
			}

			int level = int.Parse(levelSetting);
			/* This is a rudimentary loop that allows you to lookup an index in the EventLogLevelValues
			 * and get backthe number that corresponds to the index. */
			for (int c = 0; c < Melvator.AuthLite.Settings.Constants.EventLevelValueMap.Length; c++)
			{
				// The search finds the index whose mapped value equals the stored level. If
				// nothing matches, eventLevel keeps its previous value, and if several match, the
				// last one wins.
				if (Melvator.AuthLite.Settings.Constants.EventLevelValueMap[c] == level)
				{
					eventLevel.Value = c;
				}
			}

			UNCLogPath.Text = dm.GetPartitionSetting("UNCLogPath", "", false);

			// These settings are copied into fields, not controls. The unset defaults are 10000
			// lines and 3600 seconds for rolling the debug file.
			logPublicKey = dm.GetPartitionSetting("LogPublicKey", "", false);

			debugFileRollLines = dm.GetPartitionSetting("DebugFileRollLines", "10000", false);
			debugFileRollSeconds = dm.GetPartitionSetting("DebugFileRollSeconds", "3600", false);
			traceOverride = dm.GetPartitionSetting("EventLogTraceOverride", "", false);
			eventLogSquelch = dm.GetPartitionSetting("EventLogSquelchRegex", "", false);

			// As with the DNS setting, any stored value other than "false" counts as enabled.
			enableCrashDump = (dm.GetPartitionSetting("EnableCrashDump", "false", false) != "false");

			logLogonProcess = dm.GetPartitionSetting("LogLogonProcess", "false", false) != "false";

			// The button is disabled last, after every value has been loaded.
			eventLogGo.Enabled = false;
		}

		private void eventLevel_ValueChanged(object sender, EventArgs e)
		{
			eventLogGo.Enabled = true;
		}

		private void EventLog_TextChanged(object sender, EventArgs e)
		{
			eventLogGo.Enabled = true;
		}

		private void EventLogLogonProcess_CheckedChanged(object sender, EventArgs e)
		{
			eventLogGo.Enabled = true;
		}
	}
}
