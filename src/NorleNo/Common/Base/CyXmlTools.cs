/*
 * Provides XML helpers for applying an XSLT stylesheet to a file, checking a file or string
 * against its DTD, and escaping text for XML. Validation reports through m_isXMLValid, which
 * ValidateXmlString resets and MyValidationEventHandler overwrites on each problem, so the
 * returned value holds the last error seen or CyErr.Ok.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using System.IO;

namespace NorleNo.Common.Base
{
    public class CyXmlTools
    {
        /// <summary>
        /// Result of the current validation, shared by ValidateXmlString and the handler; it is
        /// only meaningful right after a validation call.
        /// </summary>
        CyErr m_isXMLValid = CyErr.Ok;
        /// <summary>
        /// Defaults to true, so validation errors are also written to the console unless Debug is
        /// turned off.
        /// </summary>
        bool m_debug = true;

        public bool Debug { get { return m_debug; } set { m_debug = value; } }

        /// <summary>
        /// Returns false without writing when either input file is missing; load and transform
        /// errors propagate as exceptions, so true means the output was written.
        /// </summary>
        public bool CyApplyXSLTransform(string xmlFile, string xsltFile, string outFile)
        {
            
                if (!File.Exists(xmlFile) || !File.Exists(xsltFile))
                {
                    return false;
                }
                // Load the XSL document.
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs in the input are allowed, but with a null resolver the reader loads no
                // external resources.
                settings.ProhibitDtd = false;
                settings.XmlResolver = null;
                using (XmlReader inFile = XmlReader.Create(xmlFile, settings))
                using (XmlWriter outXml = XmlWriter.Create(outFile))
                {
                // The true argument turns on debugging support in the compiled transform.
                XslCompiledTransform transformer = new XslCompiledTransform(true);
                transformer.Load(xsltFile);

                transformer.Transform(inFile, outXml);
                outXml.Close();
                }
            

            return true;
        }

        // Display any validation errors.
        public void MyValidationEventHandler(object sender, ValidationEventArgs args)
        {
            // Each event replaces the previous result, so only the last message survives.
            m_isXMLValid = new CyErr("Validation failed: {0}", args.Message);
            if (m_debug)
                Console.WriteLine("Validation event\n" + args.Message);
        }

        public CyErr ValidateXmlString(string xml)
        {
            // Reset first so an error from an earlier call is not reported again.
            m_isXMLValid = CyErr.Ok;
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ProhibitDtd = false;
            settings.XmlResolver = null;
            // Set the validation settings.
            settings.ValidationType = ValidationType.DTD;
            // With a handler attached, DTD validation errors go to the handler instead of being
            // thrown; only malformed XML reaches the catch below.
            settings.ValidationEventHandler += new ValidationEventHandler(MyValidationEventHandler);

            StringReader reader = new StringReader(xml);
            XmlReader xmlr = XmlReader.Create(reader, settings);
            try
            {
                while (xmlr.Read()) ;
                
            }
            catch (XmlException ex)
            {
                 m_isXMLValid = new CyErr(ex);
            }

            return m_isXMLValid;
        }

        public CyErr ValidateXmlFile(string filename)
        {
            // A missing file is reported as an error value, not as an exception.
            if (!File.Exists(filename))
                return new CyErr("file '{0}' does not exist",filename);

            // The whole file is read into memory and validated as a string.
            string xmlNoSchemaValidation = System.IO.File.ReadAllText(filename);
            return ValidateXmlString(xmlNoSchemaValidation);
        }

        
        /// <summary>
        /// Replaces the five XML special characters with entities and copies every other character
        /// unchanged; for example a&lt;b &amp; 'c' becomes a&amp;lt;b &amp;amp;
        /// &amp;apos;c&amp;apos;. A null argument throws at content.Length.
        /// </summary>
        public static string EscapeForXml(string content)
        {
            StringBuilder escaped = new StringBuilder(content.Length);
            for (int i = 0; i < content.Length; ++i)
            {
                switch (content[i])
                {
                    case '&':
                        escaped.Append("&amp;");
                        break;
                    case '<':
                        escaped.Append("&lt;");
                        break;
                    case '>':
                        escaped.Append("&gt;");
                        break;
                    case '"':
                        escaped.Append("&quot;");
                        break;
                    case '\'':
                        escaped.Append("&apos;");
                        break;
                    // '=' is copied unchanged, exactly as in the default branch.
                    case '=':
                        escaped.Append(content[i]);
                        break;
                    default:
                        escaped.Append(content[i]);
                        break;
                }
            }
            return escaped.ToString();
        }
    }

	
}
