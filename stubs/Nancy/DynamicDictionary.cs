// Stand-in for Nancy's DynamicDictionary and DynamicDictionaryValue (Nancy is not served here):
// a name/value bag, names case-insensitive, read through dynamic member access; a value converts
// to the string, long or int that it is handed to (a missing or non-numeric value throws).
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Globalization;

namespace Nancy
{
	public class DynamicDictionary : DynamicObject
	{
		private readonly Dictionary<string, object> _Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public void Add(string name, object value)
		{
			_Values[name] = value;
		}

		/// <summary>
		/// A missing name gives a value without content.
		/// </summary>
		public dynamic this[string name]
		{
			get
			{
				object value;
				_Values.TryGetValue(name, out value);
				return new DynamicDictionaryValue(value);
			}
		}

		public override bool TryGetMember(GetMemberBinder binder, out object result)
		{
			result = this[binder.Name];
			return true;
		}
	}

	public class DynamicDictionaryValue
	{
		public DynamicDictionaryValue(object value)
		{
			Value = value;
		}

		public object Value { get; private set; }

		public override string ToString()
		{
			return Value == null ? null : Convert.ToString(Value, CultureInfo.InvariantCulture);
		}

		public static implicit operator string(DynamicDictionaryValue value)
		{
			return value.ToString();
		}

		public static implicit operator long(DynamicDictionaryValue value)
		{
			return long.Parse(value.ToString(), CultureInfo.InvariantCulture);
		}

		public static implicit operator int(DynamicDictionaryValue value)
		{
			return int.Parse(value.ToString(), CultureInfo.InvariantCulture);
		}
	}
}
