/*
 * Exposes the plug-in's icons and bitmaps as static properties. Each property looks up a resource
 * by name through one shared ResourceManager and casts it to Icon or Bitmap.
 */
using System.Drawing;
using System.Resources;

namespace Valmebex.ATSMSServicePlugIn
{
	/// <summary>The plug-in's icons and toolbar images, from Valmebex.ATSMSServicePlugIn.Images.</summary>
	internal class Images
	{
		private static ResourceManager m_ResourceManager = new ResourceManager("Valmebex.ATSMSServicePlugIn.Images", typeof(Images).Assembly);

		/// <summary>
		/// Each get performs a new lookup. A missing name yields null, and a resource of the other
		/// type throws on the cast.
		/// </summary>
		internal static Icon Message { get { return (Icon)m_ResourceManager.GetObject("Message"); } }
		internal static Icon MessageDisconnected { get { return (Icon)m_ResourceManager.GetObject("MessageDisconnected"); } }
		internal static Bitmap Settings { get { return (Bitmap)m_ResourceManager.GetObject("Settings"); } }
		internal static Bitmap PlayHS { get { return (Bitmap)m_ResourceManager.GetObject("PlayHS"); } }
		internal static Bitmap StopHS { get { return (Bitmap)m_ResourceManager.GetObject("StopHS"); } }
	}
}
