/*
 * Creates an element in the given document in one call. Inner text is set only when it is
 * supplied, and each given attribute node is attached; a null or empty attribute array adds none.
 */
using System;
using System.Xml;

namespace Kindler.Extensions
{
    public static class XmlDocumentClassExtensions
    {
        [System.Diagnostics.Contracts.Pure]
        public static XmlElement CreateComplexElement(this XmlDocument @this, String elementName,
            String innerText = null, params XmlAttribute[] attributes)
        {
            var element = @this.CreateElement(elementName);
            if (!innerText.IsNull())
            {
                element.InnerText = innerText;
            }
            if (!attributes.IsNull() && attributes.Length != 0)
            {
                foreach (var attribute in attributes)
                {
                    // If two nodes share a name, SetAttributeNode replaces the earlier one, so the
                    // later node wins.
                    element.SetAttributeNode(attribute);
                }
            }
            return element;
        }
    }
}
