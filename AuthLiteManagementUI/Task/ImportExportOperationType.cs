/*
 * Marks whether a data management task imports or exports data.
 */
namespace AuthLiteManagementUI.Task
{
    internal enum ImportExportOperationType
    {
        Import,
        Export
    }
}
