/*
 * Wraps a plug-in object with its Assem and a user-control flag, and orders items by the short
 * name of the object's type.
 */
using System;

namespace QuateNex
{
	public class PlugItem : IComparable
	{
		public PlugItem()
		{
			mobjInstance = null;
			mobjAssem = null;
			mbolIsUsrCtl = false;
		}

		private object mobjInstance;
		private Assem mobjAssem;
		private bool mbolIsUsrCtl;

		public object Instance
		{
			get { return mobjInstance; }
			set { mobjInstance = value; }
		}

		public Assem Ass
		{
			get  { return mobjAssem; }
			set { mobjAssem = value; }
		}

		public bool IsUserControl
		{
			get { return mbolIsUsrCtl; }
			set { mbolIsUsrCtl = value; }
		}

		public override string ToString()
		{
			// Instance must be set, or GetType throws. Only the text after the last dot is kept,
			// so "A.B.Foo" gives "Foo".
			string strResult = mobjInstance.GetType().ToString();
			int intPos = strResult.LastIndexOf('.');
			if (intPos >= 0)
			{
				strResult = strResult.Substring(intPos+1,strResult.Length - intPos - 1);
			}
			return strResult;
		}

		/// <summary>
		/// Compares the short type names of the two instances.
		/// </summary>
		public int CompareTo(Object aobjCmp)
		{
			// The other object's ToString is cut after its last dot too, so it may be a PlugItem
			// or a full type name.
			string strCmp = aobjCmp.ToString();
			int intPos = strCmp.LastIndexOf('.');
			if (intPos >= 0)
			{
				strCmp = strCmp.Substring(intPos+1,strCmp.Length - intPos - 1);
			}

			return(ToString().CompareTo(strCmp));
		}
	}
}
