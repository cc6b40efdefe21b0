using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DalleRex.CommonData;

namespace DalleRex.DataBaseLibrary
{
	/// <summary>Finds nodes of a database's tree: by name, by logger family, phone or serial number.</summary>
	public class DataBaseManager
	{
		private DataBase m_DataBase;

		public DataBaseManager(DataBase dataBase)
		{
			m_DataBase = dataBase;
		}

		public PWObject Root { get { return m_DataBase.RootPWObject; } }

		/// <summary>Every site of the database.</summary>
		public List<PWObject> Sites
		{
			get { return Root.Select(delegate(PWObject obj) { return obj.IsSite(); }, true); }
		}

		/// <summary>
		/// The node of the name (any case) whose kind is among 'type', among the children of
		/// start (and below them with recurse); without a start, anywhere in the tree.
		/// </summary>
		public PWObject FindObject(string name, ObjectType type, PWObject start, bool recurse)
		{
			if (start == null)
			{
				start = Root;
				recurse = true;
			}
			List<PWObject> found = start.Select(delegate(PWObject obj)
			{
				return (obj.DataObjectType & type) != 0 && string.Equals(obj.Name, name, StringComparison.OrdinalIgnoreCase);
			}, recurse);
			return found.Count > 0 ? found[0] : null;
		}

		public bool ObjectExists(string name, ObjectType type, PWObject start)
		{
			return FindObject(name, type, start, true) != null;
		}

		public ArrayList LookUpFamilySites(string family)
		{
			return new ArrayList(Sites.FindAll(delegate(PWObject site) { return site.LoggerFamily == family; }));
		}

		/// <summary>
		/// The sites whose phone number is the given one (a string, or an object whose ToString
		/// gives the number). Only digits count, and a number with a country code matches the
		/// same number without it.
		/// </summary>
		public ArrayList LookUpPhoneNumberSites(object phoneNumber)
		{
			string wanted = Digits(Convert.ToString(phoneNumber));
			return new ArrayList(Sites.FindAll(delegate(PWObject site)
			{
				string number = Digits(site.PhoneNumber);
				string key = (number.Length < wanted.Length ? number : wanted).TrimStart('0');
				return key.Length > 0 && number.EndsWith(key) && wanted.EndsWith(key);
			}));
		}

		public PWObject LookUpSerialNumberSite(string serialNumber)
		{
			return Sites.Find(delegate(PWObject site) { return site.SerialNumber.Length > 0 && site.SerialNumber == serialNumber; });
		}

		private static string Digits(string text)
		{
			return Regex.Replace(text ?? "", "[^0-9]", "");
		}
	}
}
