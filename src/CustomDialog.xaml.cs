/*
 * A modal yes/no dialog with an optional third browse button, borderless and draggable by its
 * header. The caller sets the texts through properties that write straight into the named
 * controls. After ShowDialog returns, the caller reads Result to see which button was pressed. Yes
 * and Browse both give a true dialog result, so only Result tells them apart. The header close
 * button leaves Result at No.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BrasaRio.Helpers;

namespace BrasaRio
{
    public partial class CustomDialog : Window
    {
        /// <summary>
        /// Applied when the dialog loads, so an object initializer can set it.
        /// </summary>
        public bool ShowWarningIcon = false;
        public enum DialogChoice { Yes, Browse, No }
        /// <summary>
        /// Result starts as No, so closing through the header button or any other path that skips
        /// the three buttons reports No.
        /// </summary>
        public DialogChoice Result { get; private set; } = DialogChoice.No;

        /// <summary>
        /// The text properties read and write the controls directly, so they work only after
        /// InitializeComponent has run in the constructor.
        /// </summary>
        public string DialogText
        {
            get => DialogTextBlock.Text;
            set => DialogTextBlock.Text = value;
        }

        public string YesText
        {
            get => YesButton.Content.ToString();
            set => YesButton.Content = value;
        }

        public string NoText
        {
            get => NoButton.Content.ToString();
            set => NoButton.Content = value;
        }

        /// <summary>
        /// Shows the browse button with this text; null or empty keeps it hidden.
        /// </summary>
        public string BrowseText
        {
            get => BrowseButton.Content?.ToString();
            set
            {
                BrowseButton.Content = value;
                BrowseButton.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public CustomDialog()
        {
            InitializeComponent();

            // Topmost, no taskbar entry and a centred start are applied to every dialog before any
            // caller settings.
            Topmost = true;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += CustomDialog_Loaded;
        }

        private void CustomDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // ShowWarningIcon is read only here, when the window loads, so setting it after the
            // dialog has loaded has no effect.
            if (ShowWarningIcon)
                WarningIcon.Visibility = Visibility.Visible;

            Activate();
            this.Focus();
            WindowBlurHelper.EnableBlur(this);
        }

        /// <summary>
        /// The close button sets neither Result nor DialogResult, so ShowDialog returns false and
        /// Result stays No.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Result = DialogChoice.Yes;
            DialogResult = true;
            Close();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            Result = DialogChoice.Browse;
            // Browse also sets DialogResult to true, so callers must check Result to tell it apart
            // from Yes.
            DialogResult = true;
            Close();
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Result = DialogChoice.No;
            DialogResult = false;
            Close();
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
