/*
 * Registers an event log source, first removing an existing registration of the same source under
 * a different log. The move is logged and recorded in the install state before the standard
 * install registers the source under Log. When the source is absent or already belongs to Log,
 * only the standard install runs.
 */
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;

namespace Melvator.AuthLite.Service.Install
    {
    /// <summary>
    /// An <see cref="EventLogInstaller"/> for an AuthLite Service.
    /// </summary>
    public class NonDumbEventLogInstaller : EventLogInstaller
        {
        public override void Install(IDictionary stateSaver)
            {
            if (EventLog.SourceExists(Source))
                {
                string current = EventLog.LogNameFromSourceName(Source, ".");
                if (current != Log)
                    {
                    string desired = Log;
                    Context.LogMessage(string.Format("Want to move log source from {0} to {1}; uninstall old one", current, desired));

                    //Force removal.
                    stateSaver["RemoveBeforeInstall"] = true;
                    stateSaver["OldFile"] = current;
                    // A source belongs to one log at a time, so it has to be deleted before it can
                    // be registered under another.
                    EventLog.DeleteEventSource(Source);
                    }
                }

                base.Install(stateSaver);
            }
        }
    }
