/*
 * A WinForms control that scans a chosen folder for PLC source files containing filter structs,
 * shows them in a checkable tree, and writes the current filter design into the structs the user
 * checks. ScanSolutionFolder builds a three-level tree: the folder as root, one node per file, and
 * one node per recognised struct. Each struct node has a tooltip comparing the current text with
 * the replacement text. It also records in `layer` how many structs each file holds.
 * TransferFilterToPlc needs a prior scan of the same folder, maps checked nodes back to struct
 * positions through `layer`, and passes them with strings from FilterSet to
 * HelperPlc.ReplaceSelectedFilter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using TCD = System.Diagnostics.Debug;
using TwinCAT.Measurement.FilterDesigner;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.FilterDesigner
{
	public class FilterDesignerParsePlcSolutionFolder : UserControl
	{
		private FilterDesignerSetBase	 		@set;
		private string 							_solutionFolder;
		private IContainer						components;
		private TableLayoutPanel				tableLayoutPanel1;
		private TreeView						treeView1;
		private FolderBrowserDialog				folderBrowserDialog1;
		private ToolTip							toolTip1;
		private List<STFilterPlc>				_scannedFileList = new List<STFilterPlc>();
		private List<STFilterPlc>				_checkedScannedFileList = new List<STFilterPlc>();
		/// <summary>
		/// Maps a file's index under the root node to the number of tokens counted for that file
		/// during the last scan; TransferFilterToPlc walks it to find each struct node by position.
		/// </summary>
		private Dictionary<int, int>			layer = new Dictionary<int, int>();
		/// <summary>
		/// Cleared at the start of every scan and set to the scanned path only when a scan found at
		/// least one file; TransferFilterToPlc compares it with _solutionFolder to require a
		/// matching scan.
		/// </summary>
		private string							folder = "";

		public FilterDesignerParsePlcSolutionFolder()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Like the other getters below, returns an empty string when FilterSet is null or not a
		/// FilterDesignerFilterSet, so callers get text rather than an exception.
		/// </summary>
		private string CopyIIRSpecForPLC()
		{
			string ret = "";
			if (FilterSet != null)
			{
				var filterSet = FilterSet as FilterDesignerFilterSet;
				if (filterSet == null) return ret;

				ret = filterSet.CopyIIRSpecForPLC();
			}

			return ret;
		}

		private string CopyIIRCoeffForPLC()
		{
			string ret = "";
			if (FilterSet != null)
			{
				var filterSet = FilterSet as FilterDesignerFilterSet;
				if (filterSet == null) return ret;

				ret = filterSet.CopyIIRCoeffForPLC("aCoeffsA_FTRDSGNR", "aCoeffsB_FTRDSGNR");
			}

			return ret;
		}

		private string GetCoeffA()
		{
			string ret = "";
			if (FilterSet != null)
			{
				var filterSet = FilterSet as FilterDesignerFilterSet;
				if (filterSet == null) return ret;

				ret = filterSet.GetCoeffAForPLC();
			}

			return ret;
		}

		private string GetCoeffB()
		{
			string ret = "";
			if (FilterSet != null)
			{
				var filterSet = FilterSet as FilterDesignerFilterSet;
				if (filterSet == null) return ret;

				ret = filterSet.GetCoeffBForPLC();
			}

			return ret;
		}

		private string CopyIIRSosForPLC()
		{
			string ret = "";
			if (FilterSet != null)
			{
				var filterSet = FilterSet as FilterDesignerFilterSet;
				if (filterSet == null) return ret;

				ret = filterSet.CopyIIRSosForPLC("aCoeffsSos_FTRDSGNR");
			}

			return ret;
		}

		private string GetCoeffSos()
		{
			string ret = "";
			if (FilterSet != null)
			{
				var filterSet = FilterSet as FilterDesignerFilterSet;
				if (filterSet == null) return ret;

				ret = filterSet.GetCoeffSosForPLC();
			}

			return ret;
		}


		public FilterDesignerSetBase FilterSet
		{
			get { return this.set; }
			set { this.set = value; }
		}

		public string SolutionFolder
		{
			get { return _solutionFolder; }
			set { _solutionFolder = value; }
		}

		public List<STFilterPlc> FileList
		{
			get { return _scannedFileList; }
		}

		/// <summary>
		/// Resets only the path and the tree; the scanned lists, `layer` and `folder` keep their
		/// values.
		/// </summary>
		public void InitControls()
		{
			_solutionFolder = "";
			treeView1.Nodes.Clear();
		}


		public void ScanSolutionFolder()
		{
			try
			{
				// State is cleared before validation, so a scan that fails leaves `folder` empty
				// and a later transfer is refused.
				folder = "";
				_scannedFileList.Clear();
				treeView1.Nodes.Clear();
				layer.Clear();

				// Exceptions thrown here are caught below and forwarded to the filter set's error
				// handler.
				if (string.IsNullOrWhiteSpace(_solutionFolder))
				{
					throw new Exception("Please select a solution folder.");
				}

				if (!Directory.Exists(_solutionFolder))
				{
					throw new Exception("This folder does not exist.");
				}

				string path = _solutionFolder;

				_scannedFileList = HelperPlc.ExtractFileListWithStruct(path);

				if (_scannedFileList.Count > 0)
				{
					// i is the index of the file node under the root and matches the index in
					// _scannedFileList; j counts tokens within the current file and restarts at
					// zero for each file, giving labels such as "ST_FTR_IIRSpec 0" and
					// "ST_FTR_IIRCoeff 1".
					int i = 0;
					int j = 0;
					var treeParentNode = new TreeNode(path);
					treeView1.Nodes.Add(treeParentNode);

					foreach (STFilterPlc item in _scannedFileList)
					{
						string tString = _solutionFolder;
						// Strips the solution folder from the full file name to show a relative
						// path, e.g. folder C:\Sln and file C:\Sln\Plc\Main.TcPOU display as
						// \Plc\Main.TcPOU.
						tString = item.sFilename.Replace(tString, "");
						var treeChildNode = new TreeNode(tString);
						treeView1.Nodes[0].Nodes.Add(treeChildNode);

						foreach (STFilterTokens struc in item.ListSTFilterTokens)
						{
							// Tokens of any other struct type get no node, but j still advances
							// for them.
							TreeNode treeGrandChildNode = null;
							if (struc.stIIRType == EStructType.ST_FTR_IIRSpec)
							{
								treeGrandChildNode = new TreeNode("ST_FTR_IIRSpec " + j.ToString());
							}
							if (struc.stIIRType == EStructType.ST_FTR_IIRCoeff)
							{
								treeGrandChildNode = new TreeNode("ST_FTR_IIRCoeff " + j.ToString());
							}
							if (struc.stIIRType == EStructType.ST_FTR_IIRSos)
							{
								treeGrandChildNode = new TreeNode("ST_FTR_IIRSos " + j.ToString());
							}

							// bevor receives the snippet as it currently reads, with the token
							// replaced by the old text; affectedWithComments receives the snippet
							// as it would read after the transfer.
							string bevor = "";
							string affectedWithComments = "";

							if (struc.stIIRType == EStructType.ST_FTR_IIRSpec)
							{
								string ret1 = HelperPlc.RecoverAllComments(struc.sAffectedSnippet, item.dictComment);
								string h = CopyIIRSpecForPLC();
								affectedWithComments = ret1.Replace(struc.sToken, h);
								bevor = ret1.Replace(struc.sToken, struc.sOldText);
							}
							else if (struc.stIIRType == EStructType.ST_FTR_IIRCoeff)
							{
								string coeffA = GetCoeffA();
								string coeffB = GetCoeffB();
								// The helper fills bevor through the ref parameter and returns the
								// changed text; the token left in bevor is then swapped for the
								// old text.
								affectedWithComments = HelperPlc.GetBevorAfterTooltipChanges(CopyIIRCoeffForPLC(), ref bevor, affectedWithComments, struc, item.dictComment, coeffA, coeffB);
								bevor = bevor.Replace(struc.sToken, struc.sOldText);
							}
							else if (struc.stIIRType == EStructType.ST_FTR_IIRSos)
							{								
								string coeffSos = GetCoeffSos();
								affectedWithComments = HelperPlc.GetBevorAfterTooltipChangesSos(CopyIIRSosForPLC(), ref bevor, affectedWithComments, struc, item.dictComment, coeffSos);
								bevor = bevor.Replace(struc.sToken, struc.sOldText);
							}

							// Comments are restored into the before text for all three struct
							// types.
							bevor = HelperPlc.RecoverAllComments(bevor, item.dictComment);
							if (treeGrandChildNode != null)
							{
								// The tooltip shows the current text above a dashed separator and
								// the new text below it.
								treeGrandChildNode.ToolTipText = bevor + "\n--------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------------\n" + affectedWithComments;
							}

							if (treeGrandChildNode != null)
							{
								treeView1.Nodes[0].Nodes[i].Nodes.Add(treeGrandChildNode);
							}

							++j;
						}

						// Stores the token count for this file, e.g. a first file with three
						// tokens gives layer[0] = 3.
						layer.Add(i, j);
						j = 0;
						++i;
					}

					treeView1.ExpandAll();

					folder = _solutionFolder;
				}
				else
				{
					// An empty result is reported as a debug message and not as an error.
					FilterDesignerFilterSet filterSet = this.set as FilterDesignerFilterSet;
					if (filterSet == null) return;

					filterSet.HandleExternalMessage("No filter structs found.", MessageEventArgs.MessageType.DebugMessage);
				}
			}
			catch (Exception ex)
			{
				// When FilterSet is not a FilterDesignerFilterSet, the exception is dropped
				// without any report.
				FilterDesignerFilterSet filterSet = this.set as FilterDesignerFilterSet;
				if (filterSet == null) return;
				filterSet.HandleExternalError(ex);
			}
		}

		public void TransferFilterToPlc()
		{
			try
			{
				// Refuses to write unless the last scan succeeded on this exact path, and clears
				// the tree so stale nodes cannot be used.
				if(!string.Equals(_solutionFolder, folder))
				{
					treeView1.Nodes.Clear();
					throw new Exception("Don´t change the solution folder after the scan.");
				}

				string path = _solutionFolder;

				_checkedScannedFileList.Clear();

				// Files are extracted from disk again and copied. Checked marks are set on the
				// copy by position, so these positions must line up with the tree built by the
				// last scan.
				_scannedFileList = HelperPlc.ExtractFileListWithStruct(path);
				_checkedScannedFileList = HelperPlc.CopySTFilterPlc(_scannedFileList);



				int treeNodesCount = 0;

				foreach (KeyValuePair<int, int> pair in layer)
				{
					for (int i = 0; i < pair.Value; i++)
					{
						if (treeView1.Nodes[0].Nodes[pair.Key].Nodes[i].Checked == true)
						{
							// Marks token i of file pair.Key as selected in the copy;
							// treeNodesCount counts every checked struct node.
							_checkedScannedFileList[pair.Key] = HelperPlc.checkElementOfListStruct(_checkedScannedFileList[pair.Key], i, true);
							++treeNodesCount;
						}
					}
				}


				if (treeNodesCount > 0)
				{
					FilterDesignerFilterSet filterSet = this.set as FilterDesignerFilterSet;
					if (filterSet == null) return;

					// These settings are checked only once at least one node is checked.
					if (!filterSet.EnablePLCOptions)
					{
						throw new Exception("Please set EnablePLCOptions to true.");
					}

					if (filterSet.Precision != EPrecision.FloatingPoint64Bit)
					{
						throw new Exception("Precision must be " + EPrecision.FloatingPoint64Bit + ".");
					}

					int changed = 0;
					string coeffA = GetCoeffA();
					string coeffB = GetCoeffB();
					string newWriteTokenParameterList = CopyIIRSpecForPLC();
					string newWriteFilterCoefficients = CopyIIRCoeffForPLC();
					string newWriteFilterSos = CopyIIRSosForPLC();
					string coeffSos = GetCoeffSos();
					// Returns the number of changed files, which decides between the rescan and
					// the "No files changed" message.
					changed = HelperPlc.ReplaceSelectedFilter(_checkedScannedFileList, newWriteTokenParameterList, newWriteFilterCoefficients, coeffA, coeffB, newWriteFilterSos, coeffSos);

					if (changed > 0)
					{
						filterSet.HandleExternalMessage(changed + " files changed", MessageEventArgs.MessageType.DebugMessage);

						{
							// Rescans so the tree and tooltips show the new file contents; this
							// rebuilds the tree, so all check marks are cleared.
							ScanSolutionFolder();
							treeView1.SelectedNode = null;
						}
					}
					else
					{
						filterSet.HandleExternalMessage("No files changed", MessageEventArgs.MessageType.DebugMessage);
					}
				}
				else
				{
					FilterDesignerFilterSet filterSet = this.set as FilterDesignerFilterSet;
					if (filterSet == null) return;

					filterSet.HandleExternalMessage("Please choose a node first", MessageEventArgs.MessageType.DebugMessage);
				}
			}
			catch (Exception ex)
			{
				FilterDesignerFilterSet filterSet = this.set as FilterDesignerFilterSet;
				if (filterSet == null) return;
				filterSet.HandleExternalError(ex);
			}
		}


		private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
		{
			// Programmatic check changes, including those made by SetChildrenChecked, arrive with
			// action Unknown; skipping them means only a user click starts propagation.
			if (e.Action != TreeViewAction.Unknown)
			{
				SetChildrenChecked(e.Node);
			}
		}

		/// <summary>
		/// Copies the node's check state to every descendant, and assigns only where the state
		/// differs.
		/// </summary>
		private void SetChildrenChecked(TreeNode treeNode)
		{
			foreach (TreeNode node in treeNode.Nodes)
			{
				if (node.Checked != treeNode.Checked)
					node.Checked = treeNode.Checked;
				if (node.Nodes.Count > 0)
				{
					SetChildrenChecked(node);
				}
			}
		}

		/// <summary>
		/// Returns the previous path unchanged when the dialog is cancelled.
		/// </summary>
		public string BrowsePath()
		{
			if (DialogResult.OK == folderBrowserDialog1.ShowDialog())
			{
				_solutionFolder = folderBrowserDialog1.SelectedPath;
			}

			return _solutionFolder;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out a single-cell table that fills the control and holds the tree, with checkboxes
		/// and node tooltips turned on and the check handler attached.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.treeView1 = new TreeView();
			this.folderBrowserDialog1 = new FolderBrowserDialog();
			this.toolTip1 = new ToolTip(this.components);
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();

			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.treeView1, 0, 0);
			this.tableLayoutPanel1.Dock = DockStyle.Fill;
			this.tableLayoutPanel1.Location = new Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
			this.tableLayoutPanel1.Size = new Size(300, 500);
			this.tableLayoutPanel1.TabIndex = 13;

			this.treeView1.CheckBoxes = true;
			this.treeView1.Dock = DockStyle.Fill;
			this.treeView1.Location = new Point(3, 3);
			this.treeView1.Name = "treeView1";
			this.treeView1.ShowNodeToolTips = true;
			this.treeView1.Size = new Size(294, 494);
			this.treeView1.TabIndex = 12;
			this.treeView1.AfterCheck += new TreeViewEventHandler(this.treeView1_AfterCheck);

			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "FilterDesignerParsePlcSolutionFolder";
			this.Size = new Size(300, 500);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
