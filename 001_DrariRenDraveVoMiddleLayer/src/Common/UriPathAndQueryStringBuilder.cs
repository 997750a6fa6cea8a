/*
 * Builds a relative URL by appending name=value pairs to a page path. The first pair is joined
 * with '?' and later pairs with '&'.
 */
using System;
using System.Text;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// Creates a string with a url path and query string section.
    /// </summary>
    public class UriPathAndQueryStringBuilder
    {
        private string m_Page;
        private StringBuilder m_PathAndQuery;

        private UriPathAndQueryStringBuilder() { }

        public UriPathAndQueryStringBuilder(string page)
        {
            m_Page = page;
            m_PathAndQuery = new StringBuilder(page);
        }

        public override string ToString()
        {
            return m_PathAndQuery.ToString();
        }

        public void Append(string name, string value) 
        {
            Append(name, value, true);
        }

        public void Append(string name, string value, bool escape) 
        {
            // The separator depends on whether anything has been appended yet. "list.aspx" plus
            // ("a", "x y") gives "list.aspx?a=x%20y", and a further ("b", "1") adds "&b=1".
            if (m_PathAndQuery.ToString() == m_Page)
            {
                m_PathAndQuery.Append("?");
            }
            else 
            {
                m_PathAndQuery.Append("&");
            }

            if (escape)
            {
                value = Uri.EscapeDataString(value);
            }

            // Only the value is escaped; the name goes in as given.
            m_PathAndQuery.AppendFormat("{0}={1}", name, value);
        }
    }
}
