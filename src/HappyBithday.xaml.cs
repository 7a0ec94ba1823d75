/*
 * Shows a borderless greeting window that starts a confetti animation on ConfettiCanvas right in
 * its constructor and turns on blur once loaded. It also replaces the scroll viewer's wheel
 * handling with a slower custom step. The header drags the window, and the buttons close or
 * minimize it.
 */
using ConfettiEffect;
using BrasaRio.Helpers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace BrasaRio
{
    public partial class HappyBithday : Window
    {
        private readonly ConfettiEffect.ConfettiEffect confettiEffect = new ConfettiEffect.ConfettiEffect();

        public HappyBithday()
        {
            InitializeComponent();
            Loaded += HappyBithday_Loaded;

            confettiEffect.StartConfettiEffect(ConfettiCanvas);
        }

        private void MainScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                // Регулируем коэффициент по необходимости
                double newOffset = scrollViewer.VerticalOffset - e.Delta / 100.0;
                // Keeps the new offset within 0 and ScrollableHeight.
                if (newOffset < 0)
                    newOffset = 0;
                if (newOffset > scrollViewer.ScrollableHeight)
                    newOffset = scrollViewer.ScrollableHeight;

                scrollViewer.ScrollToVerticalOffset(newOffset);
                // Marking the event handled stops the viewer's default scroll from also running.
                e.Handled = true;
            }
        }
        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Header_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void HappyBithday_Loaded(object sender, RoutedEventArgs e)
        {
            // Включить эффект стекла
            WindowBlurHelper.EnableBlur(this);
        }
    }
}
