namespace Valmebex.Utilities
{
	public static class ReflectionUtilities
	{
		/// <summary>True when the object's type implements the interface of that full name.</summary>
		public static bool DoesObjectSupportInterface(object obj, string interfaceFullName)
		{
			return obj != null && obj.GetType().GetInterface(interfaceFullName) != null;
		}
	}
}
