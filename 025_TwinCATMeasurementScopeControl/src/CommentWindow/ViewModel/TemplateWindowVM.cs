using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control.CommentWindow.ViewModel
{
    /// <summary>
    /// View model of the template window: the comment templates of the user's template folder
    /// (<see cref="TemplateFolder"/>), each edited as a <see cref="CommentTemplateVM"/>; new ones are
    /// added, removed ones deleted with their file, and <see cref="Save"/> writes the changed ones
    /// (the window saves when it closes). The "AddTemplateComment" menu commands of the project
    /// members make a comment from a template file.
    /// </summary>
    public class TemplateWindowVM : ModelBase
    {
        private ICommand addTemplateCommand;

        public TemplateWindowVM()
        {
            ToolBarVM = new ToolBarVM();
            Templates = new ObservableCollection<CommentTemplateVM>();
            if (Directory.Exists(TemplateFolder))
            {
                foreach (string file in Directory.GetFiles(TemplateFolder, "*" + CommentTemplate.TemplateSuffix).OrderBy(x => x))
                {
                    if (MeasurementMemberLoader.ReadMember(file, typeof(CommentTemplate), typeof(CommentTemplate).Assembly) is CommentTemplate template)
                        Add(template);
                }
            }
        }

        /// <summary>The folder of the templates: "CommentTemplates" in the user settings folder.</summary>
        public static string TemplateFolder => Path.Combine(ScopeProjectBase.ScopeUserSettingsFolder, "CommentTemplates");

        public ToolBarVM ToolBarVM { get; }

        public ObservableCollection<CommentTemplateVM> Templates { get; }

        /// <summary>Adds a new, empty template.</summary>
        public ICommand AddTemplateCommand => addTemplateCommand ?? (addTemplateCommand = new RelayCommand(x => Add(new CommentTemplate())));

        /// <summary>Writes the changed templates into the template folder (new ones get a free file name).</summary>
        public void Save()
        {
            Directory.CreateDirectory(TemplateFolder);
            foreach (CommentTemplateVM template in Templates)
                template.Save(TemplateFolder);
        }

        private CommentTemplateVM Add(CommentTemplate template)
        {
            var vm = new CommentTemplateVM(template, ToolBarVM);
            vm.DeleteMember += Template_DeleteMember;
            Templates.Add(vm);
            return vm;
        }

        private void Template_DeleteMember(object sender, System.EventArgs e)
        {
            var vm = (CommentTemplateVM)sender;
            vm.DeleteMember -= Template_DeleteMember;
            Templates.Remove(vm);
            if (File.Exists(vm.ReferencedModel.FilePath))
                File.Delete(vm.ReferencedModel.FilePath);
        }
    }
}
