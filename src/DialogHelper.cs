/*
 * Opens a CustomDialog modally over an owner window with a pop-in scale animation and returns the
 * button the user chose. The dialog's texts are set through an object initializer. A Loaded
 * handler then scales the dialog from 0 past 1.1 and back to 1.0, and the call blocks until the
 * dialog closes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace BrasaRio
{
    public static class DialogHelper
    {
        /// <summary>
        /// When browseText is null or empty, the BrowseText setter collapses the browse button,
        /// leaving a two-button dialog. The result is No when the dialog is closed through its
        /// header button.
        /// </summary>
        public static CustomDialog.DialogChoice ShowCustomDialog(Window owner, string text, string yesText, string noText, string browseText = null)
        {
            var dlg = new CustomDialog
            {
                Owner = owner,
                DialogText = text,
                YesText = yesText,
                NoText = noText,
                BrowseText = browseText
            };

            // This handler is added after the one the CustomDialog constructor subscribes, so it
            // runs second on Loaded.
            dlg.Loaded += (s, e) =>
            {
                var scale = new ScaleTransform(1, 1);
                // Setting the transform origin to the centre makes the dialog grow outward from
                // its middle rather than from its top-left corner.
                dlg.RenderTransformOrigin = new Point(0.5, 0.5);
                dlg.RenderTransform = scale;

                double scaleStart = 0;
                double bounceTarget = 1.1;
                double final = 1.0;

                var scaleAnimX_Up = new DoubleAnimation
                {
                    From = scaleStart,
                    To = bounceTarget,
                    Duration = TimeSpan.FromMilliseconds(180),
                    EasingFunction = new SineEase
                    {
                        EasingMode = EasingMode.EaseOut
                    }
                };

                // This step starts at 180 ms, when the first one ends, and eases 1.1 back to 1.0
                // by 280 ms, which gives a brief overshoot.
                var scaleAnimX_Down = new DoubleAnimation
                {
                    From = bounceTarget,
                    To = final,
                    Duration = TimeSpan.FromMilliseconds(100),
                    BeginTime = TimeSpan.FromMilliseconds(180),
                    EasingFunction = new SineEase
                    {
                        EasingMode = EasingMode.EaseInOut
                    }
                };

                var storyboard = new Storyboard();

                Storyboard.SetTarget(scaleAnimX_Up, scale);
                Storyboard.SetTarget(scaleAnimX_Down, scale);

                Storyboard.SetTargetProperty(scaleAnimX_Up, new PropertyPath(ScaleTransform.ScaleXProperty));
                Storyboard.SetTargetProperty(scaleAnimX_Down, new PropertyPath(ScaleTransform.ScaleXProperty));

                storyboard.Children.Add(scaleAnimX_Up);
                storyboard.Children.Add(scaleAnimX_Down);

                // The Y animations are clones of the X ones, so both axes share the same values,
                // timing and easing, and the dialog scales evenly.
                var scaleAnimY_Up = scaleAnimX_Up.Clone();
                var scaleAnimY_Down = scaleAnimX_Down.Clone();

                Storyboard.SetTarget(scaleAnimY_Up, scale);
                Storyboard.SetTarget(scaleAnimY_Down, scale);

                Storyboard.SetTargetProperty(scaleAnimY_Up, new PropertyPath(ScaleTransform.ScaleYProperty));
                Storyboard.SetTargetProperty(scaleAnimY_Down, new PropertyPath(ScaleTransform.ScaleYProperty));

                storyboard.Children.Add(scaleAnimY_Up);
                storyboard.Children.Add(scaleAnimY_Down);

                // The targets are set as objects rather than names, so the storyboard needs no
                // name scope.
                storyboard.Begin();
            };

            // ShowDialog blocks until a button or the close button closes the dialog; Result is
            // read only after that.
            dlg.ShowDialog();
            return dlg.Result;
        }
    }

}
