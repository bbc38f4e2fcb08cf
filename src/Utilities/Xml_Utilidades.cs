using eFacturacionColombia_V2.Firma;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;

namespace CymeZa.Utilities
{
    /// <summary>
    /// Clase Utilidades Xml
    /// </summary>
    public class Xml_Utilidades
    {
        /// <summary>
        /// Documentos Xml
        /// </summary>
        private XmlDocument _xmlDocument;

        /// <summary>
        /// Nombre del Body Xml para poder tomar su atributo namespaceURI
        /// </summary>
        private string _nameBody;

        /// <summary>
        /// Getter de la Base Xml
        /// </summary>
        public string Xml_Base
        {
            get
            {
                // Serialized text with every ';amp;' collapsed to ';'. GetXml returns the same
                // text without this replacement.
                return _xmlDocument.InnerXml.Replace(";amp;", ";");
            }
        }

        /// <summary>
        /// Constructor Clase Xml
        /// </summary>
        /// <param name="version"></param>
        /// <param name="enconding">Tipo de codificacion de caracteres</param>
        /// <param name="standalone">False = Funciona declaraciones externas
        ///                          True = El xml no se toma como defectuoso por carecer de declaraciones</param>
        public Xml_Utilidades(string version = "1.0", string enconding = "UTF-8", string standalone = "no")
        {
            _xmlDocument = new XmlDocument();
            var declaracion = _xmlDocument.CreateXmlDeclaration(version, enconding, standalone);
            // The new document has no root yet, so DocumentElement is null and InsertBefore simply
            // appends the declaration. The body added by CreateBodyXml then follows it.
            _xmlDocument.InsertBefore(declaracion, _xmlDocument.DocumentElement);

        }

        /// <summary>
        /// Metodo crear el body del Xml
        /// </summary>
        /// <param name="nameBody">Nombre del body del xml</param>
        /// <param name="setAtributes">Listado de atributos para el body del xml con prefix, localName, namespaceURI, value, position, nameElement</param>
        public void CreateBodyXml(string nameBody, List<SetAtributeModel> setAtributes)
        {
            // Must run once before the other builders, since they find the body by this name. A
            // second call throws because a document accepts only one root element. The root has no
            // namespace; attributes given here, such as namespace declarations, are later read
            // back by name through GetnamespaceURI.
            _nameBody = nameBody;
            var BodyXml = _xmlDocument.CreateElement(string.Empty, nameBody, string.Empty);

            foreach (SetAtributeModel setAtribute in setAtributes)
            {
                BodyXml.SetAttribute(setAtribute.name, setAtribute.value);
            }

            _xmlDocument.AppendChild(BodyXml);
        }

        /// <summary>
        /// Actualizar Atributos de un Nodo Xml
        /// </summary>
        /// <param name="prefix">Prefijo</param>
        /// <param name="localName">Nombre del aributo</param>
        /// <param name="namespaceURI">namespaceURI del atributo</param>
        /// <param name="value">Valor del atributo</param>
        /// <param name="nameElement">Elemento a modificar</param>
        /// <param name="position">Posicion del elemento en caso de repetirse</param>
        public void SetAtributeXmlNode(string prefix, string localName, string namespaceURI, string value, string nameElement, int position = 0)
        {
            // Appending an attribute whose name already exists replaces the old one. A position
            // past the matches yields a null node and a NullReferenceException.
            var element = GetElementTagName(nameElement, position);
            var atributeXml = _xmlDocument.CreateAttribute(prefix, localName, namespaceURI);

            atributeXml.Value = value;
            element.Attributes.Append(atributeXml);
        }

        /// <summary>
        /// Obtener un namespaceURI desde un elemento
        /// </summary>
        /// <param name="params">namespaceURI,position</param>
        /// <returns></returns>
        public string GetnamespaceURI(string namespaceURI, int position = 0)
        {
            // The argument is an attribute name on the body element, and that attribute's value is
            // returned. A missing attribute or a position beyond the bodies throws
            // NullReferenceException.
            XmlNodeList nodeListBody = _xmlDocument.GetElementsByTagName(_nameBody);
            return nodeListBody[position].Attributes[namespaceURI].Value;
        }

        /// <summary>
        /// Obetenr nodo a partir de su nombre
        /// </summary>
        /// <param name="params">NameElement,position</param>
        /// <returns></returns>
        public XmlNode GetElementTagName(string nameElement, int Position)
        {
            // Matches the qualified name, prefix included, anywhere in the document, in document
            // order. Returns null when Position is beyond the matches.
            XmlNodeList nodeListBody = _xmlDocument.GetElementsByTagName(nameElement);
            return nodeListBody[Position];
        }

        /// <summary>
        /// Crear Elemento a el Body del Xml
        /// </summary>
        /// <param name="prefix">Prefijo de elemento</param>
        /// <param name="localName">definicion Namespaces</param>
        /// <param name="namespaceURI">Valor para localName</param>
        /// <param name="positionUri">Posicioin del valor de namespaceURI Xml contra la lista de nodoListBody</param>
        /// <param name="setAtributes">Atributos a asignar</param>
        /// <param name="note">Valor de Nodo</param>
        public void CreateElementForBody(string prefix, string localName, string namespaceURI,
            int positionUri = 0, List<SetAtributeModel> setAtributes = null, string note = " ")
        {
            // The namespace is the value of the body attribute named by namespaceURI. The default
            // note of one space gives the element a text child, so it is never written as an empty
            // tag. Children go to the first body element in call order.
            XmlElement newElement = _xmlDocument.CreateElement(prefix, localName, GetnamespaceURI(namespaceURI, positionUri));

            if (setAtributes != null)
            {
                foreach (SetAtributeModel setAtribute in setAtributes)
                {
                    newElement.SetAttribute(setAtribute.name, setAtribute.value);
                }
            }

            XmlText valor = _xmlDocument.CreateTextNode(note);
            newElement.AppendChild(valor);

            XmlNode nodeModifica = GetElementTagName(_nameBody, 0);
            nodeModifica.AppendChild(newElement);
        }

        /// <summary>
        /// Crear Elemento a el Body del Xml, fijando el Xmlns
        /// </summary>
        /// <param name="localName">definicion Namespaces</param>
        /// <param name="setAtributes">Atributos a asignar</param>
        /// <param name="note">Valor de Nodo</param>
        public void CreateElementForBodyNomina(string localName,
            List<SetAtributeModel> setAtributes = null, string note = " ")
        {
            // Created with no prefix or namespace, unlike CreateElementForBody. It becomes the
            // last child of the first body element.
            XmlElement newElement = _xmlDocument.CreateElement(localName);
            if (setAtributes != null)
            {
                foreach (SetAtributeModel setAtribute in setAtributes)
                {
                    newElement.SetAttribute(setAtribute.name, setAtribute.value);
                }
            }

            XmlText valor = _xmlDocument.CreateTextNode(note);
            newElement.AppendChild(valor);

            XmlNode nodeModifica = GetElementTagName(_nameBody, 0);
            nodeModifica.AppendChild(newElement);
        }

        /// <summary>
        /// Crear Elemento a un Hijo del Xml
        /// </summary>
        /// <param name="prefix">Prefijo de elemento</param>
        /// <param name="localName">definicion Namespaces</param>
        /// <param name="namespaceURI">Valor para localName</param>
        /// <param name="nameElement">Elemento Hijo a asignar el valor del elemento</param>
        /// <param name="position">Posicion del nombre del elemento en caso de que se repita</param>
        /// <param name="setAtributes">Atributos a asignar al elemento</param>
        /// <param name="note">Valor del elemento</param>
        public void CreateElementForChild(string nameElement, int position,
            string prefix, string localName, string namespaceURI,
            List<SetAtributeModel> setAtributes = null, string note = " ")
        {
            var element = GetElementTagName(nameElement, position);
            // The namespace is always read from the first body element, whatever position selects
            // for the parent.
            XmlElement newElement = _xmlDocument.CreateElement(prefix, localName, GetnamespaceURI(namespaceURI, 0));
            if (setAtributes != null)
            {
                foreach (SetAtributeModel setAtribute in setAtributes)
                {
                    newElement.SetAttribute(setAtribute.name, setAtribute.value);
                }
            }

            XmlText valor = _xmlDocument.CreateTextNode(note);
            newElement.AppendChild(valor);

            element.AppendChild(newElement);
        }

        /// <summary>
        /// Crear Elemento a un Hijo del Xml, fijando el Xmlns
        /// </summary>
        /// <param name="localName">definicion Namespaces</param>
        /// <param name="nameElement">Elemento Hijo a asignar el valor del elemento</param>
        /// <param name="position">Posicion del nombre del elemento en caso de que se repita</param>
        /// <param name="setAtributes">Atributos a asignar al elemento</param>
        /// <param name="note">Valor del elemento</param>
        public void CreateElementForChildNomina(string nameElement, int position,
            string localName, List<SetAtributeModel> setAtributes = null, string note = " ")
        {
            var element = GetElementTagName(nameElement, position);
            // No prefix or namespace. The parent is the position-th element with that tag name
            // anywhere in the document.
            XmlElement newElement = _xmlDocument.CreateElement(localName);
            if (setAtributes != null)
            {
                foreach (SetAtributeModel setAtribute in setAtributes)
                {
                    newElement.SetAttribute(setAtribute.name, setAtribute.value);
                }
            }

            XmlText valor = _xmlDocument.CreateTextNode(note);
            newElement.AppendChild(valor);

            element.AppendChild(newElement);
        }

        /// <summary>
        /// Metodo Obtener Xml desde la Clase
        /// </summary>
        /// <returns>Xml String</returns>
        public string GetXml()
        {
            // Raw serialized text. Xml_Base applies the ';amp;' replacement on top of this.
            return _xmlDocument.InnerXml;
        }

        /// <summary>
        /// Metodo Firmar un Xml
        /// Usa la Hibreria Firma Electronica de FcolombiaV2
        /// </summary>
        /// <param name="param1">PathCertificado,ClaveCertificado,PathXmlFirmado</param>
        /// <param name="XmlFirmar">Xml a firmar</param>
        /// <returns></returns>
        public string FirmarXml_FcolombiaEventos(string pathCertificado, string claveCertificada, string pathXml, string XmlFirmar = null)
        {
            try
            {

                // Pass the certificate path without extension, because '.p12' is appended here.
                var firmaFcolombia = new FirmaElectronica
                {
                    RolFirmante = RolFirmante.Emisor,
                    RutaCertificado = pathCertificado + ".p12",
                    ClaveCertificado = claveCertificada
                };

                // Uses XmlFirmar when given, otherwise the built document with the same ';amp;'
                // replacement as Xml_Base. The save indents the output and drops repeated
                // namespace declarations, so the signed text can differ from InnerXml in
                // whitespace.
                XDocument xDocument = XDocument.Parse(XmlFirmar == null ? _xmlDocument.InnerXml.Replace(";amp;", ";") : XmlFirmar);
                xDocument.Save(pathXml, SaveOptions.OmitDuplicateNamespaces);

                var FileToSign = new FileInfo(pathXml);

                // The signed bytes overwrite pathXml. On any failure null is returned, and pathXml
                // may still hold the unsigned copy saved above.
                byte[] signedEvent = firmaFcolombia.FirmarEvento(FileToSign, DateTime.Now, 2);
                File.WriteAllBytes(pathXml, signedEvent);

                return Convert.ToBase64String(signedEvent);

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Metodo Firmar un Xml
        /// Usa la Hibreria Firma Electronica de FcolombiaV2
        /// </summary>
        /// <param name="param1">PathCertificado,ClaveCertificado,PathXmlFirmado</param>
        /// <param name="XmlFirmar">Xml a firmar</param>
        /// <returns></returns>
        public string FirmarXml_FcolombiaAjusteNomina(string pathCertificado, string claveCertificada, string pathXml, string XmlFirmar = null)
        {
            try
            {

                var firmaFcolombia = new FirmaElectronica
                {
                    RolFirmante = RolFirmante.Emisor,
                    RutaCertificado = pathCertificado + ".p12",
                    ClaveCertificado = claveCertificada
                };

                // Unlike the events signer, the built document is used without the ';amp;'
                // replacement.
                XDocument xDocument = XDocument.Parse(XmlFirmar == null ? _xmlDocument.InnerXml : XmlFirmar);
                xDocument.Save(pathXml, SaveOptions.OmitDuplicateNamespaces);

                var FileToSign = new FileInfo(pathXml);

                // The signed bytes replace the saved file. Any failure returns null.
                byte[] signedDocument = firmaFcolombia.FirmarAjusteNominaIndividual(FileToSign, DateTime.Now, 1);
                File.WriteAllBytes(pathXml, signedDocument);

                return Convert.ToBase64String(signedDocument);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Metodo Firmar un Xml
        /// Usa la Hibreria Firma Electronica de FcolombiaV2
        /// </summary>
        /// <param name="param1">PathCertificado,ClaveCertificado,PathXmlFirmado</param>
        /// <param name="XmlFirmar">Xml a firmar</param>
        /// <returns></returns>
        public string FirmarXml_FcolombiaDocumentos(string pathCertificado, string claveCertificada, string pathXml, string XmlFirmar = null)
        {
            try
            {

                var firmaFcolombia = new FirmaElectronica
                {
                    RolFirmante = RolFirmante.Emisor,
                    RutaCertificado = pathCertificado + ".p12",
                    ClaveCertificado = claveCertificada
                };

                // The built document is used without the ';amp;' replacement, as in the payroll
                // signer.
                XDocument xDocument = XDocument.Parse(XmlFirmar == null ? _xmlDocument.InnerXml : XmlFirmar);
                xDocument.Save(pathXml, SaveOptions.OmitDuplicateNamespaces);

                var FileToSign = new FileInfo(pathXml);

                // Same save, sign and overwrite flow as the other signers, through FirmarFactura.
                byte[] signedDocument = firmaFcolombia.FirmarFactura(FileToSign, DateTime.Now, 2);
                File.WriteAllBytes(pathXml, signedDocument);

                return Convert.ToBase64String(signedDocument);

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Metodo Obtener Un Nodo
        /// </summary>
        /// <param name="params">xmlConsulta,nameXmlNode,position</param>
        /// <returns></returns>
        public string GetValueNodeXml(string xmlConsulta, string nameXmlNode, int position = 0)
        {
            // Callers must tell three outcomes apart. null means the tag is absent or its content
            // is blank. An empty string means the text did not parse or position is beyond the
            // matches. Otherwise the match's inner markup is returned, not only its text.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlConsulta); 
                XmlNodeList nodeListBody = doc.GetElementsByTagName(nameXmlNode.Trim());
                if (nodeListBody.Count < 1)
                    return null;

                if (nodeListBody[position].InnerXml.Trim().Length < 1)
                    return null;

                return nodeListBody[position].InnerXml;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Metodo Obtener el valor de un atributo de un Nodo
        /// </summary>
        /// <param name="params">xmlConsulta,nameXmlNode,nameAttribute,position</param>
        /// <returns></returns>
        public string GetValueAttributeXml(string xmlConsulta, string nameXmlNode, string nameAttribute, int position = 0)
        {
            // Returns null for a missing node or attribute. Returns an empty string for unparsable
            // text or a position beyond the matches.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlConsulta);             
                XmlNodeList nodeListBody = doc.GetElementsByTagName(nameXmlNode.Trim());
                if (nodeListBody.Count < 1)
                    return null;

                XmlAttribute nodeAttribute = nodeListBody[position].Attributes[nameAttribute];
                if (nodeAttribute != null)
                {
                    return nodeAttribute.Value;
                }

                return null;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Metodo actualizar Xml existente
        /// </summary>
        /// <param name="params">path Xml necesario para cambiar, nameXmlNodeConsulta</param>
        /// <returns></returns>
        public string AddAtributeXmlExisting(string xmlConsulta = "",
            string nameXmlNodeConsulta = "", int positionConsulta = 0,
            List<SetAtributeXmlExistingModel> setAtributes = null)
        {
            // Works on a fresh copy of xmlConsulta and returns the new text. Returns an empty
            // string when parsing fails, the node is missing or setAtributes is null. Attributes
            // with an existing name are replaced.
            try
            {
                
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlConsulta);
                XmlNodeList nodeListBody = doc.GetElementsByTagName(nameXmlNodeConsulta);

                XmlNode nodeConsulta = nodeListBody[positionConsulta];
                
                foreach (var setAtribute in setAtributes)
                {
                    var atributeXml = doc.CreateAttribute(setAtribute.prefix, setAtribute.localName, setAtribute.namespaceURI);
                    atributeXml.Value = setAtribute.value;
                    nodeConsulta.Attributes.Append(atributeXml );
                }

                return doc.InnerXml;

            }
            catch (Exception)
            {
                return "";

            }

        }

    }

    #region Models XmlModels

    /// <summary>
    /// Modelo de atributos para crear el Body del documento xml
    /// </summary>
    public class SetAtributeModel
    {
        public string name { get; set; }
        public string value { get; set; }
    }

    public class SetAtributeXmlExistingModel
    {
        public string prefix { get; set; }
        public string localName { get; set; }
        public string namespaceURI { get; set; }
        public string value { get; set; }
        public string nameElement { get; set; }
        public string position { get; set; }
    }

    #endregion

}
