using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    /// <summary>
    /// Draws the profile handles over the alarm graph: time runs left to right over the window,
    /// values bottom to top over RangeMin..RangeMax.
    /// </summary>
    public class AlarmProfileGraphOverlay : FrameworkElement
    {
        private VisualCollection m_Handles;

        public AlarmProfileGraphOverlay()
        {
            m_Handles = new VisualCollection(this);
            RangeMin = 0;
            RangeMax = 100;
            WindowStart = DateTime.Today;
            WindowEnd = WindowStart.AddDays(1);
        }

        public double RangeMin { get; set; }
        public double RangeMax { get; set; }
        public DateTime WindowStart { get; set; }
        public DateTime WindowEnd { get; set; }

        /// <summary>The handles drawn, in time order.</summary>
        public IEnumerable<ProfileHandle> Handles
        {
            get { foreach (ProfileHandle handle in m_Handles) yield return handle; }
        }

        /// <summary>Adds a handle and redraws when it changes.</summary>
        public void AddHandle(ProfileHandle handle)
        {
            m_Handles.Add(handle);
            handle.NeedsRedraw += delegate { InvalidateVisual(); };
            InvalidateVisual();
        }

        /// <summary>Where a handle sits on the overlay, in its own pixels.</summary>
        public Point GetHandlePosition(ProfileHandle handle)
        {
            double span = (WindowEnd - WindowStart).Ticks;
            double x = span > 0 ? (handle.Time - WindowStart).Ticks / span * ActualWidth : 0;
            double range = RangeMax - RangeMin;
            double y = range > 0 ? ActualHeight - (handle.Value - RangeMin) / range * ActualHeight : ActualHeight;
            return new Point(x, y);
        }

        /// <summary>Decimals worth showing for the range: none from 100 up, one from 10, else two.</summary>
        public int GetRequiredDecimals()
        {
            double range = Math.Abs(RangeMax - RangeMin);
            return range >= 100 ? 0 : range >= 10 ? 1 : 2;
        }

        protected override int VisualChildrenCount
        {
            get { return m_Handles.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_Handles[index];
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Pen pen = new Pen(Brushes.Black, 1);
            foreach (ProfileHandle handle in Handles)
            {
                if (handle.IsEnabled)
                    drawingContext.DrawEllipse(handle.Type == HandleType.Profile ? Brushes.Blue : Brushes.Orange, pen, GetHandlePosition(handle), 4, 4);
            }
        }
    }
}
