using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaSchema {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://normetra.com/schemas/2011/12/Application.xsd", IsNullable=false)]
    public class CertificateCheckSettings {
        
        private Dictionary<string,SingleCertificateCheckSettings> m_map;

        private SingleCertificateCheckSettings defaultField;
        
        private SingleCertificateCheckSettings[] certificateField;

        /// <summary>
        /// Builds an index for fast lookup.
        /// </summary>
        public void BuildIndex()
        {
            if (m_map == null)
            {
                m_map = new Dictionary<string,SingleCertificateCheckSettings>();

                m_map[String.Empty] = (Default != null)?Default:new SingleCertificateCheckSettings();

                if (Certificate != null && Certificate.Length > 0)
                {
                    foreach (SingleCertificateCheckSettings certificate in Certificate)
                    {
                        if (String.IsNullOrEmpty(certificate.Thumbprint)) continue;                            
                        m_map[certificate.Thumbprint] = certificate;
                    }
                }
            }                
        }

        /// <summary>
        /// Finds the settings for the specified certificate.
        /// </summary>
        public SingleCertificateCheckSettings Find(string thumbprint)
        {
            if (String.IsNullOrEmpty(thumbprint))
            {
                return Default;
            }

            if (m_map == null)
            {
                BuildIndex();
            }

            SingleCertificateCheckSettings properties = null;

            if (!m_map.TryGetValue(thumbprint, out properties))
            {
                return Default;
            }

            return properties;
        }

        public SingleCertificateCheckSettings Default {
            get {
                return this.defaultField;
            }
            set {
                this.defaultField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Certificate")]
        public SingleCertificateCheckSettings[] Certificate {
            get {
                return this.certificateField;
            }
            set {
                this.certificateField = value;
            }
        }
    }
}
