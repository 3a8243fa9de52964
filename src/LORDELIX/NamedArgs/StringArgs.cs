namespace LORDELIX.NamedArgs {
	/// <summary>
	/// StringArgs
	/// 
	/// Utility for classes that receive a set of options separated by separator (for example: name="value"name2="value2")
	/// separator is optional and by default is ;
	/// To parse file contents, use the explicit StringArgs.FromFile(path) factory instead of an implicit string conversion.
	/// </summary>
	public sealed class StringArgs {
		/// <summary>Returns an id (that contains StringArgs), most times is null.</summary>
		public string Id { get; private set; }

		/// <summary>Internal buffer that contain all the options separated by separator.</summary>
		private string buffer;

		/// <summary>String that is the separator to be used between each option, by default ; is used.</summary>
		private readonly string separator;


		//# PUBLIC METHODS #// 
		public StringArgs(string value = null, string separator = null, string id = null) {
			buffer = value ?? "";
			this.separator = separator ?? ";";

			// An empty separator would match at every position. TryFind would then never advance
			// and would loop forever.
			if(this.separator.Length == 0) {
				throw new System.ArgumentException("Separator must not be empty.", "separator");
			}

			Id = id;
		}

		/// <summary>Reads StringArgs content from a file using a shared read stream.</summary>
		/// <param name="path">Path to the file.</param>
		/// <param name="id">Id to assign to the returned StringArgs.</param>
		public static StringArgs FromFile(string path, string id = null) {
			if(string.IsNullOrEmpty(path)) {
				return null;
			}

			try {
				// The file can still be read while another process writes to or deletes it.
				using(var fileStream = new System.IO.FileStream(path,
					System.IO.FileMode.Open,
					System.IO.FileAccess.Read,
					System.IO.FileShare.Read | System.IO.FileShare.Write | System.IO.FileShare.Delete))
				using(var streamReader = new System.IO.StreamReader(fileStream, System.Text.Encoding.UTF8, true)) {
					return FromFileContent(streamReader.ReadToEnd(), id);
				}
			} catch(System.IO.IOException) {
				return null;
			} catch(System.UnauthorizedAccessException) {
				return null;
			}
		}

		public static StringArgs FromFileContent(string value, string id = null) {
			if(value == null) {
				return null;
			}

			// Strips a leading BOM character and turns CRLF and lone CR into LF, so each line
			// becomes one option. For example, "a=1\r\nb=2" becomes "a=1\nb=2".
			return new StringArgs(value.TrimStart('\uFEFF').Replace("\r\n", "\n").Replace('\r', '\n'), "\n", id);
		}

		/// <summary>Gets a value of the internal buffer.</summary>
		/// <typeparam name="T">Type returned value.</typeparam>
		/// <param name="name">Name of the value to be looked for.</param>
		/// <param name="defaultValue">Default value to be returned is the name is not found in the internal buffer.</param>
		/// <returns>If the name is found, the value returned, else is the default value.</returns>
		public T Get<T>(string name, T defaultValue = default(T)) {
			int index, length;
			string value;

			if(!TryFind(name, out index, out length, out value)) {
				return defaultValue;
			}

			// A name that is present but fails conversion also returns defaultValue.
			return ConvertValue<T>(value, defaultValue);
		}

		/// <summary>Gets and removes an option from the internal buffer.</summary>
		/// <typeparam name="T">Type returned value.</typeparam>
		/// <param name="name">Name of the value to be looked for.</param>
		/// <param name="defaultValue">Default value to be returned if the name is not found in the internal buffer.</param>
		/// <returns>If the name is found, the value returned, else is the default value.</returns>
		public T Extract<T>(string name, T defaultValue = default(T)) {
			int index, length;
			string value;

			if(!TryFind(name, out index, out length, out value)) {
				return defaultValue;
			}

			// Removes the option together with its trailing separator. For example, "a=1;b=2"
			// minus a leaves "b=2". The last option has no trailing separator, so removing b from
			// "a=1;b=2" leaves "a=1;".
			buffer = buffer.Remove(index, length);

			return ConvertValue<T>(value, defaultValue);
		}

		/// <summary>Gets and removes the name=value part from internal buffer</summary>
		/// <param name="name">Name of the value to be looked for.</param>
		/// <param name="defaultValue">Default value to return if name is not found.</param>
		/// <returns>If the name is found, the value returned, else is the default value.</returns>
		public string Extract(string name, string defaultValue = null) {
			return Extract<string>(name, defaultValue);
		}

		/// <summary>Checks if a name is in the buffer without removing it. Unlike Get, this returns true for empty
		/// values too (e.g. name=) and false only when the name is absent. Useful to detect presence.</summary>
		/// <param name="name">Name to look for.</param>
		public bool IsDefined(string name) {
			int index, length;
			string value;

			return TryFind(name, out index, out length, out value);
		}

		/// <summary>Null safe check of a StringArgs argument.</summary>
		/// <param name="value">StringArgs that want to be tested.</param>
		public static bool IsNullOrEmpty(StringArgs value) {
			return value == null || string.IsNullOrEmpty(value.buffer);
		}

		/// <summary>Null safe check of a string argument.</summary>
		/// <param name="value">String that want to be tested.</param>
		public static bool IsNullOrEmpty(string value) {
			return string.IsNullOrEmpty(value);
		}

		/// <summary>String implicit conversion.</summary>
		/// <param name="value">String to cast.</param>
		public static implicit operator StringArgs(string value) {
			// An implicit conversion always uses the default ";" separator.
			return new StringArgs(value);
		}

		/// <summary>ToString override.</summary>
		/// <returns>Current content of the internal buffer.</returns>
		public override string ToString() {
			return buffer;
		}


		//# PRIVATE METHODS #// 
		/// <summary>Tries to find a value looking for a name inside the buffer.</summary>
		/// <param name="name">Name of the option to look for.</param>
		/// <param name="start">Reference where the name is found.</param>
		/// <param name="length">Reference of the length of name; length includes trailing separators.</param>
		/// <param name="value">Reference of the value.</param>
		/// <returns>True if found.</returns>
		private bool TryFind(string name, out int start, out int length, out string value) {
			start = length = 0;
			value = null;

			if(name == null) {
				return false;
			}

			int readingposition = 0;

			while(readingposition < buffer.Length) {
				int startposition = readingposition;
				int indexvalue = -1;
				bool inquotes = false;
				int endtokenposition;

				while(readingposition < buffer.Length) {
					char character = buffer[readingposition];

					// A separator inside a quoted value does not end the option.
					if(!inquotes && readingposition + separator.Length <= buffer.Length && string.CompareOrdinal(buffer, readingposition, separator, 0, separator.Length) == 0) {
						break;
					}
					// Only the first '=' splits name from value. Later '=' characters belong to
					// the value.
					if(indexvalue < 0 && character == '=') {
						indexvalue = readingposition;
					} else if(indexvalue >= 0 && character == '"') {
						//A quote only OPENS a quoted value; once closed, any later
						//quote is literal data (so a value like 4.3" does not swallow the rest).
						//A doubled "" stays the escape for a literal quote. An empty value ("") opens
						//and closes in place (the """" sequence), so the next pair opens a new value.
						if(inquotes && readingposition + 1 < buffer.Length && buffer[readingposition + 1] == '"') {
							readingposition++; //escaped double quote, stays inside
						} else if(inquotes || readingposition == indexvalue + 1) {
							inquotes = !inquotes; //close the quoted value, or open it right after '='
						}
					}

					readingposition++;
				}

				endtokenposition = readingposition;

				// Skips the separator only when one was found, so the length of the last option
				// has no trailing separator.
				if(readingposition < buffer.Length) {
					readingposition += separator.Length;
				}

				// The name match is ordinal, case-sensitive and exact in length. With duplicate
				// names the first one wins. Options without '=' never match.
				if(indexvalue >= 0 && indexvalue - startposition == name.Length && string.CompareOrdinal(buffer, startposition, name, 0, name.Length) == 0) {
					start = startposition;
					length = readingposition - startposition;
					// For example, a="x;y";b=2 looked up by a gives the raw "x;y" with its quotes,
					// which are then stripped.
					value = buffer.Substring(indexvalue + 1, endtokenposition - indexvalue - 1);

					if(value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"') {
						value = value.Substring(1, value.Length - 2);
					}

					// This runs on unquoted values too. For example, "say ""hi""" becomes say
					// "hi".
					value = value.Replace("\"\"", "\"");
					return true;
				}
			}

			return false;
		}

		/// <summary>Converts a string value to a specified type.</summary>
		/// <typeparam name="T">Type to convert to.</typeparam>
		/// <param name="value">Value to convert.</param>
		/// <param name="defaultValue">Default value to be returned in case of error with the conversion.</param>
		private static T ConvertValue<T>(string value, T defaultValue) {
			if (typeof(T) == typeof(string)) {
				// An empty value is returned as an empty string, not as defaultValue.
				return (T)(object)value;
			}

			if (typeof(T) == typeof(bool)) {
				string trimmed = value.Trim();

				// Only "1" and "0" are handled here. Other text falls through to ChangeType, which
				// accepts "True" and "False".
				if (trimmed == "1") {
					return (T)(object)true;
				}

				if (trimmed == "0") {
					return (T)(object)false;
				}
			}

			try {
				// A nullable target converts to its underlying type.
				return (T)System.Convert.ChangeType(value, System.Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			} catch(System.FormatException) {
				return defaultValue;
			} catch(System.InvalidCastException) {
				return defaultValue;
			} catch(System.OverflowException) {
				return defaultValue;
			}
		}
	}
}
