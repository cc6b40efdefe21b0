/*
 * Keeps logger responses in a dictionary keyed by LoggerCommandFlags. It is built on
 * DictionaryBase, so every access through the inner Dictionary passes through the OnInsert, OnSet,
 * OnRemove and OnValidate checks below. Those checks reject keys of any other exact type and any
 * non-null value that is not a LoggerResponse.
 */
using System;
using System.Collections.Generic;

namespace Valmebex.Logger
{
	public class ResponseDictionary: System.Collections.DictionaryBase 
	{ 
		public LoggerResponse this[LoggerCommandFlags key] 
		{ 
			get 
			{ 
				return ((LoggerResponse)Dictionary[key]); 
			}
			set 
			{
				Dictionary[key] = value; 
			}
		} 

		/// <summary>
		/// The key comes from the response's own CommandFlag, so only one response per flag can be
		/// held; adding a second response with the same flag throws ArgumentException from the
		/// inner dictionary.
		/// </summary>
		public void Add(LoggerResponse value) 
		{ 
			Dictionary.Add(value.CommandFlag, value); 
		} 
		
		public bool ContainsKey(LoggerCommandFlags key) 
		
		{ 
			return (Dictionary.Contains(key));
		} 

		public void Remove(LoggerCommandFlags key) 
		{ 
			Dictionary.Remove(key); 
		} 

		public System.Collections.ICollection Keys 
		{ 
			get
			{ 
				return (Dictionary.Keys);
			}
		} 

		public System.Collections.ICollection Values 
		{ 
			get 
			{ 
				return (Dictionary.Values);
			}
		} 

		/// <summary>
		/// Null values pass these checks; only a non-null value of another type is rejected.
		/// </summary>
		protected override void OnInsert(Object key, Object value) 
		{ 
			if (key.GetType() != typeof(LoggerCommandFlags)) 
				throw new ArgumentException("key must be of type LoggerCommandFlags.","key"); 
			else if ((value != null) && !(value is LoggerResponse)) 
				throw new ArgumentException("value must be of type LoggerResponse.","value");
		} 

		protected override void OnRemove(Object key, Object value) 
		{ 
			if (key.GetType() != typeof(LoggerCommandFlags)) 
				throw new ArgumentException("key must be of type LoggerCommandFlags.","key"); 
		} 

		protected override void OnSet(Object key, Object oldValue, Object newValue) 
		{ 
			if (key.GetType() != typeof(LoggerCommandFlags)) 
				throw new ArgumentException("key must be of type LoggerCommandFlags.","key"); 
			else if ((newValue != null) && !(newValue is LoggerResponse)) 
				throw new ArgumentException("newValue must be of type LoggerResponse.","newValue"); 
		} 

		protected override void OnValidate(Object key, Object value) 
		{ 
			if (key.GetType() != typeof(LoggerCommandFlags)) 
				throw new ArgumentException("key must be of type LoggerCommandFlags.","key"); 
			else if ((value != null) && !(value is LoggerResponse)) 
				throw new ArgumentException("value must be of type LoggerResponse.","value"); 
		} 

	}
}
