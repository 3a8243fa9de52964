/*
 * Holds text lines in the base array with a read cursor over them. ReadFromFile loads FileName and
 * puts the cursor on the first line. Read, Skip and IsEof then walk the lines. Add builds the
 * array, or only counts lines when CountOnly is set, and WriteToFile saves the lines back to
 * FileName.
 */
namespace LORDELIX.Common
{
	using System;
	using System.IO;
	
	public class CLineArray : CArrayString
	{
		private string m_filename;
		private bool m_addnumbers;
		private string m_addnumbers_ref;
		
		private int m_counted_lines;
		
		private int index = -1;
		
		public CLineArray(int reserve = 8192) : base(7)
		{
			// A negative reserve falls back to 8192.
			m_reserve = reserve >= 0 ? reserve : 8192;
			m_counted_lines = 0;
		}
		
		public bool Add(string line, int linenumberadd)
		{
			if(line == null){
				return false;
			}
			
			// Every non-null line is counted, even when CountOnly means nothing is stored.
			m_counted_lines++;
			if(CountOnly){
				return true;
			}
			
			line = line.TrimEnd();
			// A line is tagged when it has text and no comment marker, or when it contains #. For
			// example, "x = 1;" with 42 and a ref of "a" becomes "x = 1; //00042a".
			if(m_addnumbers && ( ((line.IndexOf("//") < 0 && line.Trim() != "" && line.IndexOf("/*") < 0 && line.IndexOf("*/") < 0) || line.IndexOf("#") >= 0) )){
				return Add(line + " //" + linenumberadd.ToString("00000") + m_addnumbers_ref) >= 0;
			}
			else{
				return Add(line) >= 0;
			}
		}
		
		public bool AddLineNumbers
		{
			get
			{
				return m_addnumbers;
			}
			set
			{
				m_addnumbers = value;
			}
		}
		
		public string AddLineNumbersRef
		{
			get
			{
				return m_addnumbers_ref;
			}
			set
			{
				m_addnumbers_ref = value;
			}
		}
		
		public string FileName
		{
			get
			{
				return m_filename;
			}
			set
			{
				m_filename = value;
			}
		}
		
		public bool ReadFromFile()
		{
			try{
				this.Array = File.ReadAllLines(m_filename);
				m_total = this.Array.Length;
				m_max = m_total;
				index = 0;
				m_counted_lines = m_total;
				return true;
			}
			catch{
				this.Clear();
				index = -1;
				m_counted_lines = 0;
				return false;
			}
		}
		
		public bool WriteToFile(bool compress = true, bool trim = false)
		{
			if(m_total == 0){
				return false;
			}
			if(compress){
				// The lines are copied with the compress and trim flags, and that copy is what
				// gets written.
				CLineArray outer = new CLineArray(this.Length - 1);
				outer.CopyFrom(this.Array, compress, trim);
				try{
					// non essential step, soft catch
					try{
						System.IO.Directory.CreateDirectory(Commons.GetDirectoryName(m_filename));
					}
					catch{
					}
					File.WriteAllLines(m_filename, outer.Array);
					outer = null;
					return true;
				}
				catch{
					outer = null;
					return false;
				}
			}
			else{
				try{
					File.WriteAllLines(m_filename, this.Array);
					return true;
				}
				catch{
					return false;
				}
			}
		}
		
		public bool CountOnly
		{
			get;
			set;
		}
		
		public int CountedLines
		{
			get
			{
				if(CountOnly){
					return m_counted_lines;
				}
				else{
					return m_total;
				}
			}
		}
		
		public int Index
		{
			get
			{
				return(index - 1);
			}
			set
			{
			}
		}
		
		public int LineNumber
		{
			get
			{
				return(index);
			}
		}
		
		/// <summary>
		/// After reading, Index is the zero-based position and LineNumber the one-based position of
		/// the line just returned.
		/// </summary>
		public string Read(int i = -1)
		{
			try{
				if(m_total == 0){
					index = -1;
					return null;
				}
				if(i >= 0){
					index = i;
				}
				if(index < 0 || index >= m_total){
					return null;
				}
				index++;
				return Array[index - 1];
			}
			catch{
				return null;
			}
		}
		
		public void Skip(int n)
		{
			// The cursor is clamped to the last line, so Skip alone never makes IsEof true.
			index += n;
			if(index < 0){
				index = 0;
				return;
			}
			if(index >= m_total){
				index = m_total - 1;
			}
		}
		
		public bool IsEof()
		{
			return(index >= m_total);
		}
	}
}
