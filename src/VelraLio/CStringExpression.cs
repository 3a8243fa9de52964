/*
 * Keeps one entry-list string and reads or writes keyed values in it through a private
 * CStringService, which holds the separator and case settings. Get and Set pass the buffer field
 * by reference, so Set updates the stored buffer in place and later Get calls see the change.
 */
using System;

namespace VelraLio
{
    public class CStringExpression
    {
        string m_buffer = null;
        CStringService m_service = new CStringService();
     
        public CStringExpression(string buffer = null, string separator = ";")
        {
            // The separator is set before Buffer because the Buffer setter checks it to decide on
            // line-ending normalization.
            this.m_service.Separator = separator;
            this.Buffer = buffer;
        }

        public string Separator
        {
            get
            {
                return this.m_service.Separator;
            }
            set
            {
                this.m_service.Separator = value;
            }
        }

        public bool CaseSensitive
        {
            get
            {
                return this.m_service.CaseSensitive;
            }
            set
            {
                this.m_service.CaseSensitive = value;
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
                // With a newline separator, CRLF is folded to LF so a carriage return is not left
                // at the end of each value; changing Separator later does not re-run this.
                if (this.m_service.Separator == "\n" && value != null)
                { 
                    this.m_buffer = value.Replace("\r\n", "\n");
                }
                else
                {
                    this.m_buffer = value;
                }
                
            }
        }

        public string Get(string expression)
        {
            return this.m_service.GetExpression(ref this.m_buffer, expression);
        }

        public int GetInt(string expression, int undefvalue = 0)
        {

            string str = this.Get(expression);
            if (str != null)
            {
                // Text that is not an integer makes Convert.ToInt32 throw; only a missing key or a
                // null buffer yields undefvalue.
                return Convert.ToInt32(str);
            }
            return undefvalue;
        }

        public bool Set(string expression, string value = null, bool appendalways = false)
        {
            return this.m_service.SetExpression(ref this.m_buffer, expression, value, appendalways);
        }
    }
}
