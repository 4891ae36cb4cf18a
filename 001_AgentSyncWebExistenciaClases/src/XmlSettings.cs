/*
 * Stores settings in an XML file at QuickSettings.FilePath, laid out as a Stellar root, an element
 * named after ApplicationName, one element per section and one per key. Each Set loads the whole
 * file, or starts a new document if the file does not exist. It then creates any missing
 * application and section elements, replaces the key element and saves the file again. Each Get
 * walks the same path and falls back to a default when the file or any element on the path is
 * missing. VRMode decides the shape of a key element, and GetValue must read the same shape
 * GetNewValue writes.
 */
using System;
using System.Configuration;
using System.Xml.Linq;

namespace AgentSyncWebExistencia.Clases
{
    internal class XmlSettings
    {
        private enum ValueReadability
        {
            Simple,
            ValueAsElement,
            ValueWithType
        }

        /// <summary>
        /// Changing VRMode changes both writing and reading. A value saved in Simple mode has no
        /// Value child, so reading it in ValueAsElement mode throws inside the Get methods and they
        /// return the default.
        /// </summary>
        private readonly ValueReadability VRMode = ValueReadability.Simple;
        /// <summary>
        /// Name of the marker attribute set on app, section and key elements; when isUndefined
        /// reports it empty or "undefined", no markers are written.
        /// </summary>
        private readonly string WordToIdentifyElements = "Type";

        /// <summary>
        /// With Simple mode and marker Type, key "Port" and value "80" give &lt;Port
        /// Type="Value"&gt;80&lt;/Port&gt;. ValueWithType gives &lt;Port
        /// Type="Value"&gt;&lt;Value&gt;80&lt;/Value&gt;&lt;Type&gt;System.String&lt;/Type&gt;&lt;/Port&gt;.
        /// Keys must be valid XML names, otherwise XElement throws XmlException.
        /// </summary>
        private XElement GetNewValue(string Key, string Value, string TypeFullName)
        {
            switch (VRMode)
            {
                case ValueReadability.Simple:
                    return StringExtensions.isUndefined(WordToIdentifyElements) ?
                    new XElement(Key, Value) :
                    new XElement(Key, new object[] {
                                        new XAttribute(WordToIdentifyElements, "Value"),
                                        Value });

                case ValueReadability.ValueAsElement:
                    return StringExtensions.isUndefined(WordToIdentifyElements) ?
                    new XElement(Key, new XElement("Value", Value)) :
                    new XElement(Key, new object[] {
                                        new XAttribute(WordToIdentifyElements, "Value"),
                                        new XElement("Value", Value) });

                case ValueReadability.ValueWithType:
                    return StringExtensions.isUndefined(WordToIdentifyElements) ?
                    new XElement(Key, new object[] {
                                        new XElement("Value", Value),
                                        new XElement("Type", TypeFullName) }) :
                    new XElement(Key, new object[] {
                                        new XAttribute(WordToIdentifyElements, "Value"),
                                        new XElement("Value", Value),
                                        new XElement("Type", TypeFullName) });

                default:
                    return null;
            }
        }

        public void Set(string Section, string Key, string Value)
        {
            XDocument SettingsFile;
            try
            {
                SettingsFile = XDocument.Load(QuickSettings.FilePath);
            }
            catch (System.IO.FileNotFoundException)
            {
                SettingsFile = new XDocument(new XElement("Stellar"));
            }

            XElement AppElement = SettingsFile.Root.Element(QuickSettings.ApplicationName);
            if (AppElement == null)
            {
                AppElement = new XElement(QuickSettings.ApplicationName);
                SettingsFile.Root.Add(AppElement);
                if (!StringExtensions.isUndefined(WordToIdentifyElements)) AppElement.SetAttributeValue(WordToIdentifyElements, "App");
            }

            XElement SectionElement = AppElement.Element(Section);
            if (SectionElement == null)
            {
                SectionElement = new XElement(Section);
                AppElement.Add(SectionElement);
                if (!StringExtensions.isUndefined(WordToIdentifyElements)) SectionElement.SetAttributeValue(WordToIdentifyElements, "Section");
            }

            XElement newValue = SectionElement.Element(Key);
            if (newValue == null)
            {
                newValue = GetNewValue(Key, Value, typeof(string).FullName);
                SectionElement.Add(newValue);
            }
            else
            {
                // The whole key element is replaced, so any attributes or children added to it by
                // hand are dropped.
                newValue.ReplaceWith(GetNewValue(Key, Value, typeof(string).FullName));
            }

            // The full file is rewritten on every call.
            SettingsFile.Save(QuickSettings.FilePath);
        }

        public void Set(SettingsPropertyValue Item)
        {
            // These attributes are read outside the try, so a property that never went through
            // Get(Section, Key, Property) throws here.
            string Section = Item.Property.Attributes["Section"].ToString();
            string Key = Item.Property.Attributes["Key"].ToString();

            XDocument SettingsFile;
            try
            {
                SettingsFile = XDocument.Load(QuickSettings.FilePath);
            }
            catch (System.IO.FileNotFoundException)
            {
                SettingsFile = new XDocument(new XElement("Stellar"));
            }

            XElement AppElement = SettingsFile.Root.Element(QuickSettings.ApplicationName);
            if (AppElement == null)
            {
                AppElement = new XElement(QuickSettings.ApplicationName);
                SettingsFile.Root.Add(AppElement);
                if (!StringExtensions.isUndefined(WordToIdentifyElements)) AppElement.SetAttributeValue(WordToIdentifyElements, "App");
            }

            XElement SectionElement = AppElement.Element(Section);
            if (SectionElement == null)
            {
                SectionElement = new XElement(Section);
                AppElement.Add(SectionElement);
                if (!StringExtensions.isUndefined(WordToIdentifyElements)) SectionElement.SetAttributeValue(WordToIdentifyElements, "Section");
            }

            XElement newValue = SectionElement.Element(Key);
            if (newValue == null)
            {
                newValue = GetNewValue(Key, Item.PropertyValue.ToString(), Item.Property.PropertyType.FullName);
                SectionElement.Add(newValue);
            }
            else
            {
                newValue.ReplaceWith(GetNewValue(Key, Item.PropertyValue.ToString(), Item.Property.PropertyType.FullName));
            }

            SettingsFile.Save(QuickSettings.FilePath);
        }

        public string Get(string Section, string Key, string CustomDefaultValue)
        {
            XDocument SettingsFile;
            try
            {
                SettingsFile = XDocument.Load(QuickSettings.FilePath);
                // A missing app, section or key element makes the chained Element calls return
                // null. The NullReferenceException this causes is caught below, so the default is
                // returned.
                return GetValue(SettingsFile.Root.Element(QuickSettings.ApplicationName).Element(Section).Element(Key)).ToString();
            }
            catch (System.IO.FileNotFoundException)
            {
                return CustomDefaultValue;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return CustomDefaultValue;
            }
        }

        private object GetValue(XElement Element)
        {
            switch(VRMode)
            {
                case ValueReadability.Simple:
                    // Element.Value joins the text of all descendants, so a Simple element reads
                    // back exactly its stored text.
                    return Element.Value;
                case ValueReadability.ValueAsElement:
                case ValueReadability.ValueWithType:
                    return Element.Element("Value").Value;
                default:
                    return null;
            }
        }

        public object Get(string Section, string Key, SettingsProperty Property)
        {
            XDocument SettingsFile;
            object Obj;
            try
            {
                SettingsFile = XDocument.Load(QuickSettings.FilePath);
                // Obj is the stored text on success, but on any failure it is the property's
                // DefaultValue object, which may not be a string.
                Obj = GetValue(SettingsFile.Root.Element(QuickSettings.ApplicationName).Element(Section).Element(Key));
            }
            catch (System.IO.FileNotFoundException)
            {
                Obj = Property.DefaultValue;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                Obj = Property.DefaultValue;
            }

            // Section and Key are recorded even when the lookup failed, so a later Set(Item) can
            // still locate or create the element.
            if (Property.Attributes["Section"] == null) Property.Attributes.Add("Section", Section);
            if (Property.Attributes["Key"] == null) Property.Attributes.Add("Key", Key);

            return Obj;
        }

        public object Get(SettingsProperty Property)
        {
            XDocument SettingsFile;
            try
            {
                SettingsFile = XDocument.Load(QuickSettings.FilePath);
                // Missing Section or Key attributes make ToString throw inside the try, so the
                // default is returned instead of an error.
                return GetValue(
                    SettingsFile.Root.Element(QuickSettings.ApplicationName)
                      .Element(Property.Attributes["Section"].ToString())
                           .Element(Property.Attributes["Key"].ToString()));
            }
            catch (System.IO.FileNotFoundException)
            {
                return Property.DefaultValue;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return Property.DefaultValue;
            }
        }
    }
}
