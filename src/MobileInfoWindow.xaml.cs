/*
 * Modal info window whose static Show opens it over an owner. Show returns true only when the OK
 * button sets DialogResult to true; the close button, or closing it any other way, yields false.
 */
using System.Windows;
using System.Windows.Input;
using BrasaRio.Helpers;

namespace BrasaRio
{
    public partial class MobileInfoWindow : Window
    {
        public MobileInfoWindow()
        {
            InitializeComponent();
            Loaded += MobileInfoWindow_Loaded;
        }
        private void MobileInfoWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Включить эффект стекла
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

        public static bool Show(Window owner)
        {
            var dlg = new MobileInfoWindow
            {
                Owner = owner
            };

            // ShowDialog returns a nullable bool, so comparing it with true turns null into false.
            return dlg.ShowDialog() == true;
        }

        private void SvgViewbox_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {

        }
    }
}
