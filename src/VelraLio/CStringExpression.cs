using System;

namespace VelraLio
{
    public class CStringExpression
    {
        string m_buffer = null;
        CStringService ss = new CStringService();
     
        public CStringExpression(string buffer = null, string separator = ";")
        {
            this.ss.Separator = separator;
            this.Buffer = buffer;
        }

        public string Separator
        {
            get
            {
                return this.ss.Separator;
            }
            set
            {
                this.ss.Separator = value;
            }
        }

        public bool CaseSensitive
        {
            get
            {
                return this.ss.CaseSenstive;
            }
            set
            {
                this.ss.CaseSenstive = value;
            }
        }

        public string Buffer
        {
            get
            {
                return m_buffer;
            }
            set
            {
                // Windows line breaks are reduced to "\n" so that each line ends with the
                // one-character separator and no '\r' is left in values.
                if (this.ss.Separator == "\n" && value != null)
                { 
                    this.m_buffer = value.Replace("\r\n", "\n");
                }
                else
                {
                    this.m_buffer = value;
                }
                
            }
        }

        /// <summary>
        /// Reads through the service, so separator decoding and case rules apply.
        /// </summary>
        public string Get(string expression)
        {
            return this.ss.GetExpression(ref this.m_buffer, expression);
        }

        public int GetInt(string expression, int undefvalue = 0)
        {

            string str = this.Get(expression);
            // undefvalue is used only when the key is absent. A present but non-numeric value
            // makes Convert.ToInt32 throw.
            if (str != null)
            {
                return Convert.ToInt32(str);
            }
            return undefvalue;
        }

        /// <summary>
        /// A null value removes the key. The result is false when nothing could be set or removed.
        /// </summary>
        public bool Set(string expression, string value = null, bool appendalways = false)
        {
            return this.ss.SetExpression(ref this.m_buffer, expression, value, appendalways);
        }
    }
}
