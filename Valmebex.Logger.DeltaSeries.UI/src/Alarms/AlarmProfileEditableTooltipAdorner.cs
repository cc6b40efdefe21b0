/*
 * Shows an editable numeric picker beside the highlighted alarm profile handle, drawn over the
 * graph overlay. The picker is bound two-way to the handle's Value, MinValue and MaxValue, so a
 * change in the picker is written straight back to the handle, within the handle's own limits.
 * ShowTooltip stores the handle and rebinds the picker. OnRender then draws a yellow outlined box
 * at the handle's position, and ArrangeOverride places the picker panel just to the right of the
 * handle. With no handle set, nothing is drawn and the panel is arranged at zero size.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;
using Valmebex.UILibrary.Wpf;
using System.Windows.Controls;
using System.Windows.Data;

namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    internal class AlarmProfileEditableTooltipAdorner : BaseAlarmProfileTooltipAdorner
    {
        #region Fields
        private AlarmProfileGraphOverlay m_Overlay;
        private ProfileHandle m_Handle;
        /// <summary>
        /// Fixed at 60 pixels wide in the constructor; the panel's size, and so the yellow box,
        /// follows from it.
        /// </summary>
        private NumericUpDown m_ValuePicker = new NumericUpDown();
        private Panel m_Panel = new StackPanel();
        #endregion Fields

        #region Constructors
        public AlarmProfileEditableTooltipAdorner(AlarmProfileGraphOverlay overlay)
            : base(overlay)
        {
            m_ValuePicker.Width = 60;
            m_Panel.Children.Add(m_ValuePicker);
            // The panel is a visual child only because of this call, together with
            // VisualChildrenCount returning 1 and GetVisualChild returning the panel. WPF uses
            // these to render the picker inside the adorner and to deliver input to it.
            AddVisualChild(m_Panel);
            m_Overlay = overlay;
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Creates new bindings on every call, so showing another handle moves the picker's source
        /// to that handle without reusing the earlier binding objects.
        /// </summary>
        private void SetValueBinding(ProfileHandle handle)
        {
            Binding valueBinding = new Binding("Value");
            valueBinding.Source = handle;
            valueBinding.Mode = BindingMode.TwoWay;

            Binding minValueBinding = new Binding("MinValue");
            minValueBinding.Source = handle;
            minValueBinding.Mode = BindingMode.TwoWay;

            Binding maxValueBinding = new Binding("MaxValue");
            maxValueBinding.Source = handle;
            maxValueBinding.Mode = BindingMode.TwoWay;

            m_ValuePicker.SetBinding(NumericUpDown.ValueProperty, valueBinding);
            m_ValuePicker.SetBinding(NumericUpDown.MaximumProperty, maxValueBinding);
            m_ValuePicker.SetBinding(NumericUpDown.MinimumProperty, minValueBinding);
        }

        public override void ShowTooltip(ProfileHandle highlightedHandle)
        {
            m_Handle = highlightedHandle;
            SetValueBinding(m_Handle);
            // InvalidateVisual asks for a new arrange and render pass, so the panel moves and the
            // box is redrawn at the new handle.
            InvalidateVisual();
        }

        public override void HideTooltip()
        {
            m_Handle = null;
            // Only the Value binding is cleared here; the minimum and maximum bindings stay until
            // the next ShowTooltip replaces them.
            BindingOperations.ClearBinding(m_ValuePicker, NumericUpDown.ValueProperty);
            InvalidateVisual();
        }

        private void DrawTooltip(DrawingContext drawingContext)
        {
            if (m_Handle != null)
            {
                Point position = m_Overlay.GetHandlePosition(m_Handle);

                PathFigure geomOne = new PathFigure();
                geomOne.IsClosed = true;
                // The box spans from 5 to ActualWidth+3 across and ±ActualHeight/2 up and down
                // from the handle. With a 60×24 panel it covers 5..63 by -12..12, and the panel
                // from ArrangeOverride covers 10..70 by -12..12.
                geomOne.Segments.Add(new PolyLineSegment(new List<Point>
                    {
                        new Point(5, m_Panel.ActualHeight / 2),
                        new Point(m_Panel.ActualWidth+3,m_Panel.ActualHeight/2),
                        new Point(m_Panel.ActualWidth+3,-m_Panel.ActualHeight/2),
                        new Point(5,-m_Panel.ActualHeight/2)
                    }, true));

                drawingContext.PushTransform(new TranslateTransform(position.X, position.Y));
                drawingContext.DrawGeometry(Brushes.Yellow,
                    new Pen(Brushes.Black,1), 
                    new PathGeometry(new[] { geomOne }));
                drawingContext.Pop();
            }
        }
        #endregion Methods

        #region Overrides
        protected override void OnRender(DrawingContext drawingContext)
        {
            DrawTooltip(drawingContext);
        }
        #endregion Overrides

        #region Overrides
        protected override Visual GetVisualChild(int index)
        {
            return m_Panel;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (m_Handle != null)
            {
                Point position = m_Overlay.GetHandlePosition(m_Handle);
                // Centres the panel vertically on the handle and shifts it 10 pixels right. A
                // handle at (100, 50) with a 24-high panel gives a rectangle starting at (110,
                // 38).
                position.Y -= m_Panel.ActualHeight / 2;
                position.X += 10;
                m_Panel.Arrange(new Rect(position, new Size(m_Panel.ActualWidth, m_Panel.ActualHeight)));
            }
            else
                m_Panel.Arrange(new Rect(new Point(), new Size(0, 0)));

            return base.ArrangeOverride(finalSize);
        }
        #endregion Overrides
    }
}
