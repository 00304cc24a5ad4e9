/*
 * Stand-in for Revit's API (RevitAPIUI.dll), not Revit itself: the application and document seen
 * by commands, the user's selection, and external events. Raise only queues an event's handler;
 * the host runs the queue later with the UIApplication, as Revit does when it is idle.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// What a command or an application event reports back to Revit.
    /// </summary>
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1
    }

    /// <summary>
    /// An add-in that Revit starts and shuts down with the session.
    /// </summary>
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);

        Result OnShutdown(UIControlledApplication application);
    }

    /// <summary>
    /// A command that a ribbon button runs.
    /// </summary>
    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    /// <summary>
    /// What Revit hands to a command.
    /// </summary>
    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    /// <summary>
    /// The running session as the user sees it.
    /// </summary>
    public class UIApplication
    {
        /// <summary>
        /// Creates the session with the document that is open in the active view.
        /// </summary>
        public UIApplication(UIDocument activeUIDocument)
        {
            ActiveUIDocument = activeUIDocument;
        }

        public UIDocument ActiveUIDocument { get; }
    }

    /// <summary>
    /// An open document with the user's selection in it.
    /// </summary>
    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
        }

        public Document Document { get; }

        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>
        /// Lets the user place the type; here one instance is placed at once. No transaction may
        /// be open.
        /// </summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol)
        {
            if (Document.IsModifiable)
                throw new Exceptions.InvalidOperationException("A transaction is open on the document.");
            new FamilyInstance(familySymbol);
        }
    }

    /// <summary>
    /// Work that Revit runs in its API context when an external event is raised.
    /// </summary>
    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);

        string GetName();
    }

    /// <summary>
    /// What became of a request to raise an external event.
    /// </summary>
    public enum ExternalEventRequest
    {
        Accepted,
        Pending
    }

    /// <summary>
    /// An event that a modeless window raises to have its handler run by Revit.
    /// </summary>
    public class ExternalEvent
    {
        private static readonly List<ExternalEvent> Queue = new List<ExternalEvent>();
        private readonly IExternalEventHandler _handler;

        private ExternalEvent(IExternalEventHandler handler)
        {
            _handler = handler;
        }

        /// <summary>
        /// Creates an event for a handler.
        /// </summary>
        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        /// <summary>
        /// Queues the handler to run once; an event already queued stays queued once.
        /// </summary>
        public ExternalEventRequest Raise()
        {
            lock (Queue)
            {
                if (Queue.Contains(this)) return ExternalEventRequest.Pending;
                Queue.Add(this);
                return ExternalEventRequest.Accepted;
            }
        }

        /// <summary>
        /// The host's idle loop: runs every queued handler once, in the order raised.
        /// </summary>
        /// <returns>How many handlers ran.</returns>
        public static int ExecutePending(UIApplication app)
        {
            List<ExternalEvent> raised;
            lock (Queue)
            {
                raised = Queue.ToList();
                Queue.Clear();
            }
            foreach (var externalEvent in raised)
                externalEvent._handler.Execute(app);
            return raised.Count;
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    /// <summary>
    /// The elements that the user has selected.
    /// </summary>
    public class Selection
    {
        private List<ElementId> _ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => _ids.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            _ids = elementIds.ToList();
        }
    }
}
