// Замена библиотеки ConfettiEffect, которую NuGet не раздаёт: цветные кусочки падают по Canvas
// на анимациях WPF и появляются, пока Canvas на экране.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace ConfettiEffect
{
    public class ConfettiEffect
    {
        private static readonly Random Random = new Random();
        private static readonly Color[] PieceColors =
        {
            Colors.Gold, Colors.OrangeRed, Colors.DeepSkyBlue, Colors.LimeGreen, Colors.HotPink, Colors.MediumPurple
        };
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(120) };

        /// <summary>
        /// May be called before the canvas has a size: the pieces start once it has loaded and
        /// stop when it unloads with its window.
        /// </summary>
        public void StartConfettiEffect(Canvas canvas)
        {
            _timer.Tick += (s, e) => AddPiece(canvas);
            canvas.Unloaded += (s, e) => _timer.Stop();
            if (canvas.IsLoaded)
                _timer.Start();
            else
                canvas.Loaded += (s, e) => _timer.Start();
        }

        private static void AddPiece(Canvas canvas)
        {
            var rotation = new RotateTransform(Random.Next(360));
            var piece = new Rectangle
            {
                Width = 6 + Random.Next(6),
                Height = 10 + Random.Next(8),
                Fill = new SolidColorBrush(PieceColors[Random.Next(PieceColors.Length)]),
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = rotation,
                IsHitTestVisible = false
            };
            Canvas.SetLeft(piece, Random.NextDouble() * canvas.ActualWidth);
            Canvas.SetTop(piece, -20);
            canvas.Children.Add(piece);

            var duration = TimeSpan.FromSeconds(2.5 + Random.NextDouble() * 2.5);
            var fall = new DoubleAnimation(-20, canvas.ActualHeight + 20, duration);
            fall.Completed += (s, e) => canvas.Children.Remove(piece);
            piece.BeginAnimation(Canvas.TopProperty, fall);
            rotation.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(rotation.Angle, rotation.Angle + 360 + Random.Next(360), duration));
        }
    }
}
