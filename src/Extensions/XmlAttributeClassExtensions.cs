/*
 * Creates an attribute owned by the given document and sets its value in the same call, so it can
 * be attached to that document's elements.
 */
using System;
using System.Diagnostics.Contracts;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace Kindler.Extensions
{
    public static class XmlAttributeClassExtensions
    {
        [System.Diagnostics.Contracts.Pure]
        public static XmlAttribute CreateKeyValueAttribute(this XmlDocument @this, String key, String value)
        {
            var attribute = @this.CreateAttribute(key);
            attribute.Value = value;
            return attribute;
        }
    }
}
