// Stand-in for the maker's Indigo.Framework (not available), written for this project:
// the exception base and the XML helpers that the GUI's save and load call.
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace Indigo.Framework
{
    public class CustomException : Exception
    {
        public CustomException(string message)
            : base(message)
        {
        }
    }
}

namespace Indigo.Framework.Xml
{
    public static class XmlExtensions
    {
        public static string AttributeToString(this XElement element, string name)
        {
            XAttribute attribute = element.Attribute(name);

            return attribute == null ? null : attribute.Value;
        }

        public static bool AttributeToBool(this XElement element, string name, bool defaultValue)
        {
            bool value;

            return bool.TryParse(element.AttributeToString(name), out value) ? value : defaultValue;
        }

        public static XElement ToXml(this Rectangle rectangle, string name)
        {
            return new XElement(name, new XAttribute("x", rectangle.X), new XAttribute("y", rectangle.Y),
                new XAttribute("width", rectangle.Width), new XAttribute("height", rectangle.Height));
        }

        public static KeyValuePair<string, object> Parse(this XElement element)
        {
            var rectangle = new Rectangle((int)element.Attribute("x"), (int)element.Attribute("y"),
                (int)element.Attribute("width"), (int)element.Attribute("height"));

            return new KeyValuePair<string, object>(element.Name.LocalName, rectangle);
        }
    }
}
