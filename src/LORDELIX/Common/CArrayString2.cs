/*
 * Keeps name/value pairs in the base string array, each stored as a single entry made of the name,
 * a newline, then the value. Get(int) and GetVar return the name part and GetData returns the
 * value part. Compare is overridden to look only at name parts, and it reads a null source as
 * empty.
 */
namespace LORDELIX.Common
{
	using System;
	
	public class CArrayString2 : CArrayString
	{
		public bool Set(int i, string var, string value)
		{
			return base.Set(i, var + sep + value);
		}
		public override string Get(int i)
		{
			string var = base.Get(i);
			if(var == null){
				return null;
			}
			int l = var.IndexOf(sep);
			if(l < 0){
				return var;
			}
			return var.Substring(0, l);
		}
		public string Get(string var)
		{
			int i = IndexOf(var);
			if(i >= 0){
				return GetData(i);
			}
			return null;
		}
		public string GetVar(int i)
		{
			return(Get(i));
		}
		public string GetData(int i)
		{
			string var = base.Get(i);
			if(var == null){
				return null;
			}
			int l = var.IndexOf(sep);
			if(l < 0){
				return null;
			}
			// A trailing separator means an empty value: Add("a") stores "a\n", so GetData returns
			// "" and not null. An entry with no separator returns null.
			if(l != var.Length - 1){
				return var.Substring(l + 1);
			}
			else{
				return "";
			}
		}
		public int Add(string var, string value = null, bool replaceexisting = false)
		{
			int i = replaceexisting ? IndexOf(var) : -1;
			if(i >= 0){
				Set(i, var, value);
			}
			else{
				base.Add(var + sep + value);
			}
			// Returns the replaced index, or -1 whenever the pair was appended instead.
			return i;
		}
		protected override int Compare(ref string source, ref string value)
		{
			string _value = value, _source = source ?? "";
			
			int l = _value.IndexOf(sep);
			if(l >= 0){
				_value = _value.Substring(0, l);
			}
			
			l = _source.IndexOf(sep);
			if(l >= 0){
				_source = _source.Substring(0, l);
			}
			return base.Compare(ref _source, ref _value);
		}
		public string _Get(int index)
		{
			// Reads the raw stored entry, name and value together, offset by m_shift, and gives
			// null outside 0..m_total-1.
			index += m_shift;
			if(index < 0 || index >= m_total){
				return null;
			}
			return this.Array[index];
		}
		
		/// <summary>
		/// Appends each raw entry of source as it is, skips nulls only when asked to, and returns
		/// how many entries were appended.
		/// </summary>
		public int CopyFrom(in CArrayString2 source, bool removenullentries = false)
		{
			int ret = 0;
			for(int i = 0; i < source.Length; i++){
				string _value = source._Get(i);
				if(!removenullentries || _value != null){
					base.Add(_value);
					ret++;
				}
			}
			return(ret);
		}
		
		private string sep = "\n";
		
		public CArrayString2() : base(7)
		{
		}
	}
}
