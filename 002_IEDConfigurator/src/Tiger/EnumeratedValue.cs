/*
 * Holds description/value pairs for single-choice editing: EnumeratedValue pairs a display
 * description with a value and is bound to SingleChoiceConverter and SingleChoiceEditor,
 * EnumeratedValueList keeps the pairs in insertion order with lookup by position or by value, and
 * EnumeratedValuesAttribute carries such a list so it can be attached to a member.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
	[Serializable]
	[TypeConverter(typeof(SingleChoiceConverter))]
	[Editor(typeof(SingleChoiceEditor), typeof(UITypeEditor))]
	public class EnumeratedValue
	{
		public string Description;
		public object Value;

		public EnumeratedValue()
		{
		}

		public EnumeratedValue(string description, object value)
		{
			Description=description;
			Value=value;
		}

		/// <summary>
		/// Returns the text of Value, not Description, so the converted or displayed text is the
		/// underlying value.
		/// </summary>
		public override string ToString()
		{
			return Value.ToString();
		}
	}

	public class EnumeratedValueList : ICollection, IEnumerable
	{
		private ArrayList arrayList=new ArrayList();

		public void Add(string description, object value)
		{
			arrayList.Add(new EnumeratedValue(description, value));
		}

		public EnumeratedValue this[int index]
		{
			get
			{
				return (EnumeratedValue)arrayList[index];
			}
		}

		/// <summary>
		/// Linear search comparing with Equals on each stored value; with duplicate values the
		/// first added pair wins, and a missing value yields null rather than throwing.
		/// </summary>
		public EnumeratedValue this[object value]
		{
			get
			{
				foreach(EnumeratedValue enumeratedValue in arrayList)
				{
					if(enumeratedValue.Value.Equals(value))
						return enumeratedValue;
				}
				return null;
			}
		}

		public string GetDescription(int index)
		{
			return this[index].Description;
		}

		public object GetValue(int index)
		{
			return this[index].Value;
		}

		public IEnumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		public object SyncRoot
		{
			get
			{
				return arrayList;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return arrayList.IsSynchronized;
			}
		}

		public int Count
		{
			get
			{
				return arrayList.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			arrayList.CopyTo(array, index);
		}

		private class Enumerator : IEnumerator
		{
			private EnumeratedValueList enumeratedValueList;
			private int index;

			public Enumerator(EnumeratedValueList enumeratedValueList)
			{
				this.enumeratedValueList=enumeratedValueList;
				// Starting at -1 means the first MoveNext moves to item 0; MoveNext stops once
				// index reaches Count-1, with Count read on every call.
				index=-1;
			}

			public void Reset()
			{
				index=-1;
			}

			public object Current
			{
				get
				{
					return enumeratedValueList[index];
				}
			}

			public bool MoveNext()
			{
				if(index<enumeratedValueList.Count-1)
				{
					index++;
					return true;
				}
				else
					return false;
			}
		}
	}

	public class EnumeratedValuesAttribute : Attribute
	{
		private EnumeratedValueList list;

		public EnumeratedValuesAttribute(EnumeratedValueList list)
		{
			this.list=list;
		}

		public EnumeratedValueList Values
		{
			get
			{
				return list;
			}
		}
	}
}
