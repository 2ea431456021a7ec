// Stands in for the shared CommonUtils library (CommonUtils.OsFiles.XmlDocumentWrapper), which is
// not in this repository and which no registry serves. Only the members that the program calls are
// here; each call is handed to a System.Xml.XmlDocument.
using System.Xml;

namespace CommonUtils.OsFiles.XmlDocumentWrapper
{
    public interface IXmlDocumentWrapper
    {
        XmlDeclaration CreateXmlDeclaration(string version, string encoding, string standalone);
        XmlElement GetDocumentElement();
        XmlNode InsertBefore(XmlNode newChild, XmlNode refChild);
        XmlElement CreateElement(string name);
        XmlNode AppendChild(XmlNode newChild);
        void Save(string filename);
    }

    public class XmlDocumentWrapper : IXmlDocumentWrapper
    {
        private XmlDocument m_xmlDocument = new XmlDocument();

        public XmlDeclaration CreateXmlDeclaration(string version, string encoding, string standalone)
        {
            return m_xmlDocument.CreateXmlDeclaration(version, encoding, standalone);
        }

        public XmlElement GetDocumentElement()
        {
            return m_xmlDocument.DocumentElement;
        }

        public XmlNode InsertBefore(XmlNode newChild, XmlNode refChild)
        {
            return m_xmlDocument.InsertBefore(newChild, refChild);
        }

        public XmlElement CreateElement(string name)
        {
            return m_xmlDocument.CreateElement(name);
        }

        public XmlNode AppendChild(XmlNode newChild)
        {
            return m_xmlDocument.AppendChild(newChild);
        }

        public void Save(string filename)
        {
            m_xmlDocument.Save(filename);
        }
    }

    public interface IXmlDocumentWrapperProvider
    {
        IXmlDocumentWrapper GetXmlDocumentWrapper();
    }

    public class XmlDocumentWrapperProvider : IXmlDocumentWrapperProvider
    {
        public IXmlDocumentWrapper GetXmlDocumentWrapper()
        {
            return new XmlDocumentWrapper();
        }
    }
}
