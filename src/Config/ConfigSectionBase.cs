/*
 * Base for a configuration section that wraps one node of the shared XML document. Subclasses edit
 * that node and call OnChanged, whose Changed event ConfigHelper handles by saving. The contract
 * invariant requires the node to be non-null.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics.Contracts;
using System.Xml;

namespace Kindler.Config
{
    public abstract class ConfigSectionBase
    {
        private readonly XmlNode _xmlNode;

        protected ConfigSectionBase( XmlNode xmlNode )
        {
            _xmlNode = xmlNode;
        }

        public event EventHandler Changed;

        protected void OnChanged()
        {
            if ( Changed != null )
                Changed( this, new EventArgs() );
        }

        public XmlNode ConfigXmlNode { get { return _xmlNode; } }
        
        protected abstract void Initialize();

        [ContractInvariantMethod]
        private void ObjectInvariant()
        {
            Contract.Invariant( _xmlNode.IsNotNull() );
        }
    }
}
