namespace DalleRex.Graph
{
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A read-only text column that paints each row in its trace color.
	/// </summary>
	public class DataGridColorTextColumn : DataGridTextBoxColumn
	{
		#region Private Data Members

        /// <summary>
        /// The delegate that supplies the color of a row.
        /// </summary>
        private delGetRowColor m_GetRowColor;
        /// <summary>
        /// The indicator of whether to show square colored blocks in the data grid or not.
        /// </summary>
        private bool m_blnshowColorBlock;

		#endregion

		#region Constructors and Finalizers
        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="getRowColor">The delegate method to get the row color.</param>
        /// <param name="a_blnshowColorBlock">Whether to show a colored block in each cell.</param>
        public DataGridColorTextColumn(delGetRowColor getRowColor, bool a_blnshowColorBlock)
        {
            // The delegate is called on every paint, so it must be set before the column is shown.
            this.m_GetRowColor = getRowColor;
            this.m_blnshowColorBlock = a_blnshowColorBlock;
            // A user won't be going in here and editing any of the cells in the DataGrid.
            this.ReadOnly = true;
        }

		#endregion

		#region Protected Methods

        /// <summary>
        /// Don't allow the user to edit the values in the column.
        /// </summary>
        /// <param name="source">The currency manager.</param>
        /// <param name="rowNum">What row the edit is being made in.</param>
        /// <param name="bounds">What the bounds of the area being edited.</param>
        /// <param name="readOnly">Is it a readonly edit.</param>
        /// <param name="instantText">The text.</param>
        /// <param name="cellIsVisible">Is the cell visible.</param>
        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible)
        {
            // Ignore all calls to edit the cell's contents.
        }
        
        /// <summary>
        /// Darken the color provided to the percent given.
        /// </summary>
        /// <param name="a_clrOriginal">The color to darken.</param>
        /// <param name="a_intpercent">The percentage to darken the color.</param>
        /// <returns>The darkened color results.</returns>
        private Color Darken (Color a_clrOriginal, int a_intpercent)
        {
            // Get the original components
            int r = a_clrOriginal.R;
            int g = a_clrOriginal.G;
            int b = a_clrOriginal.B;
            
            // Darken them to the percent given.
            r -= a_clrOriginal.R * a_intpercent / 100;
            // Subtracting a percentage of each channel keeps it within 0 to 255 for any percent
            // from 0 to 100; other percents can make FromArgb throw.
            g -= a_clrOriginal.G * a_intpercent / 100; 
            b -= a_clrOriginal.B * a_intpercent / 100;
            
            // And create the new color.
            return Color.FromArgb (r, g, b);
        }

        /// <summary>
        /// The Paint method overridden from DataGridColumn. Paints the cell
        /// in the row color, optionally with a colored block before the text.
        /// </summary>
        /// <param name="g">The graphic to paint to.</param>
        /// <param name="bounds">The bounds to paint.</param>
        /// <param name="source">The cuurencr manager.</param>
        /// <param name="rowNum">Which row number to update.</param>
        /// <param name="backBrush">The background brush.</param>
        /// <param name="foreBrush">The foreground brush.</param>
        /// <param name="alignToRight">Should the text be aligned to the right.</param>
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, 
            Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // Try and paint something to match the data.
            try		
            {
                System.Drawing.Brush objRowForeground, objRowBackground;
                Color objClrRowForeground;

                // Makd sure it is anti aliased.
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                // The row colour comes from the supplied delegate; any exception from it or from
                // the DataGridEx cast below lands in the empty catch, and then nothing is painted
                // for the cell.
                objClrRowForeground = this.m_GetRowColor(rowNum);                

                // Is the row selected?
                if( ((DataGridEx)this.DataGridTableStyle.DataGrid).IsSelected(rowNum) == true)
                {
                    // The darker shade is 40% below the selection colour on each channel, e.g. a
                    // channel of 200 becomes 200 - 200*40/100 = 120, and the gradient runs from
                    // the full colour at the top to that shade at the bottom.
                    Color objbackgraoundColor = this.Darken (this.DataGridTableStyle.DataGrid.SelectionBackColor, 40);
                    objRowBackground = new System.Drawing.Drawing2D.LinearGradientBrush (
                        bounds, this.DataGridTableStyle.DataGrid.SelectionBackColor, objbackgraoundColor, 
                        System.Drawing.Drawing2D.LinearGradientMode.Vertical);
                    // Set the row selected effect if necessary
                    objRowForeground = new SolidBrush(this.DataGridTableStyle.DataGrid.SelectionForeColor);
                }
                else
                {
                    // Unselected rows use the same vertical gradient from the grid back colour
                    // down to 40% darker, so only the text brush carries the trace colour.
                    Color objbackgraoundColor = this.Darken (this.DataGridTableStyle.DataGrid.BackColor, 40);
                    objRowBackground = new System.Drawing.Drawing2D.LinearGradientBrush (bounds, 
				    	this.DataGridTableStyle.DataGrid.BackColor, objbackgraoundColor, 
					    System.Drawing.Drawing2D.LinearGradientMode.Vertical);
                    // Unselected text is drawn in the trace colour; selected text uses the grid
                    // selection fore colour instead so it stays readable on the selection
                    // gradient.
                    objRowForeground = new SolidBrush(objClrRowForeground);
                }
                
                if (this.m_blnshowColorBlock)
                {
                    // The swatch is a 10 by 10 bitmap filled with the trace colour and then
                    // stretched to the cell height less 6 pixels when drawn.
                    Image objImgRowColor = new Bitmap(10, 10);
                    // Create a new text color bitmap
                    Graphics objGraphics = Graphics.FromImage(objImgRowColor);
                    // Fill in the image with the color for the row
                    using (SolidBrush objFillBrush = new SolidBrush(objClrRowForeground))
                    {
                        objGraphics.FillRectangle(objFillBrush, 0, 0, objImgRowColor.Width, objImgRowColor.Height);
                    }
                    objGraphics.Dispose();
                    // Clear the contents of the cell
                    Rectangle objRect = new Rectangle (bounds.X, bounds.Y, bounds.Width, bounds.Height);
                    // The whole cell is filled here because base.Paint later receives narrowed
                    // bounds and will not cover the swatch area.
                    g.FillRectangle (objRowBackground, objRect);

                    // Set future painted image bounds
                    Rectangle objRectColor = new Rectangle(bounds.X + 3, bounds.Y + 3, objImgRowColor.Width, bounds.Height - 6);

                    // Draw the top grid line for the first row.
                    if( rowNum == 0)
                    {
                        // Only row 0 gets a line one pixel above its bounds, which closes the top
                        // edge of the first row.
                        using (Pen objGridPen = new Pen(this.DataGridTableStyle.DataGrid.GridLineColor, 1))
                            g.DrawLine(objGridPen, bounds.X, bounds.Y - 1, bounds.Right, bounds.Y - 1);
                    }
                            
                    // A vertical grid line is drawn on the left edge of every cell when the swatch
                    // is shown.
                    using (Pen objGridPen = new Pen(this.DataGridTableStyle.DataGrid.GridLineColor, 1))
                        g.DrawLine(objGridPen, bounds.X, bounds.Y - 1, bounds.X, bounds.Bottom);


                    // Draw the color cell for the text box
                    g.DrawImage(objImgRowColor, objRectColor);
                    objImgRowColor.Dispose();

                    // Set the bounds for the new text field after the color cell.
                    bounds.X = bounds.X + objRectColor.Width + 4;
                    // The text area is shifted right by the swatch width plus 4 pixels, e.g. 10 +
                    // 4 = 14, so the text starts after the swatch.
                    bounds.Width = bounds.Width - (objRectColor.Width + 4);
                }
                else if( rowNum == 0)
                {
                    // Without the swatch, row 0 gets a 2-pixel line along its top edge.
                    using (Pen objGridPen = new Pen(this.DataGridTableStyle.DataGrid.GridLineColor, 2))
                        g.DrawLine(objGridPen, bounds.X, bounds.Y, bounds.Right, bounds.Y);
                }

                // Paint the text column
                base.Paint(g, bounds, source, rowNum, objRowBackground, objRowForeground, alignToRight);
                objRowBackground.Dispose();
                objRowForeground.Dispose();
            }
            catch
            {
                // Do nothing if there is an error with the color render. Instead keep parent colors.
            }
        }
        #endregion
	}
}
