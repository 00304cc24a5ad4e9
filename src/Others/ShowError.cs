/*
 * Tells the user about an exception that stopped an action, through the add-in's message box.
 */
using System;
using System.Windows;
using LanvoRo.LanvoRoMessageBox;

namespace LanvoRo.Others
{
    /// <summary>
    /// Shows an exception to the user.
    /// </summary>
    public class ShowError
    {
        private readonly Exception _exception;

        /// <summary>
        /// Initializes a new instance of the <see cref="ShowError"/> class for an exception.
        /// </summary>
        /// <param name="exception">The exception to show.</param>
        public ShowError(Exception exception)
        {
            _exception = exception;
        }

        /// <summary>
        /// Shows the exception's message in an error box.
        /// </summary>
        public void Show()
        {
            MyMsgBox.Show(_exception.Message, "LanvoRo Error!", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
