/*
 * Draws a read-only value label just above the highlighted alarm profile handle. ShowTooltip and
 * HideTooltip only store or clear the handle and request a redraw; all the work happens in
 * OnRender. The label shows the disabled text when the handle is not enabled, and otherwise the
 * handle's value rounded to the number of decimals the overlay reports. The text sits on a white
 * rounded rectangle with a black outline, snapped to whole pixels.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    internal class AlarmProfileTooltipAdorner : BaseAlarmProfileTooltipAdorner
    {
        #region Fields
        private AlarmProfileGraphOverlay m_Overlay;
        private ProfileHandle m_Handle;
        #endregion Fields

        #region Constructors
        public AlarmProfileTooltipAdorner(AlarmProfileGraphOverlay overlay)
            : base(overlay)
        {
            m_Overlay = overlay;
        }
        #endregion Constructors

        #region Methods
        public override void ShowTooltip(ProfileHandle handle)
        {
            m_Handle = handle;
            InvalidateVisual();
        }

        public override void HideTooltip()
        {
            m_Handle = null;
            InvalidateVisual();
        }

        private void DrawTooltip(DrawingContext drawingContext)
        {
            if (m_Handle != null)
            {
                // Pixel compensation for Line thickness
                double thickness = 2;

                // Draw the Line in a 1 thickness. So Outline the Line so it takes the position AND the regular pixel too.
                // This results in 1 crisp and clean line.

                #region Create Text
                string text = string.Empty;
                // For a disabled handle the value is never read. For an enabled one, a Value of
                // 12.3456 with 2 required decimals becomes 12.35, formatted with the current
                // culture.
                if (!m_Handle.IsEnabled)
                    text = Properties.Resources.String_AlarmProfile_Disabled;
                else
                    text = Math.Round((double)m_Handle.Value, m_Overlay.GetRequiredDecimals()).ToString();

                FormattedText handleValue = new FormattedText(
                    string.Format("{0}", text),
                    CultureInfo.CurrentUICulture,
                    FlowDirection.LeftToRight,
                    new Typeface("Arial"),
                    10,
                    Brushes.Black
                );
                #endregion Create Text

                Point position = m_Overlay.GetHandlePosition(m_Handle);

                // The text's top-left corner is placed so its bottom edge sits 5 pixels above the
                // handle. Ceiling keeps the corner on whole pixels.
                Point text_position = new Point(
                    Math.Ceiling(position.X),
                    Math.Ceiling(position.Y - handleValue.Height - 5));


                #region Background Rectangle
                // The rectangle is built at the origin because the drawing below is translated to
                // text_position. With a 23.4×11.5 text it starts as 24×12, and after Inflate it
                // becomes (-2, -2, 28, 16).
                Rect _BackgroundRect = new Rect(new Point(), new Size(Math.Ceiling(handleValue.Width), Math.Ceiling(handleValue.Height)));
                _BackgroundRect.Inflate(thickness, thickness);
                #endregion Background Rectangle


                drawingContext.PushTransform(new TranslateTransform(text_position.X, text_position.Y));
                // Guidelines at each edge plus 0.5 pixel align the 1-pixel pen with device pixels,
                // so the outline is not blurred across two pixels.
                drawingContext.PushGuidelineSet(new GuidelineSet(new double[] { _BackgroundRect.Top + 0.5, _BackgroundRect.Bottom + 0.5 }, new double[] { _BackgroundRect.Left + 0.5, _BackgroundRect.Right + 0.5 }));
                drawingContext.DrawRoundedRectangle(Brushes.White, new Pen(Brushes.Black, 1), _BackgroundRect, 3, 3);
                // Text is drawn at the origin of the translated space, inside the padded
                // rectangle.
                drawingContext.DrawText(handleValue, new Point());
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
    }
}
