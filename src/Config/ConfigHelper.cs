/*
 * Holds the application's XML configuration in one static document, stored as
 * Config\kindler.config under App.RootFolder. WhenConfigLoaded must run before WebAccounts is
 * used: it parses the file if present, and otherwise creates the directory, loads a default
 * document and saves it. InitializeSections wraps the webAccounts element in a
 * WebAccountsConfigSection and subscribes to its Changed event, so each edit to a section rewrites
 * the whole file. Sections build new nodes through CreateXmlElement and CreateXmlAttribute so that
 * those nodes belong to this same document.
 */
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace Kindler.Config
{
    public static class ConfigHelper
    {
        #region Private members

        private static readonly iAsyncTextReader _asyncTextReader = new AsyncTextReader();        
        private static readonly string _pathToConfigFile = string.Format( "{0}{1}", App.RootFolder, @"\Config\kindler.config" );

        /// <summary>
        /// With no resolver, loading does not fetch external DTDs or entities.
        /// </summary>
        private static XmlDocument _config = new XmlDocument { XmlResolver = null };

        #endregion //Private members


        #region Public members

        public static async Task WhenConfigLoaded()
        {
            if ( File.Exists( _pathToConfigFile ) )
            {
                _config.LoadXml( await _asyncTextReader.WhenReaded( _pathToConfigFile, Encoding.UTF8 ) );

                InitializeSections( _config );
            }
            else
            {
                CreateConfigDirectory();
                CreateEmptyConfigFile();
            }
        }

        #endregion //Public members



        #region Private Methods

        private static void InitializeSections( XmlDocument config )
        {
            // Assumes a root element named configuration; without it the indexer returns null and
            // this line throws.
            if ( config[ "configuration" ][ "webAccounts" ] == null )
                config[ "configuration" ].AppendChild( CreateXmlElement( "webAccounts" ) );

            foreach ( XmlNode child in config[ "configuration" ] )
            {
                switch ( child.Name )
                {
                    case "webAccounts" :
                        _webAccounts = new WebAccountsConfigSection( child );
                        _webAccounts.Changed += configSection_Changed;
                        break;
                }
            }
        }

        private static void CreateConfigDirectory()
        {
            Directory.CreateDirectory( string.Format( "{0}\\{1}", App.RootFolder, @"Config" ) );
        }

        private static void CreateEmptyConfigFile()
        {
            var emptyConfig = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <webAccounts>
    <vk />
  </webAccounts>
</configuration>";

            _config.LoadXml( emptyConfig );
            InitializeSections( _config );

            // Writes the default document so the file exists on the next start.
            Save();
        }

        #endregion //Private Methods

        #region Handlers

        private static void configSection_Changed( object sender, System.EventArgs e )
        {
            Save();
        }

        #endregion //Handlers

        /// <summary>
        /// Null until WhenConfigLoaded has finished.
        /// </summary>
        public static WebAccountsConfigSection WebAccounts { get { return _webAccounts; } }

        public static void Save()
        {
            // File.Create overwrites any existing file before the document is written.
            using ( var fileStream = File.Create( _pathToConfigFile ) )
            {
                _config.Save( fileStream );
            }
        }

        public static XmlNode CreateXmlElement( string elementName )
        {
            return _config.CreateElement( elementName );
        }

        public static XmlAttribute CreateXmlAttribute( string attName )
        {
            return _config.CreateAttribute( attName );
        }

        #region Sections

        private static WebAccountsConfigSection _webAccounts;

        #endregion //Sections
    }
}
