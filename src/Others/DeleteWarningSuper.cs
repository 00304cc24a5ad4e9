/*
 * A failures preprocessor for transactions whose warnings the user need not see, such as those
 * that duplicating a family type can raise. Warnings are deleted; errors are left for Revit.
 */
using Autodesk.Revit.DB;

namespace LanvoRo.Others
{
    /// <summary>
    /// Deletes every warning of a transaction and lets the transaction go on.
    /// </summary>
    public class DeleteWarningSuper : IFailuresPreprocessor
    {
        /// <summary>
        /// Deletes the warnings among the transaction's failures.
        /// </summary>
        /// <param name="failuresAccessor">The failures of the transaction.</param>
        /// <returns>Always Continue.</returns>
        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            foreach (FailureMessageAccessor failure in failuresAccessor.GetFailureMessages())
            {
                if (failure.GetSeverity() == FailureSeverity.Warning)
                {
                    failuresAccessor.DeleteWarning(failure);
                }
            }
            return FailureProcessingResult.Continue;
        }
    }
}
