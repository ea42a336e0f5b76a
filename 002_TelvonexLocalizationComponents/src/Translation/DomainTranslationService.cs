/*
 * Reads the embedded .resources streams of the assembly at SourceFile and collects translatable
 * strings from BAML entries and from plain string entries. For each requested language it then
 * gets translations, either generated by the pseudo-localizer or imported from that language's
 * folder, and keeps only those the matcher accepts. It writes per-language .resources files,
 * passes them to the satellite assembly writer and then deletes them. BAML rewriting depends on
 * the BamlLocalizationDictionaries cache that extraction fills, so extraction must run before any
 * files are written, and CreateTranslatedSatelliteAssemblies does this itself.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Markup.Localizer;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Localization.Components.AssemblyLinker;
using Telvonex.Localization.Components.LocBaml;
using Telvonex.Localization.Components.PseudoLocalizer;
using Telvonex.Localization.Components.Resources;
using TranslationsDictionary = System.Collections.Generic.IDictionary<string, Telvonex.Localization.Components.Resources.Resource>;
using TranslationsReadOnlyCollection = System.Collections.Generic.IReadOnlyCollection<Telvonex.Localization.Components.Resources.Resource>;

namespace Telvonex.Localization.Components.Translation
{
    /// <summary>
    /// Service class that extracts/imports resources to localize and creates localized satellite assemblies from them.
    /// </summary>
    public class DomainTranslationService
    {
        private const string ResourcesExtension = ".resources";

        /// <summary>
        /// '+--' is a range from '+' to '-', so the class matches '●', '+', ',', '-', '{', '}',
        /// '.', whitespace and digits; a value made only of these, such as "12.5" or "{0}", is not
        /// treated as text to translate.
        /// </summary>
        private static readonly Regex IllegalString =
            new Regex(@"^([●+--{}.]|\s|\d)+$");

        /// <summary>
        /// At most four languages are processed at the same time by
        /// CreateTranslatedSatelliteAssemblies.
        /// </summary>
        private const int MaximumParallelTranslations = 4;

        private readonly IPseudoLocalizerService pseudoLocalizerService;
        private readonly ITranslationFileReader translationFileReader;
        private readonly IResourceMatcher resourceMatcher;
        private readonly ISatelliteAssemblyWriter satelliteAssemblyWriter;
        private readonly IDirectoryHelper directoryHelper;
        /// <summary>
        /// String entries that start with these prefixes, compared case-insensitively, are XML or
        /// XSL payloads and are left out of extraction.
        /// </summary>
        private readonly List<string> invalidContents = new List<string> { "<?xml", "<xsl" };

        /// <summary>
        /// Initializes a new instance of the DomainTranslationService with its required parameters.
        /// </summary>
        /// <param name="pseudoLocalizerService"> Service to create pseudo localized resources. </param>
        /// <param name="translationFileReader"> Service to read translation xml file. </param>
        /// <param name="resourceMatcher"> Service to match translated resources to the ones that are extracted from the binaries. </param>
        /// <param name="satelliteAssemblyWriter"> Service to write satellite assemblies. </param>
        /// <param name="directoryHelper"> A helper class to handle all the directory operations (such as creating/enumerating directories). </param>
        public DomainTranslationService(IPseudoLocalizerService pseudoLocalizerService,
                                        ITranslationFileReader translationFileReader,
                                        IResourceMatcher resourceMatcher,
                                        ISatelliteAssemblyWriter satelliteAssemblyWriter,
                                        IDirectoryHelper directoryHelper)
        {
            this.pseudoLocalizerService = pseudoLocalizerService;
            this.translationFileReader = translationFileReader;
            this.resourceMatcher = resourceMatcher;
            this.satelliteAssemblyWriter = satelliteAssemblyWriter;
            this.directoryHelper = directoryHelper;
            // Written only during extraction and read only while languages are processed in
            // parallel, so the plain Dictionary never sees writes from several threads at once.
            BamlLocalizationDictionaries = new Dictionary<string, BamlLocalizationDictionary>();
        }

        /// <summary>
        /// Source file to extract resources from (baml & resX).
        /// If satellite assemblies are created (using <see cref="CreateTranslatedSatelliteAssemblies"/>),
        /// The source file assembly will be linked with the satellite assembly. 
        /// </summary>
        public string SourceFile { get; set; }

        /// <summary>
        /// Caches each BAML stream's full localization dictionary under "resourceName-bamlName", so
        /// later rewriting can find the original keys, comments and flags.
        /// </summary>
        private Dictionary<string, BamlLocalizationDictionary> BamlLocalizationDictionaries { get; }

        /// <summary>
        /// Extracts resources from a source file.
        /// Reads baml/resource streams, extracts resources then stores them internally.
        /// Returns a read-only collection of extracted resources.
        /// </summary>
        /// <returns> A read-only collection of extracted resources. </returns>
        public IReadOnlyCollection<Resource> ExtractResources()
        {
            Log.Info("Retrieves resX and baml streams from assembly");
            // Every call loads the assembly from SourceFile again and opens new manifest streams.
            var resources = GetResourceStreamsFromAssembly();

            Log.Info("Extracting resources from streams");
            var extractedResources = new List<Resource>();
            foreach (var resource in resources)
            {
                var resourceName = resource.Item1;
                // Each stream holds named entries; the key may be a BAML file name or a resX
                // string name.
                foreach (DictionaryEntry entry in new ResourceReader(resource.Item2))
                {
                    var entryName = entry.Key as string;
                    // Only entries that have a .baml name and a Stream value go to BAML parsing;
                    // everything else is offered to AddResxToList, which drops non-string values.
                    if (IsResourceEntryBamlStream(entryName, entry.Value))
                    {
                        AddBamlResourcesToList((Stream)entry.Value, resourceName, entryName, extractedResources);
                    }
                    else
                    {
                        AddResxToList(entry, entryName, resourceName, extractedResources);
                    }
                }
            }

            Log.Info("Finished extracting {0} resources from streams", extractedResources.Count);
            // The returned list may be empty when the assembly has no .resources streams or no
            // translatable entries.
            return extractedResources;
        }

        /// <summary>
        /// Creates translated satellite assemblies to translated languages, writes them to the given destination folder.
        /// <seealso cref="SourceFile"/>
        /// </summary>
        /// <param name="translationsRootFolder"> The root folder containing the translated xml files.
        /// Each language should have it's own translation file under the root folder.
        /// Should be in the following format: root\en-US. </param>
        /// <param name="destinationFolder"> The folder to save the output files in. </param>
        /// <param name="languages"> languages to create. </param>
        public void CreateTranslatedSatelliteAssemblies(string translationsRootFolder,
                                                        string destinationFolder,
                                                        IReadOnlyList<string> languages)
        {
            // Extraction runs again here even if it ran before; this refills the BAML cache before
            // the parallel stage reads it and gives all languages the same resource list.
            var resources = ExtractResources();
            // A ConcurrentQueue is needed because the lambda below runs on several worker threads
            // that may fail at the same time.
            var exceptions = new ConcurrentQueue<Exception>();

            // Parallel.ForEach returns only when every language has finished, so one language
            // failing does not stop the others.
            Parallel.ForEach(languages,
                new ParallelOptions() { MaxDegreeOfParallelism = MaximumParallelTranslations },
                language =>
                {
                    Log.Info("Language: {0}", language);
                    try
                    {
                        CreateTranslatedSatelliteAssembly(translationsRootFolder, language, resources, destinationFolder);
                    }
                    catch (Exception e) when (e.IsNotFatal())
                    {
                        // Continue on this exception since it was an expected one, and don't log it just yet.
                        exceptions.Enqueue(e);
                    }
                });

            // In the end log the exceptions that we skipped (including their messages)
            foreach (var exception in exceptions)
            {
                // Messages are logged only after all languages have run, so a failing language
                // does not interrupt the other workers' logs.
                Log.Error(exception.Message);
            }

            // if there was an exception throw an aggregate exception
            if (exceptions.Any())
            {
                // Every collected failure is wrapped together, so a caller sees all languages that
                // failed and not just the first one.
                throw new AggregateException(exceptions);
            }
        }

        private IEnumerable<Tuple<string, Stream>> GetResourceStreamsFromAssembly()
        {
            // Assembly.LoadFile needs an absolute path, so SourceFile must be set to a full path
            // before any extraction or writing.
            var assembly = System.Reflection.Assembly.LoadFile(SourceFile);
            var resources = new List<Tuple<string, Stream>>();

            foreach (var resourceName in GetResourceNames(assembly))
            {
                var resourceInfo = assembly.GetManifestResourceInfo(resourceName);

                // Resources with no manifest info, or linked from another assembly, are skipped;
                // only resources that this assembly holds itself are read.
                if (resourceInfo != null && resourceInfo.ResourceLocation != System.Reflection.ResourceLocation.ContainedInAnotherAssembly)
                {
                    var resourceStream = assembly.GetManifestResourceStream(resourceName);
                    resources.Add(new Tuple<string, Stream>(resourceName, resourceStream));
                }
            }

            return resources;
        }

        private static IEnumerable<string> GetResourceNames(System.Reflection.Assembly file)
        {
            var resourceNames = file.GetManifestResourceNames();
            // Case-insensitive suffix filter; for example "App.g.resources" is kept and a loose
            // embedded image is not.
            return resourceNames.Where(r => r.EndsWith(ResourcesExtension, StringComparison.OrdinalIgnoreCase));
        }

        private static bool IsResourceEntryBamlStream(string name, object value)
        {
            var valueType = value.GetType();

            // Both checks must pass: for example, an entry "mainwindow.baml" holding a Stream is
            // BAML, and a string entry with the same extension is not.
            return string.Equals(Path.GetExtension(name), ".baml", StringComparison.OrdinalIgnoreCase) &&
                typeof(Stream).IsAssignableFrom(valueType);
        }

        private void AddBamlResourcesToList(Stream bamlStream,
                                            string resourceName,
                                            string bamlName,
                                            ICollection<Resource> resources)
        {
            foreach (var resource in ExtractBamlResources(bamlStream, resourceName, bamlName))
            {
                Log.Debug("Baml resource found in stream: {0}\t{1}", resource.Key, resource.Content);
                resources.Add(resource);
            }
        }

        /// <summary>
        /// Parses one BAML stream, stores its complete dictionary in the cache and returns only the
        /// entries that pass the filter as Resource objects.
        /// </summary>
        private IEnumerable<Resource> ExtractBamlResources(Stream bamlStream, string resourceName, string bamlName)
        {
            var translatableResources = new List<Resource>();

            var resourceDictionaryKey = GetBamlResourceDictionaryKey(resourceName, bamlName);
            var resourceLocalizer = CreateBamlLocalizer(bamlStream);
            var localizableResources = resourceLocalizer.ExtractResources();
            // Assigning through the indexer overwrites an entry from an earlier extraction, where
            // Add would throw on a repeated key.
            BamlLocalizationDictionaries[resourceDictionaryKey] = localizableResources;

            var enumerator = localizableResources.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var dictionaryEntry = enumerator.Current;
                var resource = (BamlLocalizableResource)dictionaryEntry.Value;
                var key = (BamlLocalizableResourceKey)dictionaryEntry.Key;
                // Entries rejected here stay in the cached dictionary, but they get no translation
                // key, so they never match a translation later.
                if (BamlResourceFilter.IsTranslatable(key, resource))
                {
                    // The key combines resource name, BAML name, Uid, class and property, and
                    // AddTranslatedResource must build it the same way for lookups to match.
                    var resourceKey = ResourceKeyHelper.CreateTranslationBamlKey(resourceName, bamlName, key.Uid,
                        key.ClassName, key.PropertyName);
                    // The third argument is true for BAML entries, while AddResxToList passes
                    // false.
                    translatableResources.Add(new Resource(resourceKey, resource.Content, true));
                }
            }

            return translatableResources;
        }

        private static string GetBamlResourceDictionaryKey(string resourceName, string bamlName)
        {
            // For example, "App.g.resources" and "mainwindow.baml" give
            // "App.g.resources-mainwindow.baml".
            return string.Format(CultureInfo.InvariantCulture, "{0}-{1}", resourceName, bamlName);
        }

        private static BamlLocalizer CreateBamlLocalizer(Stream bamlStream)
        {
            // The localizer takes each element's localizability from reflection over its types.
            return new BamlLocalizer(bamlStream, new BamlLocalizabilityByReflection());
        }

        /// <summary>
        /// Here bamlName holds the resX entry's own name, not a BAML file name.
        /// </summary>
        private void AddResxToList(DictionaryEntry entry, string bamlName, string resourceName, ICollection<Resource> resources)
        {
            var value = entry.Value;
            var content = value as string;
            // Keeps only real text: "Save" passes, while "12.5", a non-string value and "<?xml
            // version=..." are all rejected.
            if (content != null && !IllegalString.IsMatch(content) && invalidContents.All(str => !content.StartsWith(str, StringComparison.OrdinalIgnoreCase)))
            {
                Log.Debug("resX resource found in stream: {0}\t{1}", bamlName, content);
                // The key comes from the resource name and entry name only; WriteResxResource
                // builds the same key when it looks up translations.
                var key = ResourceKeyHelper.CreateTranslationResxKey(resourceName, bamlName);
                resources.Add(new Resource(key, content, false));
            }
        }

        private void CreateTranslatedSatelliteAssembly(string translationsRootFolder,
                                                       string language,
                                                       TranslationsReadOnlyCollection resources,
                                                       string destinationFolder)
        {
            var translatedResources = GetTranslatedResources(translationsRootFolder, language, resources);
            CreateSatelliteAssembly(translatedResources, destinationFolder, language);
        }

        private TranslationsDictionary GetTranslatedResources(string translationsRootFolder,
                                                              string language,
                                                              TranslationsReadOnlyCollection resources)
        {
            // The pseudo-localizer decides whether a language is generated automatically or read
            // from a translation folder.
            return pseudoLocalizerService.IsPseudoLanguage(language)
                ? AutoTranslateResources(resources)
                : ImportTranslatedResources(translationsRootFolder, language, resources);
        }

        private TranslationsDictionary AutoTranslateResources(TranslationsReadOnlyCollection resources)
        {
            Log.Info("Automatically translate resources to pseudo language");
            var translatedResources = pseudoLocalizerService.AutoTranslate(resources);
            // Both paths go through the matcher, which returns a dictionary keyed by translation
            // key; the BAML and resX writers look entries up in it.
            return resourceMatcher.GetValidTranslations(resources, translatedResources);
        }

        private TranslationsDictionary ImportTranslatedResources(string translationsRootFolder, string language, IEnumerable<Resource> resources)
        {
            Log.Info("Import translated resources for language {0} from: {1}", language, translationsRootFolder);
            // Translations are expected in a subfolder named after the language, for example
            // root\en-US.
            var translationFolder = Path.Combine(translationsRootFolder, language);
            // Only the translated resources are used here; the duplicate and error counts on the
            // import result are ignored.
            var translatedResources = translationFileReader.ImportTranslation(translationFolder).TranslatedResources;

            return resourceMatcher.GetValidTranslations(resources, translatedResources);
        }

        private void CreateSatelliteAssembly(TranslationsDictionary translatedResources, string destinationFolder, string language)
        {
            // The temporary .resources files go into the same language folder as the output, and
            // the writer links them together with SourceFile.
            var targetFolder = CreateTargetFolder(destinationFolder, language);
            var tempFiles = CreateTemporaryResourceFiles(translatedResources, language, targetFolder);

            satelliteAssemblyWriter.WriteSatelliteAssemblyWithLinker(SourceFile, tempFiles, language, targetFolder);

            // Deletion happens only after the satellite writer returns.
            DeleteTemporaryFiles(tempFiles);
        }

        private static string CreateTargetFolder(string destinationFolder, string language)
        {
            var targetFolder = Path.Combine(destinationFolder, language);
            // A failure to create the folder is logged and not rethrown, and the path is returned
            // either way.
            if (!Directory.Exists(targetFolder))
            {
                try
                {
                    Log.Info("Target folder does not exist, creating: {0}", targetFolder);
                    Directory.CreateDirectory(targetFolder);
                }
                catch (IOException exception)
                {
                    Log.Error("The target folder {0} could not be created, {1}", targetFolder, exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    Log.Error("The target folder {0} could not be created, {1}", targetFolder, exception);
                }
            }

            return targetFolder;
        }

        private IReadOnlyCollection<string> CreateTemporaryResourceFiles(TranslationsDictionary translatedResources, string language, string targetPath)
        {
            Log.Info("Start creating temporary resource files to: {0}", targetPath);

            var result = WriteTemporaryResourceFiles(targetPath, language, translatedResources);

            Log.Info("Finished creating temporary resource files");

            return result;
        }

        private IReadOnlyCollection<string> WriteTemporaryResourceFiles(string targetPath,
                                                                        string language,
                                                                        TranslationsDictionary translatedResourceList)
        {
            var targetResourceFiles = new List<string>();

            // Reads the source assembly's streams again, so the files written here follow the same
            // resource layout as extraction.
            foreach (var resource in GetResourceStreamsFromAssembly())
            {
                var resourceName = resource.Item1;
                using (var resourceReader = new ResourceReader(resource.Item2))
                {
                    // For example, "App.g.resources" with "de-DE" becomes "App.g.de-DE.resources"
                    // in the target folder.
                    var targetFileName = GetTargetFileName(targetPath, language, resourceName);
                    using (var outputResourceWriter = new ResourceWriter(targetFileName))
                    {
                        Log.Info("Start writing resource files for {0}", targetFileName);

                        var stopwatch = Stopwatch.StartNew();
                        WriteResourceFile(resourceReader, translatedResourceList, outputResourceWriter, resourceName);
                        stopwatch.Stop();
                        // The path is recorded before Generate, so it is passed on for linking and
                        // deletion together with the other files.
                        targetResourceFiles.Add(targetFileName);
                        // Generate writes the collected entries to disk, so it must come after
                        // WriteResourceFile has added them.
                        outputResourceWriter.Generate();
                        outputResourceWriter.Close();

                        var elapsed = stopwatch.Elapsed;
                        // The "c" format prints the elapsed time as, for example,
                        // 00:00:01.2345678.
                        Log.Info("Finished writing and generating resource files for {0} in {1}", targetFileName, elapsed.ToString("c", CultureInfo.InvariantCulture));
                    }
                }
            }

            return targetResourceFiles;
        }

        private static string GetTargetFileName(string targetPath, string language, string resourceName)
        {
            var fileNameWithoutExtension = Path.GetFileNameWithoutExtension(resourceName);
            return Path.Combine(targetPath,
                fileNameWithoutExtension + "." + language + Path.GetExtension(resourceName));
        }

        private void WriteResourceFile(ResourceReader reader,
                                       TranslationsDictionary translations,
                                       ResourceWriter writer,
                                       string resourceName)
        {
            // Only entries that have a translation are written, so each output file holds a subset
            // of the original entries.
            foreach (DictionaryEntry entry in reader)
            {
                string entryName = entry.Key as string;

                if (IsResourceEntryBamlStream(entryName, entry.Value))
                {
                    var bamlStream = UpdatedBamlResource(translations, (Stream)entry.Value, entryName, resourceName);
                    if (bamlStream != null)
                    {
                        // A null stream means the BAML had no translated entries, so that entry is
                        // left out of the output.
                        writer.AddResource(entryName, bamlStream);
                    }
                }
                else
                {
                    WriteResxResource(translations, writer, resourceName, entry, entryName);
                }
            }
        }

        private Stream UpdatedBamlResource(TranslationsDictionary translations,
                                           Stream bamlStream,
                                           string bamlName,
                                           string resourceName)
        {
            var resourceDictionaryKey = GetBamlResourceDictionaryKey(resourceName, bamlName);
            // The indexer throws KeyNotFoundException if extraction did not record this BAML,
            // which is why extraction must come first.
            var localizableResources = BamlLocalizationDictionaries[resourceDictionaryKey];
            // Holds only the entries for which a translation was found, with their original keys.
            var updatedBamlLocalizationDictionary = new BamlLocalizationDictionary();

            var enumerator = localizableResources.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var dictionaryEntry = enumerator.Current;
                var resource = dictionaryEntry.Value as BamlLocalizableResource;

                var key = dictionaryEntry.Key as BamlLocalizableResourceKey;
                AddTranslatedResource(translations, bamlName, resourceName, key, resource, updatedBamlLocalizationDictionary);
            }

            // Null tells WriteResourceFile to leave this BAML out.
            if (updatedBamlLocalizationDictionary.Count == 0)
            {
                return null;
            }

            var res = new MemoryStream();
            // The localizer reads the original BAML from the current entry's stream, applies the
            // translated entries and writes the new BAML into the memory stream.
            var bamlLocalizer = CreateBamlLocalizer(bamlStream);
            bamlLocalizer.UpdateBaml(res, updatedBamlLocalizationDictionary);

            return res;
        }

        private static void AddTranslatedResource(TranslationsDictionary translations,
                                                  string bamlName,
                                                  string resourceName,
                                                  BamlLocalizableResourceKey key,
                                                  BamlLocalizableResource resource,
                                                  BamlLocalizationDictionary dic)
        {
            // Built exactly as in ExtractBamlResources, so a translation imported for that entry
            // is found under this key.
            var translationKey = ResourceKeyHelper.CreateTranslationBamlKey(resourceName, bamlName,
                key.Uid, key.ClassName, key.PropertyName);

            Resource translation;
            if (translations.TryGetValue(translationKey, out translation))
            {
                // Only the content changes; comments, category and the modifiable and readable
                // flags come from the original entry.
                var newResource = new BamlLocalizableResource(translation.Content,
                    resource.Comments,
                    resource.Category,
                    resource.Modifiable,
                    resource.Readable);
                dic.Add(key, newResource);
            }
        }

        private static void WriteResxResource(TranslationsDictionary translations,
                                              ResourceWriter writer,
                                              string resourceName,
                                              DictionaryEntry entry,
                                              string bamlName)
        {
            // Non-string entries, such as images, are not written to the translated file at all.
            if (!(entry.Value is string))
            {
                return;
            }

            var translationKey = ResourceKeyHelper.CreateTranslationResxKey(resourceName, bamlName);

            Resource translation;

            if (translations.TryGetValue(translationKey, out translation))
            {
                // The translation is stored under the original entry name, so lookups by that name
                // find it.
                writer.AddResource(bamlName, translation.Content);
            }
        }

        private void DeleteTemporaryFiles(IEnumerable<string> temporaryFilePaths)
        {
            Log.Info("Starts deleting temporary files");
            // The helper skips paths that no longer exist and logs, rather than throws, when a
            // file cannot be deleted.
            directoryHelper.DeleteFiles(temporaryFilePaths);
            Log.Info("Temporary files deleted");
        }
    }
}
