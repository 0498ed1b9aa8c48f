/*
 * Commits a started transaction with a failure preprocessor that deletes every warning before
 * Revit would show it.
 */
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB
{
    internal static class TransactionExtension
    {
        /// <summary>
        /// Commit ignoring the warnings
        /// </summary>
        public static void CommitIgnoreFailure(this Transaction transaction)
        {
            var options = transaction.GetFailureHandlingOptions();
            var warningDiscard = new WarningDiscard();
            options.SetFailuresPreprocessor(warningDiscard);
            transaction.SetFailureHandlingOptions(options);
            transaction.Commit(options);
        }

        public class WarningDiscard : IFailuresPreprocessor
        {
            FailureProcessingResult IFailuresPreprocessor.PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                // Only warnings are removed; errors remain and go through Revit's normal failure
                // handling.
                failuresAccessor.DeleteAllWarnings();

                return FailureProcessingResult.Continue;
            }
        }
    }
}
