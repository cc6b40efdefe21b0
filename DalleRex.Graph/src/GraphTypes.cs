using System;
using System.Drawing;

namespace DalleRex.Graph
{
	/// <summary>
	/// Context menu item click event handler
	/// </summary>
	public delegate void ContextMenuItemClickEventHandler(object sender, ContextMenuItemClickEventArgs e);

	/// <summary>
	/// Items of the graph context menu
	/// </summary>
	public enum GraphMenuItem
	{
		/// <summary>
		/// No menu item
		/// </summary>
		mniNull,
		/// <summary>
		/// Zoom in
		/// </summary>
		mniZoomIn,
		/// <summary>
		/// Zoom out
		/// </summary>
		mniZoomOut,
		/// <summary>
		/// Restore zoom
		/// </summary>
		mniZoomRestore,
		/// <summary>
		/// Print
		/// </summary>
		mniPrint,
		/// <summary>
		/// Print preview
		/// </summary>
		mniPrintPreview,
		/// <summary>
		/// Redraw
		/// </summary>
		mniRedraw,
		/// <summary>
		/// Insert text
		/// </summary>
		mniInsertText,
		/// <summary>
		/// Properties
		/// </summary>
		mniFileProperties,
	};

	/// <summary>
	/// Orientation of the graph page
	/// </summary>
	public enum GraphOrientation
	{
		/// <summary>
		/// Portrait orientation
		/// </summary>
		Portrait,
		/// <summary>
		/// Landscape orientation
		/// </summary>
		Landscape,
	};

	/// <summary>
	/// Buttons of the graph tool strip
	/// </summary>
	public enum GraphToolStripButton
	{
		/// <summary>
		/// Zoom in
		/// </summary>
		ZoomIn,
		/// <summary>
		/// Zoom out
		/// </summary>
		ZoomOut,
		/// <summary>
		/// Restore zoom
		/// </summary>
		Restore,
		/// <summary>
		/// Insert text
		/// </summary>
		InsertText,
		/// <summary>
		/// Copy
		/// </summary>
		Copy,
	};

	/// <summary>
	/// Event handler fired after the graph is drawn
	/// </summary>
	public delegate void PostDrawEventHandler(object sender, EventArgs e);

	/// <summary>
	/// Type of threshold
	/// </summary>
	public enum ThresholdType
	{
		/// <summary>
		/// Fixed value threshold
		/// </summary>
		Value,
		/// <summary>
		/// Minimum threshold
		/// </summary>
		Min,
		/// <summary>
		/// Maximum threshold
		/// </summary>
		Max,
		/// <summary>
		/// Average threshold
		/// </summary>
		Average,
	};

	/// <summary>
	/// Returns the colour of a row
	/// </summary>
	public delegate Color delGetRowColor(int row);
}
