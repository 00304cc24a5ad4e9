/*
 * Stand-in for Revit's API (RevitAPI.dll), not Revit itself: the failure messages of a transaction
 * and the preprocessor that a transaction's options name to deal with them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// How serious a failure is.
    /// </summary>
    public enum FailureSeverity
    {
        None,
        Warning,
        Error
    }

    /// <summary>
    /// What a failures preprocessor tells the transaction to do next.
    /// </summary>
    public enum FailureProcessingResult
    {
        Continue,
        ProceedWithCommit,
        ProceedWithRollBack
    }

    /// <summary>
    /// Deals with a transaction's failures before they reach the user.
    /// </summary>
    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    /// <summary>
    /// Says how a transaction's failures are handled.
    /// </summary>
    public class FailureHandlingOptions
    {
        /// <summary>
        /// Gets the preprocessor set for the transaction, or null.
        /// </summary>
        public IFailuresPreprocessor FailuresPreprocessor { get; private set; }

        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor preprocessor)
        {
            FailuresPreprocessor = preprocessor;
            return this;
        }
    }

    /// <summary>
    /// One failure posted during a transaction.
    /// </summary>
    public class FailureMessageAccessor
    {
        private readonly FailureSeverity _severity;

        /// <summary>
        /// Creates a failure of a severity with its text.
        /// </summary>
        public FailureMessageAccessor(FailureSeverity severity, string description)
        {
            _severity = severity;
            Description = description;
        }

        public string Description { get; }

        public FailureSeverity GetSeverity() => _severity;
    }

    /// <summary>
    /// The failures of one transaction, as a preprocessor sees them.
    /// </summary>
    public class FailuresAccessor
    {
        private readonly List<FailureMessageAccessor> _messages;

        /// <summary>
        /// Creates an accessor over the failures of a transaction.
        /// </summary>
        public FailuresAccessor(IEnumerable<FailureMessageAccessor> messages)
        {
            _messages = messages.ToList();
        }

        /// <summary>
        /// Returns the failures that are still there.
        /// </summary>
        public IList<FailureMessageAccessor> GetFailureMessages() => _messages.ToList();

        /// <summary>
        /// Removes a warning; an error can't be removed this way.
        /// </summary>
        public void DeleteWarning(FailureMessageAccessor message)
        {
            if (message.GetSeverity() != FailureSeverity.Warning)
                throw new Exceptions.ArgumentException("Only a warning can be deleted.");
            _messages.Remove(message);
        }
    }
}
