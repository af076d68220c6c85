using System;

namespace SimpleControls
{
	/// <summary>
	/// Base item class for all item collection based controls such as ListBox and ComboBox
	/// </summary>
	[Serializable()]
	public class SimpleItem
	{
		/// <summary>
		/// Constructs a new SimpleItem with all default/empty values.
		/// </summary>
		public SimpleItem()
		{
		}

		/// <summary>
		/// Constructs a new SimpleItem with the same text and value property.
		/// </summary>
		/// <param name="text">Text</param>
		public SimpleItem( string text )
		{
			// The one-argument form uses the text as the value too, so Value holds a string.
			this._value = text;
			this._text = text;
		}

		/// <summary>
		/// Constructs a new Item with the provided text and value properties.
		/// </summary>
		/// <param name="text">Text</param>
		/// <param name="value">Value</param>
		public SimpleItem( string text, object value )
		{
			this._value = value;
			this._text = text;
		}
		
		/// <summary>
		/// An object that holds the underlying data for the item, such as a SQL key.
		/// </summary>
		public object Value
		{
			set
			{
				this._value = value;
			}
			get
			{
				return this._value;
			}
		}

		/// <summary>
		/// The text that is displayed and searched for in the item.
		/// </summary>
		public string Text
		{
			get
			{
				return this._text;
			}
			set
			{
				this._text = value;
			}
		}

		/// <summary>
		/// Returns the Text property.
		/// </summary>
		/// <returns>Text string.</returns>
		public override string ToString()
		{
			// Never returns null, so a control displaying ToString shows an empty entry for an
			// item without text.
			if(this._text!=null)
				return this._text;

			return string.Empty; // empty string
		}

		

		protected object _value;
		protected string _text;

	}
}
