/*
 * Holds helper types nested in the settings form: a scoped pause for the form's external settings
 * watcher, and item classes that each pair a named group with the conditions that select it, for
 * two-factor, logon restriction, pretend-protected and process-based rules. The item classes start
 * with empty lists and false flags, and their ToString output includes an identity hash. Three of
 * them offer IsEmpty, so callers can tell when no condition is set. The pause stops the watcher
 * when it is created and restarts it in Dispose, so it is meant to wrap a block of edits in a
 * using statement.
 */
using Melvator.Util;
using log4net;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace AuthLiteConfiguration
{
    public partial class Form1 : Form
    {
        #region Attachments
        /// <summary>
        /// Selecting all of the key text on focus means that typing or pasting replaces the
        /// existing key instead of inserting into it.
        /// </summary>
        private void AuthLiteKey_GotFocus(object sender, EventArgs e)
        {
            AuthLiteKey.SelectAll();
        }
        #endregion

        /// <summary>
        /// The logger is named after Form1, the type that declares this field, so entries from
        /// these nested classes appear under the form's logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(
        System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Monitor for external changes to the configuration storage, when this is modified the configuration panel is updated.
        /// This monitor is paused while making changes to the configuration so that changes are not reverted if they are not ready for saving.
        /// </summary>
        private class PauseExternalSettingsWatcher : IDisposable
        {
            /// <summary>
            /// Keeps the form whose watcher was stopped, so Dispose can restart the same form's
            /// watcher.
            /// </summary>
            private Form1 _f;

            /// <summary>
            /// Stopping the watcher at once means external changes are ignored from construction
            /// until Dispose, so a half-finished edit is not overwritten by a reload.
            /// </summary>
            public PauseExternalSettingsWatcher(Form1 f) 
            { 
                _f = f;
                _f.StopExternalSettingsWatcher();                
            }

            public void Dispose()
            {
                _f.StartExternalSettingsWatcher();
                // After an explicit Dispose, suppressing finalization stops the finalizer from
                // calling Dispose again and restarting the watcher a second time.
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// If the pause is never disposed, the watcher restarts only when the garbage collector
            /// runs this finalizer, so it can stay stopped for an unpredictable time.
            /// </summary>
            ~PauseExternalSettingsWatcher() { Dispose(); }
        }

        /// <summary>
        /// Represents a pairing of condition and action for group selection in two-factor authentication
        /// </summary>
        private class TwoFactorComputersGroupSelectorItem {
            /// <summary>
            /// Every list starts empty rather than null, so a new item gives true for
            /// IsEmpty(false); the null checks elsewhere cover lists replaced through the setters.
            /// </summary>
            public TwoFactorComputersGroupSelectorItem() {
                Name = null;
                Group = null;
                Symbolics = new List<IdentityResolver>();
                SymbolicsAllow = new List<IdentityResolver>();
                Ranges = new List<IPAddressRange>();
                Force2FAForUnknownHosts = false;
            }
            public string Name { get; set; }
            public IdentityResolver Group { get; set; }
            /// <summary>
            /// These are declared as non-generic IList although the constructor stores typed lists,
            /// so a setter may assign any IList and readers must cast the entries.
            /// </summary>
            public IList Symbolics { get; set; }
            public IList SymbolicsAllow { get; set; }
            public IList Ranges { get; set; }
            public bool Force2FAForUnknownHosts { get; set; }

            /// <summary>
            /// RuntimeHelpers.GetHashCode gives a per-object identity hash, so two items with equal
            /// fields still print different ids. List.ToString prints the list's type name, not its
            /// entries, and SymbolicsAllow is not printed.
            /// </summary>
            public override string ToString() {
                return new StringBuilder()
                    .Append("TwoFactorComputersGroupSelectorItem ")
                        .Append(" object id: ").Append(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this))
                        .Append(" name ").Append(Name)
                        .Append(" Group: ").Append(Group)
                        .Append(" Symbolics: ").Append(Symbolics != null ? Symbolics.ToString() : "<null>")
                        .Append(" Ranges: ").Append(Ranges != null ? Ranges.ToString() : "<null>")
                        .Append(" Force2FAForUnknownHosts: ").Append(Force2FAForUnknownHosts)
                .ToString();               
            }

            /// <summary>
            /// Determines whether no condition is defined.
            /// </summary>
            /// <param name="all">ALL conditions</param>
            /// <returns></returns>
            public bool IsEmpty(bool all) {
                // The all flag decides which Force2FAForUnknownHosts value counts as empty: with
                // no symbolics and no ranges, IsEmpty(true) is true only when the flag is set, and
                // IsEmpty(false) only when it is clear. SymbolicsAllow plays no part. For example,
                // one range with the flag false gives false for both calls.
                return (Symbolics == null || Symbolics.Count == 0)
                    && (Ranges == null || Ranges.Count == 0)
                    && (all ? Force2FAForUnknownHosts : !Force2FAForUnknownHosts)
                    ;
            }
        }

        /// <summary>
        /// Represents a pairing of condition and action for group selection in selective prevention of interactive logons
        /// </summary>
        private class LogonRestrictionsGroupSelectorItem : ItemBasket {
            /// <summary>
            /// Starts with empty lists and Restrict false; the public Name property also satisfies
            /// the ItemBasket interface.
            /// </summary>
            public LogonRestrictionsGroupSelectorItem() {
                Name = null;
                Group = null;
                Symbolics = new List<IdentityResolver>();
                Ranges = new List<IPAddressRange>();
                Restrict = false;
            }
            public string Name { get; set; }
            public IdentityResolver Group { get; set; }
            public IList Symbolics { get; set; }
            public IList Ranges { get; set; }
            public bool Restrict { get; set; }

            /// <summary>
            /// Prints the name, the group, the list type names and an identity hash; Restrict is
            /// left out of the text.
            /// </summary>
            public override string ToString() {
                return new StringBuilder()
                    .Append("LogonRestrictionsGroupSelectorItem ")
                        .Append(" object id: ").Append(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this))
                        .Append(" name ").Append(Name)
                        .Append(" Group: ").Append(Group)
                        .Append(" Symbolics: ").Append(Symbolics != null ? Symbolics.ToString() : "<null>")
                        .Append(" Ranges: ").Append(Ranges != null ? Ranges.ToString() : "<null>")
                .ToString();               
            }
        }

        /// <summary>
        /// Represents a pairing of condition and action for Pretending computers to be 2FA protected when the condition is met
        /// </summary>
        private class PretendTwoFactorComputersGroupSelectorItem {
            public PretendTwoFactorComputersGroupSelectorItem() {
                Name = null;
                Group = null;
                SymbolicsAllow = new List<IdentityResolver>();
                Symbolics = new List<IdentityResolver>();
                Ranges = new List<IPAddressRange>();
            }
            public string Name { get; set; }
            public IdentityResolver Group { get; set; }
            public IList SymbolicsAllow { get; set; }
            public IList Symbolics { get; set; }
            public IList Ranges { get; set; }

            public override string ToString() {
                return new StringBuilder()
                    .Append("PretendTwoFactorComputersGroupSelectorItem ")
                        .Append(" object id: ").Append(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this))
                        .Append(" name ").Append(Name)
                        .Append(" Group: ").Append(Group)
                        .Append(" SymbolicsAllow: ").Append(SymbolicsAllow != null ? SymbolicsAllow.ToString() : "<null>")
                        .Append(" Ranges: ").Append(Ranges != null ? Ranges.ToString() : "<null>")
                .ToString();               
            }

            /// <summary>
            /// Determines whether no condition is defined.
            /// </summary>
            /// <returns><c>true</c> if this instance is empty; otherwise, <c>false</c>.</returns>
            public bool IsEmpty()
            {
                // Only SymbolicsAllow and Ranges count as conditions here, so entries in Symbolics
                // alone still leave the item empty. For example, one SymbolicsAllow entry with no
                // ranges gives false.
                return (SymbolicsAllow == null || SymbolicsAllow.Count == 0) 
                    && (Ranges == null || Ranges.Count == 0);
            }
        }

        /// <summary>
        /// Represents a pairing of condition and action for Process-based resource protection selection in two-factor authentication
        /// </summary>
        private class TwoFactorProcessGroupSelectorItem {
            public TwoFactorProcessGroupSelectorItem() {
                Name = null;
                Group = null;
                Processes = new List<string>();
                RDP = false;
                System = false;
            }
            public string Name { get; set; }
            public IdentityResolver Group { get; set; }
            public IList<string> Processes { get; set; }
            public bool RDP { get; set; }
            public bool System { get; set; }

            /// <summary>
            /// The System property hides the System namespace inside this class, which is why the
            /// identity hash call below has to start from global::System.
            /// </summary>
            public override string ToString() {
                return new StringBuilder()
                    .Append("TwoFactorProcessGroupSelectorItem ")
                        .Append(" object id: ").Append(global::System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this))
                        .Append(" name: ").Append(Name)
                        .Append(" Group: ").Append(Group)
                        .Append(" Processes: ").Append(Processes.ToString())
                        .Append(" RDP: ").Append(RDP)
                        .Append(" System: ").Append(System)
                .ToString();               
            }

            public bool IsEmpty()
            {
                // Empty means no process names and neither flag set; for example, RDP set with no
                // processes makes the item non-empty.
                return (Processes == null || Processes.Count == 0)
                    && !RDP && !System
                    ;
            }
        }

        #region Common

        /// <summary>
        /// A shared contract for items that carry an editable Name;
        /// LogonRestrictionsGroupSelectorItem meets it through its public Name property.
        /// </summary>
        private interface ItemBasket
        {
            string Name { get; set; }
        }

        #endregion
    }
}
