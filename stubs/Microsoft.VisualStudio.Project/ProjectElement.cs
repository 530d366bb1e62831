// Stand-in for the project item of Microsoft's MPF for projects (Microsoft.VisualStudio.Project):
// an item of the project file with its type (ItemName), its Include path and its metadata. The
// metadata are kept as written and evaluated: $(Name) stands for the project property.
using System;
using System.Collections.Generic;

namespace Microsoft.VisualStudio.Project
{
    public class ProjectElement
    {
        private readonly Dictionary<string, string> metadata = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> evaluated = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Adds an item of the type to the project.</summary>
        public ProjectElement(ProjectNode project, string itemPath, string itemType)
        {
            Project = project;
            Include = itemPath;
            ItemName = itemType;
            project?.Items.Add(this);
        }

        public ProjectNode Project { get; }

        /// <summary>The item type, e.g. Compile or Content.</summary>
        public string ItemName { get; set; }

        public string Include { get; private set; }

        public string GetMetadata(string name)
        {
            if (string.Equals(name, "Include", StringComparison.OrdinalIgnoreCase)) return Include;
            return evaluated.TryGetValue(name, out var value) ? value : string.Empty;
        }

        public void SetMetadata(string name, string value)
        {
            if (string.Equals(name, "Include", StringComparison.OrdinalIgnoreCase)) Rename(value);
            else
            {
                metadata[name] = value;
                evaluated[name] = Project?.Expand(value) ?? value;
            }
            if (Project != null) Project.IsDirty = true;
        }

        public void Rename(string newPath)
        {
            Include = newPath;
            if (Project != null) Project.IsDirty = true;
        }

        /// <summary>Evaluates the metadata again against the project's properties.</summary>
        public void RefreshProperties()
        {
            foreach (var m in metadata) evaluated[m.Key] = Project?.Expand(m.Value) ?? m.Value;
        }

        public void RemoveFromProjectFile()
        {
            if (Project != null && Project.Items.Remove(this)) Project.IsDirty = true;
        }
    }
}
