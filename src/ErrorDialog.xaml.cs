/*
 * A modal, draggable error message window: OK gives a true dialog result, and the header close
 * button gives false. The static Show builds one over an owner window, blocks until it closes and
 * reports whether OK was pressed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BrasaRio.Helpers;

namespace BrasaRio
{
    public partial class ErrorDialog : Window
    {
        public ErrorDialog(string message)
        {
            InitializeComponent();
            DialogTextBlock.Text = message;
            Loaded += ErrorDialog_Loaded;
        }

        private void ErrorDialog_Loaded(object sender, RoutedEventArgs e)
        {
            WindowBlurHelper.EnableBlur(this);
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// The result is true only after OK; the close button, or any close that leaves the dialog
        /// result unset, gives false.
        /// </summary>
        public static bool Show(Window owner, string message)
        {
            var dlg = new ErrorDialog(message) { Owner = owner };
            return dlg.ShowDialog() == true;
        }
    }
}
