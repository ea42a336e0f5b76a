/*
 * Pairs a category name, which goes through a not-null check, with a list of strings that starts
 * empty and is filled by callers after construction.
 */
using System.Collections.Generic;
using Axis.Core.Contracts;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public class ConfigurationGroupData
    {
        public ConfigurationGroupData(string category)
        {
            Parameter.RequiresNotNull(category, nameof(category));

            Category = category;
            CategoryData = new List<string>();
        }

        public string Category { get; }
        public IList<string> CategoryData { get; }
    }
}
