/*
 * Builds a curve creator around a teach recording. The constructor calls Load, which resolves the
 * given file or folder path to a .tas file and its folder. It loads the first leaf symbol it finds
 * there into a sequence and wraps that sequence in a chart and a chart panel. Export writes every
 * sequence as a new data file under a folder that FindFolderPath derives from ProjectDirectory.
 * Override saves file-backed sequences back into FolderPath, which LoadAcquisition sets, so it
 * relies on an earlier load having found a folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TwinCAT.Analytics.DataScout;
using TwinCAT.IoT.Communication;
using TwinCAT.IoT.Communication.File;
using TwinCAT.IoT.Communication.Stream;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control {
	public class TeachFileCurveCreator:CurveCreatorVM {
		private string _filePath;
		private string _FolderPath;
		private string _projectDirectory;

		public TeachFileCurveCreator(string filePath, string projectDirectory) {
			CanRemoveCurves = false;
			LegendModifiable = true;
			FilePath = filePath;
			ProjectDirectory = projectDirectory;
			// Load is async void, so the constructor returns before Project and ChartPanel are
			// set; Loading stays true until the worker part finishes.
			Load();
		}

		public string FilePath {
			get { return _filePath; }
			set {
				// The setters notify only on a real change, so reassigning an equal path raises no
				// event.
				if(_filePath!=value) {
					_filePath = value;
					OnFilePathChanged();
				}
			}
		}
		private void OnFilePathChanged() {
			RaisePropertyChanged("FilePath");
		}
		public string FolderPath {
			get { return _FolderPath; }
			set {
				if(_FolderPath!=value) {
					_FolderPath = value;
					OnFolderPathChanged();
				}
			}
		}
		private void OnFolderPathChanged() {
			RaisePropertyChanged("FolderPath");
		}
		public string ProjectDirectory {
			get { return _projectDirectory; }
			set {
				if(_projectDirectory!=value) {
					_projectDirectory = value;
					OnProjectDirectoryChanged();
				}
			}
		}
		private void OnProjectDirectoryChanged() {
			RaisePropertyChanged("ProjectDirectory");
		}

		public async void Load() {
			Loading = true;
			// These instances only give the variables defaults; the task replaces both before
			// using them.
			DataScoutProject newProject = new DataScoutProject();
			YIFusionChart fusionChart = new YIFusionChart();
			fusionChart.EnabledSpacingFunction = false;
			// The whole build runs on a worker thread. Any exception becomes fusionChart = null,
			// which the check after the await reports as an error.
			await Task.Run(() => {
				try {
					newProject = new DataScoutProject();
					newProject.SuppressMessages = true;
					fusionChart = new YIFusionChart();
					fusionChart.EnabledSpacingFunction = false;
					// The curve's sequence joins the project's data pool, which Export reads.
					newProject.AddMember(new DataPool());
					//default setting for layout
					newProject.AddMember(fusionChart);
					var fusionAxisGroup = new FusionAxisGroup();
					fusionChart.AddMember(fusionAxisGroup);
					var fusionChannel = new FusionChannel();
					var interpreter = new AcquisitionInterpreter();
					var sequence = LoadAcquisition();
                    interpreter.Acquisition = sequence;
					fusionChannel.AddMember(interpreter);
					fusionAxisGroup.AddMember(fusionChannel);
					// Gives the chart its style, which its view reads (as a record validates its charts).
					fusionChart.Validate();

				} catch { fusionChart = null; }
			});
			if(fusionChart == null) {
				Loading = false;
				RaiseMessage($"Unable to load chart for curve creator.", MessageType.Error);
				return;
			}
			Project = newProject;
			ChartPanel = new ChartPanel(fusionChart, ScopeUserSettings.Instance.GeneralOptions.GraphicLibrary);
			Loading = false;

		}

		/// <summary>
		/// A directory path becomes FolderPath, and FilePath becomes its first *.tas file, or
		/// Teach.tas inside it when there is none. An existing file path gives its own directory as
		/// FolderPath. For example, folder T holding A.tas yields FolderPath T and FilePath
		/// T/A.tas. With no folder or no symbol, a CustomSequence from 0 to 1000 named Teach is
		/// returned.
		/// </summary>
		private Sequence LoadAcquisition() {
            if (!string.IsNullOrEmpty(FilePath)){
                // An already known FolderPath skips this resolution.
                if(string.IsNullOrEmpty(FolderPath)) {
                    if (Directory.Exists(FilePath)) {
                        var diInfo = new DirectoryInfo(FilePath);
                        FolderPath = diInfo.FullName;
                        var fileInfo = diInfo.EnumerateFiles("*.tas").FirstOrDefault();
                        if(fileInfo != null) {
                            FilePath = fileInfo.FullName;
                        } else {
                            FilePath = Path.Combine(FolderPath, "Teach.tas");
                        }
                    } else if (File.Exists(FilePath)) {
                        var fileInfo = new FileInfo(FilePath);
                        FolderPath = fileInfo.DirectoryName;
                    }
                }
                if (!string.IsNullOrEmpty(FolderPath)) {
                    using (TcIoTFile file = new TcIoTFile(FolderPath)) {
						// Only the first top-level symbol that yields a leaf is used; the
						// remaining symbols are ignored.
						if (file.Symbols!=null && file.Symbols.SymbolInfo.Symbols.Count > 0) {
                            foreach(var fileSymbol in file.Symbols.SymbolInfo.Symbols) {
                                var symbol = FindDataSymbol(fileSymbol);
								if(symbol != null) {
									var teachSequence = new CustomIotFileSequence() {ExportTasFileName = Path.GetFileName(FilePath) };
									// Every ".tas" in the name is replaced, so Teach.tas becomes
									// Teach.tay.
									teachSequence.ExportTayFileName = teachSequence.ExportTasFileName.Replace(".tas", ".tay");
									teachSequence.RefFilePath = FolderPath;
									teachSequence.SymbolName = symbol.Name;
									teachSequence.Name = symbol.Name;
									teachSequence.AddFromTimeRange();
									teachSequence.UnsavedChanges=false;
									// CanOverride is set only here, so the fallback sequence never
									// enables overriding.
									CanOverride = true;
									return teachSequence;
								}
								
							}
						}
                    }
                }
            }
            return new CustomSequence(0, 1000) { Name = "Teach" };
		}
		/// <summary>
		/// Searches depth-first and returns the first symbol without sub-symbols. It returns null
		/// only when a symbol reports sub-symbols but none of them leads to a leaf.
		/// </summary>
		private TcIoTSymbol FindDataSymbol(TcIoTSymbol symbol) {
            if (symbol.HasSubSymbols) {
				TcIoTSymbol subSymbol = null;
				foreach(var sSymbol in symbol.SubSymbols) {
					subSymbol = FindDataSymbol(sSymbol);
					if (subSymbol != null)
						break;
                }
				return subSymbol;
			} else
            {
                return symbol;
            }
        }

		protected override bool Export() {
			try {
				Loading = true;
				if (Project != null && Project.DataPool != null) {
					//Only available, because it creates a teachfile for the project, there is no point to export everything
					_AskExportOnlyVisible(typeof(ScopeProject));

					if (Sequences.Any()) {
						var sequencePath = FindFolderPath(ProjectDirectory);
						if (Directory.Exists(sequencePath)) {
							foreach(var sequence in Sequences) {
								sequence.ExportOptions = SequenceExportOptions.None;
								var data = new IotFileSequenceData();
								var alyPath = sequence.NewDataAlyFilePath(sequencePath);
								// Only sequences whose export succeeds are added. The method still
								// returns true once the folder exists, even if every export
								// failed.
								if (sequence.ExportToAlyFile(alyPath, 10000u)) {
									data.TasFile = sequence.GetTasPath(alyPath, false);
									AddExport(data);
								}
							}

							return true;
						}
					}
				}
				return false;
			} finally {
				// The finally block resets Loading on every return path.
				Loading = false;
			}
		}
		protected override bool Override() {
			try {
				Loading = true;
				if (Project != null && Project.DataPool != null) {
					//Only available, because it creates a teachfile for the project, there is no point to export everything
					_AskExportOnlyVisible(typeof(ScopeProject));

					// Only IotFileSequence instances are saved, and only when FolderPath names an
					// existing directory.
					if (Sequences.OfType<IotFileSequence>().Any() && Directory.Exists(FolderPath)) {
						foreach(var sequence in Sequences.OfType<IotFileSequence>()) {
							sequence.ExportOptions = Scope.API.SequenceExportOptions.None;
							var data = new IotFileSequenceData();
							// DataFilePath and LocalData are set before SaveData, and the .tas
							// path is then read from the same FolderPath.
							sequence.DataFilePath = FolderPath;
							sequence.LocalData = true;
							sequence.SaveData();
							data.TasFile = sequence.GetTasPath(FolderPath, false);
							AddExport(data);
						}
						return true;
					
					}
				}
				return false;
			} finally {
				Loading = false;
			}
		}
	}
}
