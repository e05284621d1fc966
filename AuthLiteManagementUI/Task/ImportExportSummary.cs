using System.Collections.Generic;

namespace AuthLiteManagementUI.Task
{
    /// <summary>
    /// Outcome of one import or export: one detail line per item, the closing message for the
    /// status bar and the number of items handled.
    /// </summary>
    class ImportExportSummary
    {
        #region Fields
        private List<string> details = new List<string>();
        private string message;
        private int totalProcessed;
        #endregion

        #region Public Properties
        public List<string> Details
        {
            get { return details; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public int TotalProcessed
        {
            get { return totalProcessed; }
            set { totalProcessed = value; }
        }
        #endregion
    }
}
