/*
 * The add-in's message box: every notice and Yes/No question of the add-in goes through here.
 */
using System.Windows;

namespace LanvoRo.LanvoRoMessageBox
{
    /// <summary>
    /// Shows messages to the user and returns the button clicked.
    /// </summary>
    public static class MyMsgBox
    {
        /// <summary>
        /// Shows a message box.
        /// </summary>
        /// <param name="text">The message.</param>
        /// <param name="caption">The title of the box.</param>
        /// <param name="button">The buttons offered.</param>
        /// <param name="icon">The icon shown.</param>
        /// <returns>The user's answer.</returns>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return MessageBox.Show(text, caption, button, icon);
        }
    }
}
