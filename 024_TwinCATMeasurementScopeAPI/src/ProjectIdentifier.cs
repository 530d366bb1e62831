/*
 * Holds a project's name, id and file path and renders them as text: "Name (FilePath)" when both
 * are set, otherwise whichever one is set, otherwise an empty string. The Id never appears in the
 * text.
 */
using System;
using TwinCAT.Measurement.Extensibility.Interop.ProjectObserver;

namespace TwinCAT.Measurement.Scope.API
{
    public class ProjectIdentifier : IProjectIdentifier
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public string FilePath { get; set; }

        public override string ToString()
        {
            if (!String.IsNullOrEmpty(this.Name) && !String.IsNullOrEmpty(this.FilePath))
                return this.Name + " (" + this.FilePath + ")";

            if (!String.IsNullOrEmpty(this.Name))
                return this.Name ?? "";

            if (!String.IsNullOrEmpty(this.FilePath))
                return this.FilePath ?? "";

            return String.Empty;
        }
    }
}
