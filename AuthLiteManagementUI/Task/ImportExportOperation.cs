using Melvator.AuthLite.DataStore;

namespace AuthLiteManagementUI.Task
{
    /// <summary>
    /// One import or export between a file and the store. RunOperation runs on the worker thread;
    /// the form reads Summary when it has finished.
    /// </summary>
    abstract class ImportExportOperation
    {
        /// <summary>
        /// The directions under the names the form compares OperationType with.
        /// </summary>
        public static class OperationTypes
        {
            public const ImportExportOperationType Import = ImportExportOperationType.Import;
            public const ImportExportOperationType Export = ImportExportOperationType.Export;
        }

        #region Class Members
        private readonly string filePath;
        private readonly IDataStore dataStore;
        private readonly ImportExportSummary summary = new ImportExportSummary();
        #endregion

        #region Constructors
        protected ImportExportOperation(string filePath, IDataStore dataStore)
        {
            this.filePath = filePath;
            this.dataStore = dataStore;
        }
        #endregion

        #region Public Properties
        public string FilePath
        {
            get { return filePath; }
        }

        public IDataStore DataStore
        {
            get { return dataStore; }
        }

        public ImportExportSummary Summary
        {
            get { return summary; }
        }

        public abstract ImportExportOperationType OperationType { get; }
        #endregion

        #region Public Methods
        public void RunOperation()
        {
            DoImportExport();
        }
        #endregion

        #region Private Methods
        protected abstract void DoImportExport();
        #endregion
    }
}
