using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Valmebex.Utilities
{
	/// <summary>
	/// A ResourceManager that also finds images and icons by name anywhere in an assembly: as an
	/// embedded file named "*.name.ext", or as an entry of any of its .resources.
	/// </summary>
	public class ResourceManagerEx : ResourceManager
	{
		private static readonly string[] ImageExtensions = { ".png", ".bmp", ".gif", ".jpg", ".ico" };

		public ResourceManagerEx(string baseName, Assembly assembly) : base(baseName, assembly)
		{
		}

		public ResourceManagerEx(string baseName) : base(baseName, Assembly.GetCallingAssembly())
		{
		}

		/// <summary>The named image, made transparent on its corner colour if asked; null if absent.</summary>
		public static Bitmap GetImage(string name, Assembly assembly, bool makeTransparent)
		{
			object found = FindResource(name, assembly);
			Bitmap bitmap = found as Bitmap;
			if (bitmap == null && found is Icon)
				bitmap = ((Icon)found).ToBitmap();
			else if (bitmap == null && found is Stream)
				bitmap = new Bitmap((Stream)found);
			if (bitmap != null && makeTransparent)
				bitmap.MakeTransparent();
			return bitmap;
		}

		/// <summary>The named icon; null if absent.</summary>
		public static Icon GetIcon(string name, Assembly assembly)
		{
			object found = FindResource(name, assembly);
			if (found is Stream)
				return new Icon((Stream)found);
			if (found is Bitmap)
				return Icon.FromHandle(((Bitmap)found).GetHicon());
			return found as Icon;
		}

		private static object FindResource(string name, Assembly assembly)
		{
			string[] names = assembly.GetManifestResourceNames();
			foreach (string resource in names)
			{
				foreach (string ext in ImageExtensions)
				{
					if (resource.Equals(name + ext, StringComparison.OrdinalIgnoreCase)
						|| resource.EndsWith("." + name + ext, StringComparison.OrdinalIgnoreCase))
						return assembly.GetManifestResourceStream(resource);
				}
			}
			foreach (string resource in names)
			{
				if (!resource.EndsWith(".resources"))
					continue;
				ResourceManager manager = new ResourceManager(resource.Substring(0, resource.Length - ".resources".Length), assembly);
				object value = manager.GetObject(name);
				if (value != null)
					return value;
			}
			return null;
		}
	}
}
