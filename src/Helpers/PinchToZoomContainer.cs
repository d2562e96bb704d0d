/*
 * Wraps one view so the user can zoom it with a pinch and move it with a pan, on Android only. The
 * pinch handler scales Content from its top-left anchor and shifts it so the pinch point stays
 * put. The pan handler moves zoomed content within bounds taken from the size recorded in
 * OnSizeAllocated. Both handlers save the final translation into _xOffset and _yOffset when a
 * gesture completes, so the next pinch or pan continues from there. Panning has no effect until
 * the content has been zoomed.
 */
using System;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace LoneWolf.Droid.Helpers
{
    public class PinchToZoomContainer : ContentView
    {
        /// <summary>
        /// Translation saved when the last gesture completed; each new gesture is computed relative
        /// to these values.
        /// </summary>
        private double _xOffset;
        private double _yOffset;

        /// <summary>
        /// Last allocated size of the container, used by the pan handler as the visible area.
        /// </summary>
        private double _width;
        private double _height;

        protected override void OnSizeAllocated(double width, double height)
        {
            this._width = width;
            this._height = height;

            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// _currentScale accumulates across pinch updates, while _startScale holds Content.Scale
        /// from the moment the current pinch began.
        /// </summary>
        private double _currentScale = 1.0;
        private double _startScale = 1.0;
        public PinchToZoomContainer()
        {
            // No gesture recognizers are attached on other platforms.
            if (Device.RuntimePlatform == Device.Android)
            {
                var sdkParsed = int.TryParse(CrossDeviceInfo.Current.Version, out int sdkInt);
                // Pinch is enabled for an OS version of at least 4.4, or when Version parses as an
                // integer of 9 or more. For example, 5.0 passes the first test, while 4.3 fails
                // it.
                var androidFormsSupportsPinchGesture =
                    (CrossDeviceInfo.Current.VersionNumber.Major >= 4 &&
                     (CrossDeviceInfo.Current.VersionNumber.Major != 4 || CrossDeviceInfo.Current.VersionNumber.Minor >= 4)) ||
                    (sdkParsed && sdkInt >= 9);

                if (androidFormsSupportsPinchGesture)
                {
                    var pinchGesture = new PinchGestureRecognizer();
                    pinchGesture.PinchUpdated += OnPinchUpdated;
                    GestureRecognizers.Add(pinchGesture);
                }
                // Pan is attached even when pinch is not, but it stays inert because the scale
                // never leaves 1.
                var panGesture = new PanGestureRecognizer();
                panGesture.PanUpdated += OnPanUpdated;
                GestureRecognizers.Add(panGesture);
            }
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                //Store the current scale
                _startScale = Content.Scale;
                // A top-left anchor makes scaling grow the content right and down, which the
                // translation math below assumes.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                //Calculate the new scale
                _currentScale += (e.Scale - 1) * _startScale;
                // With _startScale 2 and e.Scale 1.1, the scale grows by 0.2 on this update. The
                // floor of 1 prevents zooming out below the original size.
                _currentScale = Math.Max(1, _currentScale);

                // originX and originY turn the pinch point into a fraction of the content at its
                // start scale, corrected for where the content currently sits.
                double renderedX = Content.X + _xOffset;
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * _startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                double renderedY = Content.Y + _yOffset;
                double deltaY = renderedY / Height;
                double deltaHeigt = Height / (Content.Height * _startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeigt;

                // The offset moves back by the distance the pinch point drifted as the scale went
                // from _startScale to _currentScale.
                double targetX = _xOffset - (originX * Content.Width) * (_currentScale - _startScale);
                double targetY = _yOffset - (originY * Content.Height) * (_currentScale - _startScale);

                // The translation is kept between minus the extra scaled size and 0, so no gap
                // opens at the top or left edge. For example, content 300 wide at scale 2 allows
                // TranslationX from -300 to 0.
                Content.TranslationX = targetX.Clamp(-Content.Width * (_currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (_currentScale - 1), 0);

                Content.Scale = _currentScale;
            }
            if (e.Status == GestureStatus.Completed)
            {
                //Store the translation delta's of the wrapped user control
                _xOffset = Content.TranslationX;
                _yOffset = Content.TranslationY;
            }
        }

        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // The exact comparison with 1 works because the pinch handler never sets a scale below
            // 1.
            if (Content.Scale == 1)
            {
                return;
            }

            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // The total drag since the pan began is multiplied by the container's own
                    // Scale, not Content.Scale, and added to the saved offset.
                    var newX_touch = e.TotalX * Scale + _xOffset;
                    var newY_touch = e.TotalY * Scale + _yOffset;

                    var imageWidth = Content.Width * Content.Scale;
                    var imageHeight = Content.Height * Content.Scale;

                    var widthIsBiggerThanScreen = imageWidth > _width;
                    var heightIsBiggerThanScreen = imageHeight > _height;

                    if (widthIsBiggerThanScreen)
                    {
                        // With _width 400 and imageWidth 800, minX is -600 and maxX is 200, so the
                        // translation may range from -600 to 200.
                        var minX = (imageWidth - _width / 2) * -1;
                        var maxX = Math.Min(_width / 2, imageWidth / 2);

                        if (newX_touch < minX)
                        {
                            newX_touch = minX;
                        }
                        if (newX_touch > maxX)
                        {
                            newX_touch = maxX;
                        }
                    }
                    else
                    {
                        // When the scaled content fits inside the container on this axis, it is
                        // snapped back to 0.
                        newX_touch = 0;
                    }

                    if (heightIsBiggerThanScreen)
                    {
                        var minY = (imageHeight - _height / 2) * -1;
                        var maxY = Math.Min(_height / 2, imageHeight / 2);

                        if (newY_touch < minY)
                        {
                            newY_touch = minY;
                        }
                        if (newY_touch > maxY)
                        {
                            newY_touch = maxY;
                        }
                    }
                    else
                    {
                        newY_touch = 0;
                    }

                    //Apply translation based on the change in origin.
                    Content.TranslationX = newX_touch;
                    Content.TranslationY = newY_touch;
                    break;

                // The offset is saved so the next pinch or pan starts from where this pan ended.
                case GestureStatus.Completed:
                    {
                        _xOffset = Content.TranslationX;
                        _yOffset = Content.TranslationY;
                        break;
                    }
            }
        }
    }
}
