namespace Common.Settings
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Linq;
    using Axis.Core.Contracts;
    using Axis.Core.Logging;

    using Common.Settings.Private;

    using JetBrains.Annotations;
    
    /// <summary>
    /// Handles read and write of settings to xml format.
    /// </summary>
    public class SettingsRepository : ISettingsRepository
    {
        // The settings root element is given name "settings"
        private const string RootElementName = "settings";
        /// <summary>
        /// Only the file handler decides where the document is read from and written to. Each
        /// repository owns exactly one file.
        /// </summary>
        private readonly ISettingsFileHandler settingsFileHandler;
        private readonly ISettingsUpgradeService settingsUpgradeService;
        private readonly ISettingsVersion currentSettingsVersion;
        /// <summary>
        /// All document access is serialized on this object. It is exposed through SyncRoot so
        /// derived repositories lock the same monitor, and re-entrant locking lets nested calls
        /// take it again.
        /// </summary>
        private readonly object syncRoot = new object();
        private XDocument settingsDoc;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsRepository"/> class.  
        /// </summary>
        /// <param name="settingsFileHandler">
        /// Provides settings file operations.
        /// </param>
        /// <param name="settingsSerializer">
        /// Serialization of settings.
        /// </param>
        /// <param name="settingsUpgradeService">
        /// Upgrade older settings to newer versions.
        /// </param>
        /// <param name="settingsVersion">
        /// Provides the current supported settings version.
        /// </param>
        public SettingsRepository(ISettingsFileHandler settingsFileHandler, ISettingsSerializer settingsSerializer, ISettingsUpgradeService settingsUpgradeService, ISettingsVersion settingsVersion)
        {
            this.settingsFileHandler = settingsFileHandler;
            this.SettingsSerializer = settingsSerializer;
            this.settingsUpgradeService = settingsUpgradeService;
            this.currentSettingsVersion = settingsVersion;
            this.Description = string.Empty;
        }

        /// <summary>
        /// Gets the predefined description that distinguish the different types of settings files.
        /// </summary>
        public string Description { get; protected set; }

        /// <summary>
        /// Gets the object used to synchronize access to the settings.
        /// </summary>
        protected object SyncRoot
        {
            get
            {
                return this.syncRoot;
            }
        }

        /// <summary>
        /// Gets the settings document, loading it from the settings file if needed.
        /// </summary>
        protected XDocument SettingsDoc
        {
            get
            {
                // Load calls back into this getter and setter while holding the lock. Monitor
                // locks are re-entrant, so this does not deadlock.
                lock (this.SyncRoot)
                {
                    // Always make sure the data from the physical location is loaded
                    if (this.settingsDoc == null)
                    {
                        // Load always leaves a document behind: the file's, an upgraded one, or a
                        // fresh one from Reset. That is why the value returned below is expected
                        // to be non-null.
                        this.Load();
                    }

                    return this.settingsDoc;
                }
            }

            private set
            {
                lock (this.SyncRoot)
                {
                    this.settingsDoc = value;
                }
            }
        }

        /// <summary>
        /// Gets the settings serializer.
        /// </summary>
        protected ISettingsSerializer SettingsSerializer { get; private set; }

        /// <summary>
        /// Reads the setting from the settings file and deserializes it.
        /// </summary>
        /// <param name="settingName">
        /// The setting name.
        /// </param>
        /// <param name="defaultValue">
        /// The default Value.
        /// </param>
        /// <typeparam name="T">
        /// Type of settings value.
        /// </typeparam>
        /// <returns>
        /// The settings value.
        /// </returns>
        public T ReadSetting<T>(string settingName, T defaultValue)
        {
            lock (this.SyncRoot)
            {
                // A null result means there is no group or no element for this name. It is not a
                // stored null value.
                var result = this.ReadSetting(settingName);

                if (result != null)
                {
                    try
                    {
                        return this.SettingsSerializer.Deserialize<T>(result);
                    }
                    catch (SerializationException ec)
                    {
                        // Only SerializationException is caught here. The serializer wraps
                        // XmlSerializer's InvalidOperationException in it, so a malformed value
                        // falls back to the default instead of throwing.
                        Log.Warn("The setting {0} (type: {1}) seems to be corrupt in the settings file. Could not be deserialized. The default value is returned instead. Exception {2}.", settingName, typeof(T), ec);
                        return defaultValue;
                    }
                }                
                return defaultValue;                
            }
        }

        /// <summary>
        /// Serializes the provided value and store it to the settings file.
        /// </summary>
        /// <param name="settingName">
        /// The setting name.
        /// </param>
        /// <param name="settingsValue">
        /// The settings value.
        /// </param>
        /// <typeparam name="T">
        /// Type of settings value.
        /// </typeparam>
        public void WriteSetting<T>(string settingName, T settingsValue)
        {
            lock (this.SyncRoot)
            {
                // The root element is looked up twice because CreateSettingsRootElement may create
                // nothing, for example when a grouped repository has an empty group id.
                if (this.GetSettingsRootElement() == null)
                {
                    this.CreateSettingsRootElement();
                }

                var settingGroup = this.GetSettingsRootElement();
                if (settingGroup == null)
                {
                    Log.Error("Settings root element is null. Could not find or create it. Setting: {0}", settingName);
                    return;
                }
                
                // Only the first element with this name is replaced, so a setting is stored at
                // most once per group.
                XElement deleteElement = settingGroup.Elements(settingName).FirstOrDefault();
                if (deleteElement != null)
                {
                    Log.Debug("Remove existing setting");
                    deleteElement.Remove();
                }

                // When the value is null, the old element is removed and nothing is added. A null
                // write therefore deletes the setting, and later reads return the caller's
                // default.
                if (settingsValue != null)
                {
                    try
                    {
                        string s = this.SettingsSerializer.Serialize(settingName, settingsValue);
                        // The serialized XML is parsed and wrapped in an element named after the
                        // setting. The name must be a valid XML name, or XElement throws here;
                        // that exception is not caught.
                        deleteElement = new XElement(settingName, XElement.Parse(s));

                        settingGroup.Add(deleteElement);
                    }
                    catch (SerializationException ec)
                    {
                        Log.Error("Unable to serialize setting {0}", ec);
                        if (deleteElement != null)
                        {
                            settingGroup.Add(deleteElement);
                        }

                        return;
                    }
                }

                // Every successful write saves the whole document to disk immediately.
                this.Save();
            }
        }

        /// <summary>
        /// Populates the instance with the settings from the opened stream. 
        /// </summary>
        public void Load()
        {
            lock (this.SyncRoot)
            {
                if (this.settingsFileHandler.SettingsFileExists())
                {
                    try
                    {
                        Log.Info("Start reading {0}", this.settingsFileHandler.FilePath);
                        using (var tr = this.settingsFileHandler.CreateTextReader())
                        {
                            // The private setter is used here, so settingsDoc is already non-null
                            // before the version is read. This stops the getter from re-entering
                            // Load.
                            this.SettingsDoc = XDocument.Load(tr);
                            Log.Info("Completed reading {0}", this.settingsFileHandler.FilePath);
                        }

                        // A missing root or version attribute throws FormatException, and a
                        // non-numeric version makes int.Parse throw FormatException. Both are
                        // caught below and lead to a Reset.
                        var readSetingsVersion = ReadSettingsVersion(this.SettingsDoc);

                        // For example, a file at version 1 with a current version of 3 is upgraded
                        // and saved straight away, so the next load sees version 3.
                        if (this.currentSettingsVersion.Value > readSetingsVersion)
                        {
                            // Call upgrade if needed
                            Log.Info("Upgrade of settings needed.");
                            this.SettingsDoc = this.settingsUpgradeService.Upgrade(this.SettingsDoc, this.Description, readSetingsVersion, this.currentSettingsVersion.Value);
                            this.Save();
                        }
                        else if (this.currentSettingsVersion.Value < readSetingsVersion)
                        {
                            // this is not supported (for now), because settings files are not downgraded.
                            Log.Info("The settings in loaded settings file is higher than excpected. Probably because of an application downgrade. The settings will be loaded and settings that are compatible will be used. In other cases default values will be used. this will be logged as warnings.");
                        }

                        return;
                    }
                    catch (XmlException ce)
                    {
                        // Serialization exceptions could mean the entire settings file is corrupted. Usualy this is because the entire file is not yet writtem.
                        // Create a new settings root instead.
                        Log.Info("The settingsfile was either just created or corrupt, no settings loaded. New settings will be created. Exception {0}", ce);
                        // Reset replaces the unreadable file with an empty document on disk, so
                        // any previous contents are lost.
                        this.Reset();
                        return;
                    }
                    catch (FormatException ce)
                    {
                        Log.Warn("The settingsfile was corrupt, no root element or noversion found. New settings  will be created. Exception {0}", ce);
                        this.Reset();
                        return;
                    }
                    catch (IOException ce)
                    {
                        // catch to prevent Axis from crashing, but log the error as exception is hard to find for support.
                        Log.Warn("Exception trying to load settings file. New settings will be created. Exception {0}", ce);
                        this.Reset();
                        return;
                    }
                    catch (NotSupportedException ce)
                    {
                        // catch to prevent Axis from crashing, but log the error as exception is hard to find for support.
                        Log.Warn("Exception trying to load settings file. New settings will be created. Exception {0}", ce);
                        this.Reset();
                        return;
                    }
                }

                // If no settings file exists, or file was corrupted
                Log.Info("No previous settingsfile exists.");
                // This line is reached only when no file exists. Every branch that reads the file
                // returns earlier.
                this.Reset();
            }
        }

        /// <summary>
        /// Write contents of instance to the opened stream.
        /// </summary>
        public void Save()
        {
            lock (this.SyncRoot)
            {
                // Saving is skipped, with only a warning, when the directory cannot be created.
                // The document in memory is kept, so settings stay usable for this session.
                if (this.settingsFileHandler.CreateSettingsPathIfNotExists())
                {
                    lock (this.SyncRoot)
                    {
                        try
                        {
                            Log.Info("Start writing {0}", this.settingsFileHandler.FilePath);
                            using (var tr = this.settingsFileHandler.CreateTextWriter())
                            {
                                // SettingsDoc.Save writes the declaration for the actual writer
                                // encoding, UTF-8 from the file handler, rather than the UTF-16
                                // declared in Reset.
                                this.SettingsDoc.Save(tr);
                                Log.Info("Completed writing {0}", this.settingsFileHandler.FilePath);
                            }

                            // Write failures are logged and swallowed, so callers never learn that
                            // a save failed.
                            return;
                        }
                        catch (UnauthorizedAccessException ce)
                        {
                            Log.Warn("Unable to save settings to file. Exception {0}.", ce);
                            return;
                        }
                        catch (System.Security.SecurityException ce)
                        {
                            Log.Warn("Unable to save settings to file. Exception {0}.", ce);
                            return;
                        }
                        catch (IOException ce)
                        {
                            Log.Warn("Unable to save settings to file. Exception {0}.", ce);
                            return;
                        }
                    }
                }

                Log.Warn("Failed to save settings to file, could not read/create settings path.");
            }
        }

        /// <summary>
        /// Reset the instance.
        /// </summary>
        public void Reset()
        {
            lock (this.SyncRoot)
            {
                // The invariant culture keeps the version attribute as plain digits, so
                // ReadSettingsVersion can parse it back with int.Parse.
                string actual = this.currentSettingsVersion.Value.ToString(CultureInfo.InvariantCulture);
                var versionAttr = new XAttribute("version", actual);
                var description = new XAttribute("description", this.Description);
                // The new document has only the root element with version and description. The
                // groups holding the settings are created later, on the first write.
                this.SettingsDoc = new XDocument(
                    new XDeclaration("1.0", "UTF-16", "yes"),
                    new XElement(RootElementName, versionAttr, description));
                this.Save();
            }
        }

        /// <summary>
        /// Reads the stored value of a setting.
        /// </summary>
        /// <param name="settingName">
        /// The setting name.
        /// </param>
        /// <returns>
        /// The value in a string format.
        /// </returns>
        public string ReadSetting(string settingName)
        {
            lock (this.SyncRoot)
            {
                var settingGroup = this.GetSettingsRootElement();

                // return null if = not currently saved.
                if (settingGroup == null || settingGroup.Elements(settingName).FirstOrDefault() == null)
                {
                    return null;
                }
                
                return InnerXml(settingGroup.Elements(settingName).FirstOrDefault());
            }
        }

        /// <summary>
        /// Searches the settings document for the settings group matching (group).
        /// </summary>
        /// <returns>
        /// The value that exists in the matching group.
        /// </returns>
        protected virtual XElement GetSettingsRootElement()
        {
            lock (this.SyncRoot)
            {
                // The base repository keeps all settings in the first "group" element under the
                // root, whatever its attributes are.
                return this.SettingsDoc.Root.Elements("group").FirstOrDefault();
            }
        }

        /// <summary>
        /// Creates a settings root element if there is no matching settings group.
        /// </summary>
        protected virtual void CreateSettingsRootElement()
        {
            lock (this.SyncRoot)
            {
                this.SettingsDoc.Root.Add(new XElement("group"));
            }
        }

        /// <summary>
        /// Gets the value of a specified xml element.
        /// </summary>
        /// <param name="element">
        /// The xml element.
        /// </param>
        /// <returns>
        /// The value of the element.
        /// </returns>
        [NotNull]
        protected static string InnerXml(XElement element)
        {
            // For example, <Width><int>5</int></Width> becomes <int>5</int>. Only the exact
            // opening tag "<Name>" is removed, so an element that has attributes or is
            // self-closing keeps its tag. The method never returns null.
            return element.ToString(SaveOptions.DisableFormatting)
                .Trim()
                .Replace(string.Format(CultureInfo.InvariantCulture, "<{0}>", element.Name), string.Empty)
                .Trim()
                .Replace(string.Format(CultureInfo.InvariantCulture, "</{0}>", element.Name), string.Empty)
                .Trim();
        }

        /// <summary>
        /// Reads the version significant version attribute from the loaded settings file root element.
        /// </summary>
        /// <param name="settings">
        /// The settings document
        /// </param>
        /// <returns>
        /// The settings version.
        /// </returns>
        /// <exception cref="FormatException">
        /// If file has no root element or no version attribute or no version value.
        /// </exception>
        private static int ReadSettingsVersion(XDocument settings)
        {
            // Each of these conditions makes Load discard the file through Reset.
            var fail = settings.Root == null || settings.Root.Attribute("version") == null || settings.Root.Attribute("version").Value == null;
            if (fail)
            {
                throw new FormatException("The settings document has not the the expected format");
            }

            return int.Parse(settings.Root.Attribute("version").Value, CultureInfo.InvariantCulture);
        }
    }
}
