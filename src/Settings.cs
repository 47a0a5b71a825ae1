/*
 * Holds the application's settings and localization state in static fields that the static
 * constructor fills once, before any member is used. The constructor first builds a table of
 * cultures and drops languages whose culture or satellite resource assembly is unavailable. It
 * then reads key/value pairs from settings.xml beside the assembly into a scratch collection. Each
 * value is validated and passed through its property setter into the shared collection, so invalid
 * or missing entries become defaults. Properties read and write that collection as strings,
 * GetString resolves resources through the current culture, and Save writes the collection back in
 * the XML shape the constructor reads.
 */
namespace SmartMahjongg
{
   using System;
   using System.IO;
   using System.Text;
   using System.Resources;
   using System.Reflection;
   using System.Globalization;
   using System.Collections;
   using System.Xml;
   using System.Collections.Specialized;
   using System.Text.RegularExpressions;

   /// <summary>
   /// Class that provide access to the settings of the application.
   /// </summary>
   public sealed class Settings
   {
      /// <summary>
      /// Full path of settings.xml in the assembly's directory, used both when reading and by Save.
      /// </summary>
      private static string _configfile;
      /// <summary>
      /// Validated settings as string pairs; every typed property stores and reads its value here,
      /// and Save writes exactly these contents.
      /// </summary>
      private static NameValueCollection _settings;
      /// <summary>
      /// Pairs of short language code and the specific culture name created for it; the short codes
      /// become the keys of _cultures and are the values Language accepts.
      /// </summary>
      private static string[][] _languages = {
            new string[] {"de", "de-DE"},    // Germany
            new string[] {"en", "en-US"},    // English
            new string[] {"es", "es-ES"},    // Spain
            new string[] {"fr", "fr-FR"},    // France
            new string[] {"he", "he-IL"},    // Israel
            new string[] {"it", "it-IT"},    // Italy
            new string[] {"pl", "pl-PL"},    // Poland
            new string[] {"ru", "ru-RU"},    // Russia
            new string[] {"sk", "sk-SK"}     // Slovakia
      };

      private static ResourceManager _resmgr;
      private static Assembly _executingassembly;

      /// <summary>
      /// Culture used by GetString; it starts as the UI culture and changes only when Language is
      /// set to a supported code.
      /// </summary>
      private static CultureInfo _currentculture;
      /// <summary>
      /// Short codes that passed LanguageIsSupported; the SupportedLanguages property hands out
      /// this list itself.
      /// </summary>
      private static ArrayList _supportedlanguages;
      /// <summary>
      /// Maps each short code to its CultureInfo, or to null when creation failed;
      /// LanguageIsSupported removes rejected codes, so a missing key means unsupported.
      /// </summary>
      private static Hashtable _cultures;
      /// <summary>
      /// Public and writable; the static constructor starts it at -1.
      /// </summary>
      public static int GameNumber;


      /// <summary>
      /// Constructor
      /// </summary>
      private Settings()
      {
         return;
      }


      static Settings()
      {
         LogManager.Write("Enter Settings.Settings()");

         // Important values
         _executingassembly = Assembly.GetExecutingAssembly();

         // Resources are looked up under the base name "<assembly name>.Resources" in this
         // assembly and its satellite assemblies.
         _resmgr = new ResourceManager(_executingassembly.GetName().Name + ".Resources", _executingassembly);

         LogManager.Write("ResourceManager successfully created.");

         _currentculture = CultureInfo.CurrentUICulture;
         _cultures = new Hashtable();
         _supportedlanguages = new ArrayList();

         foreach( string[] language in _languages )
         {
            CultureInfo c;
            try {
               // CreateSpecificCulture turns each code into a full culture, for example "de-DE"; a
               // failure is logged and stored as null so the loop keeps going.
               c = CultureInfo.CreateSpecificCulture(language[1]);
               LogManager.Write("CultureInfo '"+language[0]+"' successfully created.");
            }
            catch( Exception ex ) {
               c = null;
               LogManager.Write("Failed to create CultureInfo '"+language[0]+"'! "+ex.ToString());
            }
            // The code must be in _cultures before the check below, because LanguageIsSupported
            // returns false for unknown keys and removes null or unbacked entries again.
            _cultures.Add(language[0], c);
            if( LanguageIsSupported(language[0]) )
            {
               _supportedlanguages.Add(language[0]);
               LogManager.Write("Language '"+language[0]+"' is supported.");
            }
            else
            {
               LogManager.Write("Language '"+language[0]+"' isn't supported!");
            }
         }

         // The config file
         NameValueCollection settings = new NameValueCollection();
         // The local collection above holds raw file values; only values that pass validation
         // reach _settings, through the property setters.
         _settings = new NameValueCollection();
         _configfile = Path.Combine(Path.GetDirectoryName(_executingassembly.Location), "settings.xml");

         // Read values from Settings file
         if( File.Exists(_configfile) )
         {
            try
            {
               XmlDocument doc = new XmlDocument();
               doc.Load(_configfile);
               XmlElement root = doc.DocumentElement;
               // Entries come from the children of the root's first child element, matching the
               // configuration/appSettings/add layout Save writes; nodes without a key attribute
               // are skipped and a missing value attribute becomes an empty string.
               XmlNodeList list = root.ChildNodes.Item(0).ChildNodes;
               foreach( XmlNode node in list )
               {
                  if( node.Attributes.GetNamedItem("key") != null ) {
                     if( node.Attributes.GetNamedItem("value") != null ) {
                        settings.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
                     }
                     else {
                        settings.Add(node.Attributes["key"].Value, "");
                     }
                  }
               }
               LogManager.Write("Settings file successfully read.");
            }
            catch( Exception ex )
            {
               // Any exception, such as a malformed file or a root with no children, is logged and
               // reading stops; entries added before it stay in the local collection and still go
               // through validation below.
               LogManager.Write("EXCEPTION while reading Settings file : "+ex.ToString());
               LogManager.Write("Unable to read Settings file. Will continue with default values.");
            }
         }
         else
         {
            LogManager.Write("Settings file '"+_configfile+"' does not exist. Will continue with default values.");
         }

         #region Regex to test settings values

         Regex myRegex;

         myRegex = new Regex("^(de|en|es|fr|he|it|pl|ru|sk)$");
         if( settings.Get("Language") == null
             || settings.Get("Language") == ""
             || !myRegex.Match(settings.Get("Language")).Success )
         {
            // A missing or unknown code falls back to the parent of the UI culture, so "fr-CA"
            // gives "fr". The setter ignores unsupported codes, in which case no Language entry is
            // stored and the culture stays the UI culture.
            Language = CultureInfo.CurrentUICulture.Parent.Name;
         }
         else
         {
            Language = settings.Get("Language");
         }

         // Tileset must be a single letter from a to d, else "a"; Layout below must be 0, 1 or 2,
         // else "0".
         myRegex = new Regex("^[abcd]$");
         if( settings.Get("Tileset") == null
             || settings.Get("Tileset") == ""
             || !myRegex.Match(settings.Get("Tileset")).Success ) {
             Tileset = "a";
         }
         else {
             Tileset = settings.Get("Tileset");
         }

         myRegex = new Regex("^[012]$");
         if( settings.Get("Layout") == null
             || settings.Get("Layout") == ""
             || !myRegex.Match(settings.Get("Layout")).Success )
         {
            Layout = "0";
         }
         else
         {
            Layout = settings.Get("Layout");
         }

         // This pattern finds any non-digit, so a match means rejection: "42" is stored as 42,
         // while "-5", "4 2" or "12a" become 0. A digit-only string beyond the Int32 range makes
         // Convert.ToInt32 throw here, outside the try block. The same test is reused for the five
         // counters below.
         myRegex = new Regex("[^0-9]");
         if( settings.Get("Highscore") == null
             || settings.Get("Highscore") == ""
             || myRegex.Match(settings.Get("Highscore")).Success ) {
            Highscore = 0;
         }
         else {
             Highscore = Convert.ToInt32(settings.Get("Highscore"));
         }

         if( settings.Get("MinTime") == null
             || settings.Get("MinTime") == ""
             || myRegex.Match(settings.Get("MinTime")).Success ) {
            MinTime = 0;
         }
         else {
             MinTime = Convert.ToInt32(settings.Get("MinTime"));
         }

         if( settings.Get("GamesStarted") == null
             || settings.Get("GamesStarted") == ""
             || myRegex.Match(settings.Get("GamesStarted")).Success ) {
             GamesStarted = 0;
         }
         else {
             GamesStarted = Convert.ToInt32(settings.Get("GamesStarted"));
         }

         if( settings.Get("GamesWon") == null
             || settings.Get("GamesWon") == ""
             || myRegex.Match(settings.Get("GamesWon")).Success ) {
             GamesWon = 0;
         }
         else {
             GamesWon = Convert.ToInt32(settings.Get("GamesWon"));
         }

         if( settings.Get("UsedUndos") == null
             || settings.Get("UsedUndos") == ""
             || myRegex.Match(settings.Get("UsedUndos")).Success ) {
             UsedUndos = 0;
         }
         else {
             UsedUndos = Convert.ToInt32(settings.Get("UsedUndos"));
         }

         if( settings.Get("UsedHints") == null
             || settings.Get("UsedHints") == ""
             || myRegex.Match(settings.Get("UsedHints")).Success ) {
             UsedHints = 0;
         }
         else {
             UsedHints = Convert.ToInt32(settings.Get("UsedHints"));
         }
         #endregion

         // Logs the validated values, not the raw file contents.
         foreach( string key in _settings.Keys )
         {
            LogManager.Write(string.Format("Setting '{0}' = '{1}'", key, _settings[key]));
         }

         #region Other settings
         GameNumber = -1;
         #endregion
      }


      /// <summary>
      /// The name of the application
      /// </summary>
      public static string ApplicationName
      {
         get { return "Smart Mahjongg"; }
      }


      /// <summary>
      /// The name of the assembly
      /// </summary>
      public static string AssemblyName
      {
         get { return _executingassembly.GetName().Name; }
      }


      /// <summary>
      /// The path of the assembly
      /// </summary>
      public static string AssemblyPath
      {
         // Directory that holds settings.xml and the language subfolders checked by
         // LanguageIsSupported.
         get { return Path.GetDirectoryName(_executingassembly.Location); }
      }


      /// <summary>
      /// The version of the assembly
      /// </summary>
      public static string AssemblyVersion
      {
         get { return string.Format("{0}.{1}.{2}", _executingassembly.GetName().Version.Major, _executingassembly.GetName().Version.Minor, _executingassembly.GetName().Version.Build);  }
      }


      /// <summary>
      /// Gets the cultureinfo according to a language
      /// </summary>
      public static CultureInfo Culture
      {
         get { return _currentculture; }
      }

      /// <summary>
      /// Gets the languages supported by this application
      /// </summary>
      public static ArrayList SupportedLanguages
      {
         get {
            // Runs the support check again for each listed code before returning; the caller gets
            // the shared list itself, not a copy.
            foreach( string language in _supportedlanguages ){
               LanguageIsSupported(language);
            }
            return _supportedlanguages;
         }
      }

      /// <summary>
      /// Gets or sets the game's language
      /// </summary>
      public static string Language
      {
         get { return _settings.Get("Language"); }
         set {
            // An unsupported code is ignored silently: neither the culture nor the stored value
            // changes.
            if( LanguageIsSupported(value) )
            {
               _currentculture = (CultureInfo)_cultures[value];
               _settings.Set("Language", value);
            }
         }
      }

      /// <summary>
      /// Gets or sets the game's tileset
      /// </summary>
      public static string Tileset
      {
         get { return _settings.Get("Tileset"); }
         set { _settings.Set("Tileset", value); }
      }

      /// <summary>
      /// Gets or sets the game's layout
      /// </summary>
      public static string Layout
      {
         get { return _settings.Get("Layout"); }
         set { _settings.Set("Layout", value); }
      }

      /// <summary>
      /// Gets or sets the game's HighScore
      /// </summary>
      public static int Highscore
      {
         // Convert.ToInt32 turns a missing entry (null) into 0; the five counters below read their
         // values the same way.
         get { return Convert.ToInt32(_settings.Get("Highscore")); }
         set { _settings.Set("Highscore", value.ToString()); }
      }

      /// <summary>
      /// Gets or sets the game's mintime
      /// </summary>
      public static int MinTime
      {
         get { return Convert.ToInt32(_settings.Get("MinTime")); }
         set { _settings.Set("MinTime", value.ToString()); }
      }

      /// <summary>
      /// Gets or sets the number of started games
      /// </summary>
      public static int GamesStarted
      {
         get { return Convert.ToInt32(_settings.Get("GamesStarted")); }
         set { _settings.Set("GamesStarted", value.ToString()); }
      }

      /// <summary>
      /// Gets or sets the number of games won
      /// </summary>
      public static int GamesWon
      {
         get { return Convert.ToInt32(_settings.Get("GamesWon")); }
         set { _settings.Set("GamesWon", value.ToString()); }
      }

      /// <summary>
      /// Gets or sets the number of used undos
      /// </summary>
      public static int UsedUndos
      {
         get { return Convert.ToInt32(_settings.Get("UsedUndos")); }
         set { _settings.Set("UsedUndos", value.ToString()); }
      }

      /// <summary>
      /// Gets or sets the number of used hints
      /// </summary>
      public static int UsedHints
      {
         get { return Convert.ToInt32(_settings.Get("UsedHints")); }
         set { _settings.Set("UsedHints", value.ToString()); }
      }


      /// <summary>
      /// Saves all the settings
      /// </summary>
      public static void Save()
      {
         LogManager.Write("Enter Settings.Save()");
         XmlTextWriter writer = null;
         try
         {
            // Rewrites settings.xml in UTF-8 as configuration/appSettings with one add element per
            // entry, the shape the static constructor reads back.
            writer = new XmlTextWriter(_configfile, Encoding.UTF8);
            writer.WriteStartDocument();
            writer.WriteStartElement("configuration");
            writer.WriteStartElement("appSettings");

            for( int i = 0; i < _settings.Count; i++)
            {
               writer.WriteStartElement("add");
               writer.WriteStartAttribute("key", string.Empty);
               // Keys and values go into the attributes through WriteRaw, exactly as they are
               // stored.
               writer.WriteRaw(_settings.GetKey(i));
               writer.WriteEndAttribute();
               writer.WriteStartAttribute("value", string.Empty);
               writer.WriteRaw(_settings.Get(i));
               writer.WriteEndAttribute();
               writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndElement();
            LogManager.Write("Settings file successfully written.");
         }
         catch( Exception ex )
         {
            // Write failures are logged and not rethrown, so callers cannot tell that saving
            // failed.
            LogManager.Write("EXCEPTION while writing Settings file : "+ex.ToString());
            LogManager.Write("Unable to save Settings file.");
         }
         finally
         {
            // Closing in finally releases the file even after an exception.
            if( writer != null ) writer.Close();
         }
      }


      /// <summary>
      /// Check if value is a numeric or not
      /// </summary>
      /// <param name="s"></param>
      /// <returns>true if value is numeric</returns>
      private static bool IsNumeric(string s)
      {
         // Only FormatException marks the string as not numeric; an out-of-range number throws
         // OverflowException to the caller, and null converts to 0 and counts as numeric.
         bool numeric;
         try {
            Convert.ToInt32(s);
            numeric = true;
         }
         catch( FormatException ) {
            numeric = false;
         }
         return numeric;
      }

      /// <summary>
      /// Gets a string from the resources according to the language setting
      /// </summary>
      /// <param name="name">name of the string to get</param>
      /// <returns></returns>
      public static string GetString(string name)
      {
         // ResourceManager falls back to the neutral resources when the culture has no entry for
         // the name.
         return _resmgr.GetString(name, _currentculture);
      }

      /// <summary>
      /// Gets a string from the resources according to a language
      /// </summary>
      /// <param name="name">Name of the string to get</param>
      /// <param name="language">Language to use</param>
      /// <returns></returns>
      public static string GetString(string name, string language)
      {
         // The Hashtable indexer gives null both for unknown codes and for removed ones, so those
         // fall back to the current culture.
         if( _cultures[language] == null ) {
            return _resmgr.GetString(name, _currentculture);
         }
         return _resmgr.GetString(name, (CultureInfo)_cultures[language]);
      }


      /// <summary>
      /// Check whether a language is supported or not
      /// </summary>
      /// <param name="name"></param>
      /// <returns>true if language is supported</returns>
      public static bool LanguageIsSupported(string name)
      {
         if ( ! _cultures.ContainsKey(name) )
         {
            return false;
         }
         if ( _cultures[name] != null )
         {
            // Expected satellite path is <assembly dir>/<code>/<assembly name>.resources.dll, for
            // example inside a "de" subfolder.
            string file = Path.Combine(AssemblyPath, name + Path.DirectorySeparatorChar + AssemblyName + ".resources.dll");

            // "en" is accepted without a satellite file; any other code needs its file on disk.
            if( name == "en" || File.Exists(file) )
            {
               return true;
            }
         }
         // Rejected codes are dropped from both collections, so later checks and GetString treat
         // them as unknown.
         _cultures.Remove(name);
         _supportedlanguages.Remove(name);
         return false;
      }
   }
}
