/*
 * Shows a live list of players for a server address. Each Loaded event starts a 2-second
 * DispatcherTimer that queries ServerOnlineService and replaces the contents of _players, which
 * the page exposes through its own DataContext. Opening plays a staged storyboard on PageWrapper
 * and YesButton. The close button and Escape both stop polling, play a reverse storyboard, and
 * clear the parent frame's content only when that storyboard completes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using BrasaRio.Properties;
using Microsoft.Web.WebView2.Core;
using System.Windows.Input;
using SampQueryApi;
using System.Windows.Threading;

namespace BrasaRio
{
    public partial class UsersOnlinePage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// The hosting frame; setting its Content to null at the end of the close animation removes
        /// this page.
        /// </summary>
        private Frame _parentFrame;
        private DispatcherTimer _timer;
        /// <summary>
        /// Bound through DataContext = this. The same collection instance is kept and only its
        /// contents change, so bindings keep tracking it.
        /// </summary>
        public ObservableCollection<SampServerPlayerData> _players { get; set; }
        /// <summary>
        /// Server address passed unchanged to every player query.
        /// </summary>
        public string address;

        public event PropertyChangedEventHandler PropertyChanged;

        public UsersOnlinePage(Frame parentFrame, string address)
        {
            InitializeComponent();
            _players = new ObservableCollection<SampServerPlayerData>();
            this.address = address;
            _parentFrame = parentFrame;
            this.PreviewKeyDown += HandleEscKey;
            this.Loaded += UsersOnlinePage_Loaded;
            // Stops polling whenever the page leaves the visual tree, including when the close
            // animation clears the frame.
            this.Unloaded += (s, e) => _timer?.Stop();
            this.DataContext = this;

        }
        /// <summary>
        /// Each Loaded event creates a new timer; Unloaded stops the previous one, so re-adding this
        /// same page instance to a frame keeps one poller.
        /// </summary>
        private void UsersOnlinePage_Loaded(object sender, RoutedEventArgs e)
        {
            StartAutoUpdate();

            // Запускаем анимации открытия
            AnimatePageAppearance();
        }

        private void StartAutoUpdate()
        {
            // Таймер для обновления статистики каждые 2 секунды
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(2);
            // The handler returns at its first await, so a tick that fires while a slow query is
            // still pending starts another query. Each query replaces the list when it completes.
            _timer.Tick += async (s, e) => await LoadPlayersAsync();
            // The first refresh comes only after one full 2-second interval, so the list is empty
            // until then.
            _timer.Start();
        }

        private async Task LoadPlayersAsync()
        {
            try
            {
                // Resumes on the UI thread after the await, so the bound collection is changed on
                // the dispatcher thread.
                List<SampServerPlayerData> list = await ServerOnlineService.GetPlayerNicknamesAsync(address);
                // Clear runs only after the query has succeeded, so a failed query leaves the
                // previous list on screen.
                _players.Clear();
                foreach (SampServerPlayerData player in list)
                {
                    _players.Add(player);
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console, and through ConsoleToFileWriter to
                // console.log; the next tick tries again.
                Console.WriteLine($"Ошибка при обновлении списка игроков: {ex.Message}");
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Закрываем страницу с анимацией
            CloseWithAnimation();
        }
        /// <summary>
        /// Timeline: height grows 0→50 during 0–200 ms, the side margins shrink from 200 to 0
        /// during 200–500 ms, height grows 70→520 during 500–800 ms, and YesButton fades in during
        /// 800–1100 ms.
        /// </summary>
        private void AnimatePageAppearance()
        {
            Storyboard storyboard = new Storyboard();

            // Анимация высоты PageWrapper
            DoubleAnimation heightAnimation = new DoubleAnimation
            {
                From = 0,
                To = 50,
                Duration = TimeSpan.FromMilliseconds(200),
                BeginTime = TimeSpan.FromMilliseconds(0),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            Storyboard.SetTarget(heightAnimation, PageWrapper);
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath("Height"));
            storyboard.Children.Add(heightAnimation);

            // Анимация Margin PageWrapper
            ThicknessAnimation marginAnimation = new ThicknessAnimation
            {
                From = new Thickness(200, 0, 200, 0),
                To = new Thickness(0, 0, 0, 0),
                Duration = TimeSpan.FromMilliseconds(300),
                BeginTime = TimeSpan.FromMilliseconds(200),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            Storyboard.SetTarget(marginAnimation, PageWrapper);
            Storyboard.SetTargetProperty(marginAnimation, new PropertyPath("Margin"));
            storyboard.Children.Add(marginAnimation);

            // Анимация высоты PageWrapper до 520
            DoubleAnimation heightAnimation2 = new DoubleAnimation
            {
                From = 70,
                To = 520,
                Duration = TimeSpan.FromMilliseconds(300),
                BeginTime = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            Storyboard.SetTarget(heightAnimation2, PageWrapper);
            Storyboard.SetTargetProperty(heightAnimation2, new PropertyPath("Height"));
            storyboard.Children.Add(heightAnimation2);

            // Анимация Opacity кнопки YesButton
            DoubleAnimation buttonOpacityAnimation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(300),
                BeginTime = TimeSpan.FromMilliseconds(800),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseIn }
            };
            Storyboard.SetTarget(buttonOpacityAnimation, YesButton);
            Storyboard.SetTargetProperty(buttonOpacityAnimation, new PropertyPath("Opacity"));
            storyboard.Children.Add(buttonOpacityAnimation);

            // Запускаем анимацию
            storyboard.Begin();
        }
        public void CloseWithAnimation()
        {
            Storyboard storyboard = new Storyboard();

            // Polling stops before the animation starts, so no refresh changes the list while the
            // page collapses.
            _timer?.Stop();

            // Анимация кнопки YesButton
            DoubleAnimation closeButtonAnimation = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(200),
                BeginTime = TimeSpan.FromMilliseconds(0),
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseOut }
            };
            // Timeline: the button fades out during 0–200 ms, height shrinks 500→70 during 200–500
            // ms, the margins widen to 250 during 500–800 ms, and height drops 70→0 during
            // 800–1000 ms.
            Storyboard.SetTargetProperty(closeButtonAnimation, new PropertyPath("Opacity"));
            Storyboard.SetTarget(closeButtonAnimation, YesButton);
            storyboard.Children.Add(closeButtonAnimation);

            // Анимация высоты PageWrapper
            DoubleAnimation heightAnimation = new DoubleAnimation
            {
                From = 500,
                To = 70,
                Duration = TimeSpan.FromMilliseconds(300),
                BeginTime = TimeSpan.FromMilliseconds(200),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut }
            };
            Storyboard.SetTargetProperty(heightAnimation, new PropertyPath("Height"));
            Storyboard.SetTarget(heightAnimation, PageWrapper);
            storyboard.Children.Add(heightAnimation);

            // Анимация Margin PageWrapper
            ThicknessAnimation marginAnimation = new ThicknessAnimation
            {
                From = new Thickness(10, 0, 10, 0),
                To = new Thickness(250, 0, 250, 0),
                Duration = TimeSpan.FromMilliseconds(300),
                BeginTime = TimeSpan.FromMilliseconds(500),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut }
            };
            Storyboard.SetTargetProperty(marginAnimation, new PropertyPath("Margin"));
            Storyboard.SetTarget(marginAnimation, PageWrapper);
            storyboard.Children.Add(marginAnimation);

            // Анимация высоты PageWrapper до конца
            DoubleAnimation heightAnimation2 = new DoubleAnimation
            {
                From = 70,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(200),
                BeginTime = TimeSpan.FromMilliseconds(800),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseIn }
            };
            Storyboard.SetTargetProperty(heightAnimation2, new PropertyPath("Height"));
            Storyboard.SetTarget(heightAnimation2, PageWrapper);
            storyboard.Children.Add(heightAnimation2);

            // После завершения анимации — очищаем страницу
            storyboard.Completed += (_, _) =>
            {
                // Completed fires after the last animation ends at 1000 ms. Clearing Content
                // unloads the page, which also raises Unloaded and stops the timer.
                _parentFrame.Content = null; // Закрываем страницу только после анимации
            };

            // Запускаем анимацию закрытия
            storyboard.Begin();
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so Escape is seen here before focused child controls can handle
        /// it.
        /// </summary>
        private void HandleEscKey(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Закрываем страницу при нажатии клавиши Esc
                CloseWithAnimation();
            }
        }
    }
}
