// Stand-in for the browse objects of Microsoft's MPF for projects (Microsoft.VisualStudio.Project):
// the properties of a node as the host's property grid and automation see them, described by
// their public properties.
using System;
using System.ComponentModel;

namespace Microsoft.VisualStudio.Project
{
    public class NodeProperties : ICustomTypeDescriptor
    {
        public NodeProperties(HierarchyNode node)
        {
            Node = node;
        }

        [Browsable(false)]
        public HierarchyNode Node { get; }

        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);

        string ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);

        string ICustomTypeDescriptor.GetComponentName() => Node.Caption;

        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() => TypeDescriptor.GetDefaultProperty(this, true);

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        /// <summary>
        /// The descriptors come back as the type gives them; MPF wraps each one in a
        /// DesignPropertyDescriptor.
        /// </summary>
        public PropertyDescriptorCollection GetProperties() => TypeDescriptor.GetProperties(this, true);

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes) => TypeDescriptor.GetProperties(this, attributes, true);

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) => this;
    }

    public class FileNodeProperties : NodeProperties
    {
        public FileNodeProperties(HierarchyNode node)
            : base(node)
        {
        }

        [Category("Misc"), DisplayName("Build Action")]
        public BuildAction BuildAction
        {
            get => Enum.TryParse(Node.ItemNode.ItemName, out BuildAction action) ? action : BuildAction.None;
            set => Node.ItemNode.ItemName = value.ToString();
        }

        [Category("Misc"), DisplayName("File Name")]
        public string FileName
        {
            get => Node.Caption;
            set => ErrorHandler.ThrowOnFailure(Node.SetEditLabel(value));
        }

        [Category("Misc"), DisplayName("Full Path")]
        public string FullPath => Node.Url;
    }

    public class ProjectNodeProperties : NodeProperties
    {
        public ProjectNodeProperties(ProjectNode node)
            : base(node)
        {
        }

        [Category("Misc"), DisplayName("Project File")]
        public string FileName => System.IO.Path.GetFileName(Node.Url);

        [Category("Misc"), DisplayName("Project Folder")]
        public string ProjectFolder => ((ProjectNode)Node).ProjectFolder;
    }
}
