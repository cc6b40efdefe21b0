/*
 * A typed CollectionBase of ISMSInterface whose hooks reject any other non-null type. Contains and
 * Remove treat two interfaces as equal when their SMSType strings match, ignoring object identity.
 * This is what keeps one interface per type in SMSInterface.
 */
using System;
using System.Collections;
using Valmebex.SMSMessaging;

namespace Valmebex.SMSMessaging
{
	[Serializable()]
	public class SMSInterfaceCollection : CollectionBase
	{
		public ISMSInterface this[int index]
		{
			get { return((ISMSInterface)List[index]); }
			set { List[index] = value; }
		}

		public int Add(ISMSInterface value)
		{
			return(List.Add(value));
		}

		public int IndexOf(ISMSInterface value)
		{
			return(List.IndexOf(value));
		}

		public void Insert(int index, ISMSInterface value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Walks backwards so RemoveAt does not shift entries not yet visited. Every match is
		/// removed: types A, B, A minus A leaves B.
		/// </summary>
		public void Remove(ISMSInterface value)
		{
			for (int i = List.Count - 1; i >= 0; i--) {
				ISMSInterface objInterface = (ISMSInterface)List[i];
				if (objInterface.SMSType == value.SMSType) {
					List.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Returns true on the first entry whose SMSType equals the argument's; an empty list gives
		/// false.
		/// </summary>
		public bool Contains(ISMSInterface value)
		{
			foreach(ISMSInterface objInterface in List) {
				if (objInterface.SMSType == value.SMSType) {
					return true;
				}
			}
			return(false);
		}

		protected override void OnInsert(int index, Object value)
		{
			if (value != null)
				if (!(value is ISMSInterface))
					throw new ArgumentException("value must be of type ISMSInterface.", "value");
		}

		protected override void OnRemove(int index, Object value)
		{
			if (value != null)
				if (!(value is ISMSInterface))
					throw new ArgumentException("value must be of type ISMSInterface.", "value");
		}

		protected override void OnSet(int index, Object oldValue, Object
			newValue)
		{
			if (newValue != null)
				if (!(newValue is ISMSInterface))
					throw new ArgumentException("newValue must be of type ISMSInterface.", "newValue");
		}

		protected override void OnValidate(Object value)
		{
			if (value!=null) 
				if (!(value is ISMSInterface))
					throw new ArgumentException("value must be of type ISMSInterface.");
		}
	}
}
