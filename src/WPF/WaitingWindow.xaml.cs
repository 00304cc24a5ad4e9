/*
 * A small borderless window that tells the user the family tree is being loaded. Its owner shows
 * it before a load and closes it when the load returns.
 */
using System.Windows;

namespace LanvoRo.WPF
{
    /// <summary>
    /// Window shown while a long load runs.
    /// </summary>
    public partial class WaitingWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaitingWindow"/> class.
        /// </summary>
        public WaitingWindow()
        {
            InitializeComponent();
        }
    }
}
