/*
 * Keeps the vk element's accountData children and the VK collection of login and password pairs in
 * step. Initialize rebuilds the collection from the existing elements, then attaches a
 * CollectionChanged handler, so only later additions and removals write to the XML. Each added
 * pair becomes an accountData element with login and password attributes, and each removed pair
 * deletes elements with the same login. Every such edit calls OnChanged, which leads ConfigHelper
 * to save the file.
 */
using Kindler.Config;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace Kindler.Config
{
    public sealed class WebAccountsConfigSection : ConfigSectionBase
    {
        private ObservableCollection<KeyValuePair<string, string>> _VK;


        public WebAccountsConfigSection( XmlNode webAccountsSection )
            : base( webAccountsSection )
        {
            Initialize();
        }

        #region Override members

        protected override void Initialize()
        {
            _VK = new ObservableCollection<KeyValuePair<string, string>>();

            // Guarantees a vk element so the handler's lookups of it do not return null. The node
            // comes from ConfigHelper so that it belongs to the same document.
            if ( ConfigXmlNode[ "vk" ] == null )
                ConfigXmlNode.AppendChild( ConfigHelper.CreateXmlElement( "vk" ) );

            foreach ( XmlNode child in ConfigXmlNode.ChildNodes )
            {
                switch ( child.Name )
                {
                    case "vk" :
                        InitializeVK( child );
                        break;
                }
            }

            // Attached after InitializeVK so that loading existing accounts does not append
            // duplicate elements.
            AttachChangedEventHandler();
        }

        #endregion //Override members

        #region Private methods

        private void AttachChangedEventHandler()
        {
            _VK.CollectionChanged += ( s, args ) =>
                                     {
                                         if ( args.NewItems.IsNotNull() && args.NewItems.Count > 0 )
                                         {
                                             foreach ( KeyValuePair<string, string> account in args.NewItems )
                                             {
                                                 var newAccountXmlElement = ConfigHelper.CreateXmlElement( "accountData" );
                                                 var newLoginXmlAttribute = ConfigHelper.CreateXmlAttribute( "login" );
                                                 // The pair's Key is the login and its Value is the
                                                 // password.
                                                 newLoginXmlAttribute.Value = account.Key;
                                                 var newPasswordXmlAttribute = ConfigHelper.CreateXmlAttribute( "password" );
                                                 newPasswordXmlAttribute.Value = account.Value;
                                                 
                                                 newAccountXmlElement.Attributes.Append( newLoginXmlAttribute );
                                                 newAccountXmlElement.Attributes.Append( newPasswordXmlAttribute );
                                                 
                                                 ConfigXmlNode[ "vk" ].AppendChild( newAccountXmlElement );

                                                 // Called once per account, so adding several
                                                 // accounts at once saves once for each account.
                                                 OnChanged();
                                             }
                                         }

                                         if ( args.OldItems.IsNotNull() && args.OldItems.Count > 0 )
                                         {
                                             foreach ( KeyValuePair<string, string> removedAccount in args.OldItems )
                                             {
                                                 // Elements are matched on the login attribute alone;
                                                 // the password is not compared.
                                                 foreach ( XmlNode account in ConfigXmlNode[ "vk" ].ChildNodes.OfType<XmlElement>() )
                                                 {
                                                     if ( account.Attributes[ "login" ].Value == removedAccount.Key )
                                                     {
                                                         ConfigXmlNode[ "vk" ].RemoveChild( account );

                                                         OnChanged();
                                                     }
                                                 } 
                                             }
                                         }
                                     };
        }

        private void InitializeVK( XmlNode childNode )
        {
            foreach ( XmlElement credentials in childNode.ChildNodes.OfType<XmlElement>() )
            {
                // GetAttribute returns an empty string for a missing attribute, so incomplete
                // elements still load.
                _VK.Add( new KeyValuePair<string, string>( credentials.GetAttribute( "login" ), credentials.GetAttribute( "password" ) ) );
            }
        }

        #endregion //Private methods

        /// <summary>
        /// The live collection: adding or removing pairs here edits the XML and triggers a save.
        /// </summary>
        public ObservableCollection<KeyValuePair<string, string>> VK { get { return _VK; } }
    }
}
