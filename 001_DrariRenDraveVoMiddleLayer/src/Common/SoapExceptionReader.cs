using System;
using System.Xml;
using System.Web.Services.Protocols;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
    /// <summary>
    /// Class to parse SOAP exception caught from Web Services
    /// </summary>
    public class SoapExceptionReader
    {
        #region Variables
        /// <summary>
        /// Holds the exception as passed in, so callers can still reach the raw fault when none of
        /// the parsed fields were filled.
        /// </summary>
        private SoapException   m_OriginalException;
        private string          m_ErrorNumber;
        private string          m_ErrorSource;
        private string          m_ErrorMessage;
        /// <summary>
        /// Unlike the other three fields this one gets no default, so it stays null when parsing
        /// fails before the exception text is read.
        /// </summary>
        private string          m_ErrorException;
        #endregion

        #region Properties
        /// <summary>
        /// The error number reported by the host application
        /// </summary>
        public string ErrorNumber
        {
            get
            {
                return m_ErrorNumber;
            }
            set
            {
                m_ErrorNumber = value;
            }
        }

        /// <summary>
        /// The source of the error (eg authentication) 
        /// </summary>
        public string ErrorSource
        {
            get
            {
                return m_ErrorSource;
            }
            set
            {
                m_ErrorSource = value;
            }
        }

        /// <summary>
        /// The description of the error message at current user error level (user or development)
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return m_ErrorMessage;
            }
            set
            {
                m_ErrorMessage = value;
            }
        }

        /// <summary>
        /// String representation of general exception
        /// </summary>
        public string ErrorException
        {
            get
            {
                return m_ErrorException;
            }
            set
            {
                m_ErrorException = value;
            }
        }

        /// <summary>
        /// The original SOAP exception returned from the web service
        /// </summary>
        public SoapException OriginalException
        {
            get
            {
                return m_OriginalException;
            }
            set
            {
                m_OriginalException = value;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Read the error details from the given SOAP exception
        /// </summary>
        /// <param name="ex">SOAP exception caught</param>
        public SoapExceptionReader(SoapException ex)
        {
            m_OriginalException = ex;

            // Defaults
            m_ErrorNumber = string.Empty;
            m_ErrorSource = string.Empty;
            m_ErrorMessage = string.Empty;

            // Every lookup below can throw a null reference when the detail node or any element is
            // absent, and the catch turns that into the defaults.
            try
            {
                // Get reference to detail node
                XmlNode detailNode = ex.Detail;

                // Get our namespace manager
                XmlNamespaceManager ns = new XmlNamespaceManager(detailNode.OwnerDocument.NameTable);
                // The prefix only has to match the XPath queries below; what counts is the
                // namespace URI, which must equal the one the server writes into its fault detail.
                ns.AddNamespace("dravevo", "http://www.dravevo.example/");

                // Get reference to error node
                XmlNode errorNode = detailNode.SelectSingleNode("//dravevo:Error", ns);

                // Get individual error messages
                XmlNode errorNumberNode = errorNode.SelectSingleNode("//dravevo:ErrorNumber", ns);
                // The leading "//" searches the whole owner document rather than below errorNode,
                // so a matching element anywhere in the detail is picked up.
                XmlNode errorMessageNode = errorNode.SelectSingleNode("//dravevo:ErrorMessage", ns);
                XmlNode errorSourceNode = errorNode.SelectSingleNode("//dravevo:ErrorSource", ns);
                XmlNode errorExceptionNode = errorNode.SelectSingleNode("//dravevo:ErrorException", ns);

                // Set class variables
                m_ErrorNumber = errorNumberNode.InnerText;
                // Fields are assigned one at a time, so a missing element leaves the earlier ones
                // set and the later ones at their defaults.
                m_ErrorSource = errorSourceNode.InnerText;
                m_ErrorMessage = errorMessageNode.InnerText;
                m_ErrorException = errorExceptionNode.InnerText;
            }
            catch
            {
                // Not a dravevo exception
            }
        }
        #endregion
    }
}
