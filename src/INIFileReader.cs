/*
 * Reads attributes from an XML file, which is loaded once in the constructor and only if it
 * exists. Callers should check fileExists first, because readString uses the loaded document
 * without a null check.
 */
using System;
using System.IO;
using System.Xml;

namespace galneTra
{
    class INIFileReader
    {
        private String fileName;
        private XmlDocument doc;
        
        public INIFileReader(String fileName)
        {
            this.fileName = fileName;

            if (File.Exists(fileName))
            {
                this.doc = new XmlDocument();
                // With no resolver, external resources that the file refers to are not fetched
                // while it loads.
                doc.XmlResolver = null;
                doc.Load(fileName);
            }
        }

        public bool fileExists()
        {
            return (this.doc != null);
        }

        /// <summary>
        /// key is an XPath expression evaluated from the root element. A missing node or attribute
        /// gives defaultValue.
        /// </summary>
        public String readString(String key, String attrib, String defaultValue)
        {
            XmlNode node = doc.DocumentElement.SelectSingleNode(key);
            if (node == null)
                return defaultValue;

            XmlAttribute attribute = node.Attributes[attrib];
            if (attribute == null)
                return defaultValue;
            
            return attribute.InnerText;
        }
    }
}
