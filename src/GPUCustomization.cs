/*
 * Holds two machine-customization choices as enum values and fills them from an optional XML file.
 * The constructor and load both reset to the standard values first; load then overrides each value
 * whose node is present, so a missing file or node leaves the default in place.
 */
using System;

namespace galneTra
{
    public class GPUCustomization
    {
        public enum eTOTCOUNT : int
        {
            standard = 0,
            onlyTotals = 1
        }

        public enum eFREEVEND : int
        {
            standard = 0
        }


        private eTOTCOUNT custom_totcount;
        private eFREEVEND custom_freevend;

        public eTOTCOUNT getCustomization_TotCount()
        {
            return custom_totcount;
        }

        public eFREEVEND getCustomization_Freevend()
        {
            return custom_freevend;
        }

        public GPUCustomization()
        {
            setDefault();
        }
        
        public void setDefault()
        {
            custom_totcount = eTOTCOUNT.standard;
            custom_freevend = eFREEVEND.standard;
        }

        /// <summary>
        /// Node text is parsed with int.Parse and cast to the enum as it is; for example
        /// &lt;totcount&gt; 1 &lt;/totcount&gt; becomes onlyTotals.
        /// </summary>
        public void load(string calvivelFolderNoSlash)
        {
            setDefault();

            string path = calvivelFolderNoSlash + "/calvivelCustomization/customization.xml";

            System.Xml.XmlDocument xml = new System.Xml.XmlDocument();

            try
            {
                // Any load failure, such as a missing file or malformed XML, ends the method with
                // the defaults already set.
                xml.Load(path);
            }
            catch
            {
                return;
            }

            string value="";
            if (priv_getNodeValue(xml, "//customization/totcount", ref value))
            {
                custom_totcount = (eTOTCOUNT)int.Parse(value);
            }

            if (priv_getNodeValue(xml, "//customization/freevend", ref value))
            {
                custom_freevend = (eFREEVEND)int.Parse(value);
            }

        }

        /// <summary>
        /// Returns false and leaves out_value untouched when the XPath matches nothing; otherwise
        /// gives the trimmed inner text of the first match.
        /// </summary>
        private bool priv_getNodeValue(System.Xml.XmlDocument xml, string path, ref string out_value)
        {
            System.Xml.XmlNode node = xml.SelectSingleNode(path);

            if (node == null)	//non trovato
            {
                return false;
            }

            out_value = node.InnerText.Trim();
            return true;
        }



    }
}
