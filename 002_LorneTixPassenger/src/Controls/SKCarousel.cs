/*
 * Draws a horizontal row of bitmaps on a SkiaSharp canvas. Each bitmap is scaled by a Gaussian of
 * its distance from the canvas center, so the middle image is largest, and the user can drag the
 * row by touch. Setting ImgSources rebuilds the entry list and requests a layout pass. On the next
 * paint each entry is placed in a slot half a canvas width apart, and the shared offset _x is set
 * to center SelectedIndex. Touch moves shift _x within clamped bounds and advance SelectedIndex as
 * neighbours near the center. Release animates _x back to the selected slot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;


namespace LorneTix.Passenger.Controls
{
    // no support for infinite scrolling
    public class SKCarousel : SKCanvasView
    {
        private float _t = 0.5f;
        /// <summary>
        /// Read by Animate to turn elapsed time into a 0-1 progress value within each cycleTime
        /// period.
        /// </summary>
        private readonly Stopwatch _stopwatch = new Stopwatch();
        private float _scale;
        /// <summary>
        /// Set to true only around the SelectedIndex writes that OnTouch makes during a drag, so
        /// the property-changed callback can tell them apart from outside changes.
        /// </summary>
        private bool _internalChange;

        // this keeps all the loaded images
        private readonly List<Entry> _entries = new List<Entry>();

        // this keeps the touches (multitouch)
        readonly Dictionary<long, SKPoint> _touchDictionary = new Dictionary<long, SKPoint>();


        // this property does the update in the Carousel
        // once the user changes it it redraws the whole control
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SKCarousel), 0, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var view = (SKCarousel)bindable;

                // hack to prevent some loop to the update
                if (view._internalChange)
                    return;

                // This step is skipped for drag-driven changes. Invalidate would raise the layout
                // flag, and the next paint would recompute _x from the index, snapping the row
                // away from the finger mid-drag.
                view.Invalidate();
            });

        /// <summary>
        /// Once Animate sets this to true, nothing in the shown code resets it.
        /// </summary>
        private bool done = false;
        private const double cycleTime = 1000;
        /// <summary>
        /// Horizontal scroll offset added to every entry's slot center when drawing; a drag move
        /// clamps it to the range [-_maxX, 0].
        /// </summary>
        private float _x;
        /// <summary>
        /// Vertical offset added to the top and bottom of every drawn rectangle.
        /// </summary>
        private float _y;
        /// <summary>
        /// Largest leftward scroll. With n entries and half-width c it equals (n-1)*c, which puts
        /// the last slot at the canvas center.
        /// </summary>
        private float _maxX;
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { this.SetValue(SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Layout flag: raised by Invalidate and consumed by the next OnPaintSurface, which
        /// recomputes the slots and _x.
        /// </summary>
        private bool _invalidate = false;

        public static readonly BindableProperty ImgSourcesProperty =
            BindableProperty.Create(nameof(ImgSources), typeof(SKBitmapImageSource[]), typeof(SKCarousel), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
            {
                var source = newValue as SKBitmapImageSource[];

                // A null value, or one that is not this array type, leaves the current entries and
                // drawing untouched.
                if (source == null)
                    return;

                var view = (SKCarousel)bindable;

                view._entries.Clear();

                // Each entry keeps the bitmap from the time of assignment; Width and Height are
                // read from that bitmap.
                view._entries.AddRange(source.Select((item) => new Entry
                {
                    ImageSource = item,
                    Bitmap = item.Bitmap
                }));

                view.Invalidate();
            });

        public SKBitmapImageSource[] ImgSources
        {
            get { return (SKBitmapImageSource[])GetValue(ImgSourcesProperty); }
            set { SetValue(ImgSourcesProperty, value); }
        }


        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // A new size changes the canvas half-width that slot spacing and centering depend on,
            // so the layout has to be redone.
            Invalidate();
        }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs args)
        {
            base.OnPaintSurface(args);

            // get some info
            var info = args.Info;
            var canvas = args.Surface.Canvas;
            var centerX = 0.5f * info.Width;
            var centerY = 0.5f * info.Height;

            canvas.Clear();

            if (_invalidate)
            {
                // Slot i gets center (i+1)*centerX. Left and Right straddle it by half the bitmap
                // width, so their midpoint is the slot center whatever the bitmap size.
                var left = centerX;
                _maxX = -centerX;
                foreach (var entry in _entries)
                {
                    var width = entry.Width * 0.5f;
                    entry.Left = left - width;
                    entry.Right = left + width;

                    // next
                    left += centerX;
                    _maxX += centerX;
                }

                // Example: width 400 gives centerX 200. Three entries get centers 200, 400 and
                // 600, and _maxX is 400. Index 2 gives _x = 200 - 600 = -400. Index 0, or any
                // out-of-range index, gives 0, which also centers the first slot.
                _x = SelectedIndex <= 0 || SelectedIndex >= _entries.Count
                    ? 0
                    : centerX - (_entries[SelectedIndex].Left + _entries[SelectedIndex].Right) * 0.5f;

                _invalidate = false;
            }

            // draw the images
            // using a statistical gaussian shape
            foreach (var item in _entries)
            {
                var center = _x + (item.Left + item.Right) * 0.5f;
                // The scale ranges from 1.0 at the canvas center down toward 0.4 far away. At 180
                // px off center it is about 0.6*e^-0.5 + 0.4 ≈ 0.76.
                var scale = GetGaussianScale(center, centerX, 0.4f, 0.6f, 180);
                var width = item.Width * scale;
                var height = item.Height * scale;
                var left = center - width * 0.5f;
                var right = center + width * 0.5f;
                // Each rectangle is centered vertically and drawn at the scaled size, so entries
                // nearer the center appear larger.
                var rect = new SKRect(left, _y + (centerY - height * 0.5f), right, _y + (centerY + height * 0.5f));
                canvas.DrawBitmap(item.Bitmap, rect);
            }
        }

        protected override void OnTouch(SKTouchEventArgs args)
        {
            if (_entries.Count == 0)
            {
                // With nothing to scroll, the touch is consumed and no touch point is recorded.
                args.Handled = true;
                return;
            }

            var point = args.Location;
            switch (args.ActionType)
            {
                case SKTouchAction.Pressed:
                    // The last known point is kept per touch id, so each finger's movement is
                    // measured from its own previous position.
                    if (!_touchDictionary.ContainsKey(args.Id))
                    {
                        _touchDictionary.Add(args.Id, point);
                    }
                    else
                    {
                        _touchDictionary[args.Id] = point;
                    }

                    args.Handled = true;
                    break;
                case SKTouchAction.Moved:
                    // see if the item is in collection
                    if (_touchDictionary.ContainsKey(args.Id))
                    {
                        // get the diff
                        var previousPoint = _touchDictionary[args.Id];
                        // Only horizontal movement scrolls the row; with several fingers down,
                        // each one's movement adds to _x.
                        var diff = point.X - previousPoint.X;
                        _x += diff;

                        // Clamping stops the first slot from moving right of center and the last
                        // from moving left of center.
                        if (_x > 0)
                        {
                            _x = 0;
                        }

                        if (_x < -_maxX)
                        {
                            _x = -_maxX;
                        }

                        // update the selected index
                        var targetIndex = SelectedIndex;
                        // A rightward drag tests the previous entry. A leftward drag, or zero
                        // movement, tests the next one.
                        if (diff > 0)
                        {
                            if (--targetIndex >= 0 && targetIndex < _entries.Count)
                            {
                                var entry = _entries[targetIndex];
                                var center = _x + (entry.Left + entry.Right) * 0.5f;
                                var gaussian = GetGaussianScale(center, CanvasSize.Width * 0.5f, 0.4f, 0.6f, 180);
                                // A scale above 0.42 means the neighbour's center is within
                                // roughly 470 px of the canvas center, since 0.6*e^(-d²/64800)
                                // must exceed 0.02.
                                if (gaussian > 0.42f)
                                {
                                    _internalChange = true;
                                    SelectedIndex = targetIndex;
                                    _internalChange = false;
                                }
                            }
                        }
                        else
                        {
                            if (++targetIndex < _entries.Count)
                            {
                                var entry = _entries[targetIndex];
                                var center = _x + (entry.Left + entry.Right) * 0.5f;
                                var gaussian = GetGaussianScale(center, CanvasSize.Width * 0.5f, 0.4f, 0.6f, 180);

                                if (gaussian > 0.42f)
                                {
                                    _internalChange = true;
                                    SelectedIndex = targetIndex;
                                    _internalChange = false;
                                }
                            }
                        }

                        // update our collection
                        _touchDictionary[args.Id] = point;

                        // refresh the surface
                        InvalidateSurface();

                        args.Handled = true;
                    }

                    break;
                case SKTouchAction.Released:
                case SKTouchAction.Cancelled:
                    // remove the id from the dictionary
                    if (_touchDictionary.ContainsKey(args.Id))
                    {
                        _touchDictionary.Remove(args.Id);
                    }

                    // On release the row animates over 250 ms, with updates every 33 ms, from the
                    // current _x to the offset that centers the selected slot.
                    if (_entries != null && _entries.Count > 0 && SelectedIndex >= 0 && SelectedIndex < _entries.Count)
                    {
                        // Midpoint of the selected slot in layout coordinates, before _x is
                        // applied.
                        var x = (_entries[SelectedIndex].Left + _entries[SelectedIndex].Right) * 0.5f;
                        var animation = new Animation(
                            v =>
                            {
                                _x = (float)v;
                                InvalidateSurface();
                            },
                            _x,
                            CanvasSize.Width * 0.5f - x);

                        // this push us the animation to center
                        animation.Commit(this, "anim", 33, 250, Easing.Linear, null, null);
                    }

                    args.Handled = true;
                    break;
            }
        }

        private void Invalidate()
        {
            // With no entries there is nothing to lay out, but a repaint clears what was shown.
            if (_entries.Count == 0)
            {
                // With no entries there is no layout to compute. The layout flag stays down and
                // only the clear happens.
                InvalidateSurface();
                return;
            }

            _invalidate = true;

            InvalidateSurface();
        }

        #region Gaussian shape

        // this is the shape function
        // it will scale the image based on distance from center
        // we can make some tweakings - min scale or other hues
        private float GetGaussianScale(float centerX, float recyclerCenterX, float minScaleOffset = 1f, float scaleFactor = 1f, float spreadFactor = 150)
        {
            // The denominator 2*spread² is the usual Gaussian term, giving 64800 for the spread of
            // 180 used here.
            var variance = 2 * Math.Pow(spreadFactor, 2);
            // The result is e^(-d²/variance) scaled into [minScaleOffset, minScaleOffset +
            // scaleFactor]. With 0.4 and 0.6 that range is 0.4 to 1.0.
            return (float)Math.Pow(Math.E, -Math.Pow(centerX - recyclerCenterX, 2) / variance) * scaleFactor + minScaleOffset;
        }

        private int GetPreviousIndex()
        {
            // Moving back from index 0 wraps around to the last index of ImgSources.
            var prev = SelectedIndex - 1;
            if (prev < 0)
            {
                prev = ImgSources.Length - 1;
            }

            return prev;
        }

        private int GetNextIndex()
        {
            // Moving forward past the last index of ImgSources wraps around to 0.
            var next = SelectedIndex + 1;
            if (next >= ImgSources.Length)
            {
                next = 0;
            }

            return next;
        }

        private bool Animate(float sign, float stop)
        {
            // get the progress 0-1
            var progress = (float)(_stopwatch.Elapsed.TotalMilliseconds % cycleTime / cycleTime);
            // _x moves by at most one unit per call, in the direction of sign.
            _x += sign * progress;
            // Stopping needs _x to land within float.Epsilon of stop. When it does, _x is set
            // exactly to stop and done is raised.
            if (Math.Abs(stop - _x) <= float.Epsilon)
            {
                done = true;
                _x = stop;
            }

            InvalidateSurface();
            // stop the stopwatch
            if (done)
            {
                _stopwatch.Stop();
            }

            // if done, return false to stop the Xamarin.Forms from checking
            return !done;
        }

        #endregion

        /// <summary>
        /// Per-image layout record. Left and Right hold slot bounds in unscrolled layout
        /// coordinates, which OnPaintSurface fills in during a layout pass.
        /// </summary>
        private class Entry
        {
            public float Left { get; set; }
            public float Right { get; set; }
            /// <summary>
            /// Width and Height always reflect the bitmap's natural pixel size; the scale is
            /// applied only when drawing.
            /// </summary>
            public float Width => Bitmap.Width;
            public float Y { get; set; }
            public float Height => Bitmap.Height;
            public SKBitmap Bitmap { get; set; }
            public SKBitmapImageSource ImageSource { get; set; }

        }
    }
}
