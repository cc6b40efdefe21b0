/*
 * A typed CollectionBase holding ISMSClient values. The validation hooks throw ArgumentException
 * for any other type while allowing null. Contains and Remove use the list's default equality, so
 * unlike SMSInterfaceCollection they match by object identity unless the client type overrides
 * Equals.
 */
using System;
using System.Collections;

namespace Valmebex.SMSMessaging
{
	public class RegisteredClientsCollection : CollectionBase
	{
		public ISMSClient this[int index]
		{
			get { return((ISMSClient)List[index]); }
			set { List[index] = value; }
		}

		public int Add(ISMSClient value)
		{
			return(List.Add(value));
		}

		public int IndexOf(ISMSClient value)
		{
			return(List.IndexOf(value));
		}

		public void Insert(int index, ISMSClient value)
		{
			List.Insert(index, value);
		}

		public void Remove(ISMSClient value)
		{
			List.Remove(value);
		}

		public bool Contains(ISMSClient value)
		{
			return(List.Contains(value));
		}

		protected override void OnInsert(int index, Object value)
		{
			if (value != null)
				if (!(value is ISMSClient))
					throw new ArgumentException("value must be of type ISMSClient.", "value");
		}

		protected override void OnRemove(int index, Object value)
		{
			if (value != null)
				if (!(value is ISMSClient))
					throw new ArgumentException("value must be of type ISMSClient.", "value");
		}

		protected override void OnSet(int index, Object oldValue, Object
			newValue)
		{
			if (newValue != null)
				if (!(newValue is ISMSClient))
					throw new ArgumentException("newValue must be of type ISMSClient.", "newValue");
		}

		protected override void OnValidate(Object value)
		{
			if (value!=null) 
				if (!(value is ISMSClient))
					throw new ArgumentException("value must be of type ISMSClient.");
		}
	}
}
