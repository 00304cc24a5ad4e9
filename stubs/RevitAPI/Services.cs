/*
 * Stand-in for Revit's API (RevitAPI.dll), not Revit itself: the application object, the command
 * attributes and the exceptions that the model throws.
 */
namespace Autodesk.Revit.ApplicationServices
{
    /// <summary>
    /// The running Revit session.
    /// </summary>
    public class Application
    {
    }
}

namespace Autodesk.Revit.Attributes
{
    /// <summary>
    /// How a command's edits are wrapped in transactions.
    /// </summary>
    public enum TransactionMode
    {
        Manual,
        ReadOnly
    }

    /// <summary>
    /// Marks an external command with its transaction mode.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class TransactionAttribute : System.Attribute
    {
        public TransactionAttribute(TransactionMode mode)
        {
            Mode = mode;
        }

        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.Exceptions
{
    /// <summary>
    /// The model was edited while no transaction was open.
    /// </summary>
    public class ModificationOutsideTransactionException : System.Exception
    {
        public ModificationOutsideTransactionException(string message) : base(message) { }
    }

    /// <summary>
    /// An argument that the model refuses, such as a name already in use.
    /// </summary>
    public class ArgumentException : System.Exception
    {
        public ArgumentException(string message) : base(message) { }
    }

    /// <summary>
    /// A call that the model refuses in its present state.
    /// </summary>
    public class InvalidOperationException : System.Exception
    {
        public InvalidOperationException(string message) : base(message) { }
    }

    /// <summary>
    /// The user cancelled an operation, for example with Escape.
    /// </summary>
    public class OperationCanceledException : System.Exception
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}
