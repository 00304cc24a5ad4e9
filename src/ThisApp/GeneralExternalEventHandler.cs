/*
 * The one external event handler that the modeless windows share. A window stores the model edit
 * it wants as ActionToExecute and raises the event; Revit later calls Execute in its API context,
 * which runs the action and then tells the listening windows through ExecutionCompleted.
 */
using System;
using Autodesk.Revit.UI;

namespace LanvoRo.ThisApp
{
    /// <summary>
    /// External event handler that runs whatever action was stored last.
    /// </summary>
    public class GeneralExternalEventHandler : IExternalEventHandler
    {
        /// <summary>
        /// Gets or sets the action that the next Execute runs.
        /// </summary>
        public Action<UIApplication> ActionToExecute { get; set; }

        /// <summary>
        /// Occurs after the action has run.
        /// </summary>
        public event EventHandler ExecutionCompleted;

        /// <summary>
        /// Runs the stored action, then raises <see cref="ExecutionCompleted"/>.
        /// </summary>
        /// <param name="app">The Revit UI application context.</param>
        public void Execute(UIApplication app)
        {
            ActionToExecute?.Invoke(app);
            ExecutionCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the name of the external event handler.
        /// </summary>
        /// <returns>The name of the handler.</returns>
        public string GetName() => "General External Event Handler";
    }
}
