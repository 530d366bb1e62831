/*
 * Shows a modal browser for the file system of a remote target reached through MDPCommunication,
 * and copies the file the user picks. The Loaded handler connects, fills the filter combo box and
 * builds the root folder node. It then either lists drive letters into the tree or opens the root
 * directly. TvNode_Click is the central step: it builds a path from the node's parent chain and
 * reads that directory through ReadFilesSystem, which adds subfolder nodes and stores the listing
 * in the node's Tag. It then fills the list view from that listing. LvItem_Click and the Backspace
 * handler select a tree node and reuse TvNode_Click, with listedFolder recording which folder the
 * list shows. The Open button passes the text box path to MDP.CopyFile and returns its result as
 * DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;

namespace TwinCAT.SupportInfoReport
{
    /// <summary>
    /// Interaktionslogik für OpenFileDialogRemote.xaml
    /// </summary>
    #region internal classes

    public partial class OpenFileDialogRemote : System.Windows.Window
    {
        /// <summary>
        /// Target address; the Loaded handler passes it to MDP.Connect before any other remote
        /// call.
        /// </summary>
        TwinCAT.Ads.AmsNetId amsNetID;
        /// <summary>
        /// GDI bitmap handles created once in the constructor. TvNode_Click picks one by file
        /// extension for each file row, with index 6 as the default.
        /// </summary>
        private nint[] IntIcons = new nint[7];
        /// <summary>
        /// Carries every remote query; it must be connected in RemoteFileGUI_Loaded before the file
        /// system calls work.
        /// </summary>
        private MDPCommunication MDP = new MDPCommunication();
        /// <summary>
        /// Text of the root node and the first segment of every path built in TvNode_Click. It is
        /// stripped before querying the target, and Backspace stops at it.
        /// </summary>
        private string TargetName = "Remote PC";
        /// <summary>
        /// When true, the path keeps its leading backslash after TargetName is removed, and the
        /// drive letter listing is skipped.
        /// </summary>
        private bool isCE;
        /// <summary>
        /// Pipe-separated description/pattern pairs, parsed into ST_Filter entries in
        /// RemoteFileGUI_Loaded.
        /// </summary>
        private string Filter = "";
        /// <summary>
        /// Root of the folder tree; drives or top-level folders become its children, and the tree
        /// shows its ChildList rather than the node itself.
        /// </summary>
        ParentFolder rootPC = null;
        /// <summary>
        /// The folder whose contents the list shows; LvItem_Click opens a folder row among its
        /// children.
        /// </summary>
        ParentFolder listedFolder = null;

        /// <summary>
        /// Rows of the list view. ActListViewItems is used as the ItemsSource, so its index matches
        /// lVFileList.SelectedIndex.
        /// </summary>
        private OFDRListViewItem LVList = OFDRListViewItem.Instance;

        /// <summary>
        /// Frees a bitmap handle from GetHbitmap once its pixels have been turned into a WPF
        /// BitmapSource.
        /// </summary>
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(nint hObject);

        /// <summary>
        /// One filter choice. ToString returns Desc, so the combo box shows the description while
        /// TvNode_Click reads the pattern.
        /// </summary>
        private struct ST_Filter
        {
            public string Desc;
            public string Filter;

            public ST_Filter(string desc, string filter)
            {
                Desc = desc;
                Filter = filter;
            }
            public override string ToString()
            {
                return Desc;
            }
        }

        /// <summary>
        /// Loads a single icon from a resource file into a managed Icon.
        /// </summary>
        private class IconExtractor
        {

            [DllImport("Shell32.dll", EntryPoint = "ExtractIconExW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
            private static extern int ExtractIconEx(string sFile, int iIndex, out nint piLargeVersion, out nint piSmallVersion, int amountIcons);

            [DllImport("user32.dll", SetLastError = true)]
            private static extern bool DestroyIcon(nint hIcon);

            /// <summary>
            /// Asks ExtractIconEx for one icon at the given index in both sizes. It clones the
            /// requested size so both native handles can be destroyed in finally, and returns null
            /// if FromHandle or Clone throws.
            /// </summary>
            public static Icon Extract(string file, int number, bool largeIcon)
            {
                nint large;
                nint small;
                ExtractIconEx(file, number, out large, out small, 1);
                try
                {
                    return (Icon)System.Drawing.Icon.FromHandle(largeIcon ? large : small).Clone();
                }
                catch
                {
                    return null;
                }
                finally
                {
                    // Both native handles are released whether or not the clone succeeded; the
                    // returned clone does not depend on them.
                    if (large != 0)
                        DestroyIcon(large);
                    if (small != 0)
                        DestroyIcon(small);
                }
            }
        }
        #endregion internal classes

        #region eventhandler
        /// <summary>
        /// Initialisierung
        /// </summary>
        /// <param name="amsNetID">Zielsystem</param>
        /// <param name="filter">Datei-Filter</param>
        public OpenFileDialogRemote(TwinCAT.Ads.AmsNetId amsNetID, string filter)
        {
            CustomComponentInitializer.internatInitializeComponent(this, ref this._contentLoaded, "");
            this.amsNetID = amsNetID;
            Filter = filter;
            // Each icon becomes a GDI bitmap handle kept in IntIcons, so file rows can build an
            // ImageSource without extracting again. Slots 2 and 4 hold the same icon.
            nint intFile = new nint();
            intFile = IconExtractor.Extract("shell32.dll", 261, true).ToBitmap().GetHbitmap();
            IntIcons[0] = intFile;
            intFile = IconExtractor.Extract("imageres.dll", 71, true).ToBitmap().GetHbitmap();
            IntIcons[1] = intFile;
            intFile = IconExtractor.Extract("shell32.dll", 72, true).ToBitmap().GetHbitmap();
            IntIcons[2] = intFile;
            intFile = IconExtractor.Extract("mmcndmgr.dll", 1, true).ToBitmap().GetHbitmap();
            IntIcons[3] = intFile;
            intFile = IconExtractor.Extract("shell32.dll", 72, true).ToBitmap().GetHbitmap();
            IntIcons[4] = intFile;
            intFile = IconExtractor.Extract("imageres.dll", 97, true).ToBitmap().GetHbitmap();
            IntIcons[5] = intFile;
            intFile = IconExtractor.Extract("shell32.dll", 0, true).ToBitmap().GetHbitmap();
            IntIcons[6] = intFile;
        }
        /// <summary>
        /// Erfrage logische Laufwerke des Zielsystems
        /// </summary>
        /// <param name="RootNode">Root-Node für des TreeView</param>
        private void ReadDriveLetters(TreeViewItem RootNode)
        {
            // Each drive string from MDP loses its backslashes, e.g. "C:\" becomes "C:", so
            // TvNode_Click later builds paths like "C:\Logs". Any exception shows a message and
            // closes the window.
            try
            {
                List<string> HDList = new List<string>();
                if (MDP.DriveLetter(out HDList))
                {
                    if (HDList.Count > 0)
                    {
                        ParentFolder tmpParentFolder;
                        foreach (string HD in HDList)
                        {
                            tmpParentFolder = new ParentFolder(IconExtractor.Extract("shell32.dll", 3, true), HD.Replace("\\", ""));
                            tmpParentFolder.MouseDoubleClick += new MouseButtonEventHandler(TvNode_Click);
                            rootPC.AddChild(tmpParentFolder);
                            // The tree is bound to rootPC.ChildList, so the drives appear as
                            // top-level nodes.
                            this.tvBrowser.ItemsSource = rootPC.ChildList;
                            this.tvBrowser.Items.Refresh();
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show(this, "Could not read the Remote HDD names!", this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
            }
        }
        /// <summary>
        /// Abfrage der Dateien des Zielsystems
        /// </summary>
        /// <param name="searchPattern">Such-Pfad -> Liefert alle Unterverzeichnisse</param>
        /// <param name="RootNode">Root-Node für den TreeView</param>
        private ParentFolder ReadFilesSystem(string searchPattern, ParentFolder RootNode)
        {
            // Lists searchPattern plus "\*". Subfolder nodes are added only while the node has no
            // children, so reopening a folder does not duplicate them. The Tag is replaced on
            // every call, so the list view always shows the latest listing.
            List<ST_DirInfo> FileList;
            MDP.FileSystemObject(searchPattern + "\\*", out FileList);
            if (FileList.Count > 0 && RootNode.ChildList.Count == 0)
            {
                // Sorting happens only on the first read, when children are added; later listings
                // keep the order the target returned.
                FileList.Sort(delegate (ST_DirInfo v1, ST_DirInfo v2) { return (v1.Name.CompareTo(v2.Name)); });
                ParentFolder tmpParentFolder;
                foreach (ST_DirInfo tmpFileObj in FileList)
                {
                    if (tmpFileObj.isDirectory)
                    {
                        tmpParentFolder = new ParentFolder(IconExtractor.Extract("shell32.dll", 3, true), tmpFileObj.Name);
                        tmpParentFolder.MouseDoubleClick += new MouseButtonEventHandler(TvNode_Click);
                        RootNode.AddChild(tmpParentFolder);
                    }
                }
            }
            RootNode.Tag = FileList;
            return RootNode;
        }
        /// <summary>
        /// Datei-Name in Edit-Feld ausgeben
        /// </summary>
        private void LviFile_Select(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 with no selection, hence the bounds check. lActualIn ends with a
            // backslash, so "C:\Logs\" plus "a.txt" gives "C:\Logs\a.txt", the path BtnOpen
            // copies.
            if (this.lVFileList.SelectedIndex < LVList.ActListViewItems.Count && this.lVFileList.SelectedIndex >= 0)
            {
                FileData tmpItem = LVList.ActListViewItems[this.lVFileList.SelectedIndex];
                tbFilename.Text = lActualIn.Content.ToString() + tmpItem.Name;
            }
        }
        /// <summary>
        /// Ausgewähltes Verzeichnis aktivieren
        /// </summary>
        private void LvItem_Click(object sender, RoutedEventArgs e)
        {
            // Only rows with FileType "File Folder" qualify; TvNode_Click gives folder rows
            // exactly that value.
            if (this.lVFileList.SelectedIndex < LVList.ActListViewItems.Count && this.lVFileList.SelectedIndex >= 0 &&
                LVList.ActListViewItems[this.lVFileList.SelectedIndex].FileType.CompareTo("File Folder") == 0)
            {
                // Before any folder has been listed, the lookup falls back to the root's children.
                ParentFolder actFolder = listedFolder ?? rootPC;
                ParentFolder tmpItem = null;
                foreach (ParentFolder child in actFolder.ChildList)
                {
                    if (child.TextValue.CompareTo(LVList.ActListViewItems[this.lVFileList.SelectedIndex].Name) == 0)
                    {
                        tmpItem = child;
                        break;
                    }
                }
                if (tmpItem != null)
                {
                    tmpItem.IsSelected = true;
                    // A fresh RoutedEventArgs starts with Handled false, so TvNode_Click does not
                    // return early.
                    TvNode_Click(tmpItem, new System.Windows.RoutedEventArgs(TreeViewItem.MouseLeftButtonDownEvent, tmpItem));
                }
            }
        }
        /// <summary>
        /// Öffnet ausgewähltes Verzeichnis
        /// </summary>
        private void TvNode_Click(object sender, RoutedEventArgs e)
        {
            // MouseDoubleClick on a nested TreeViewItem also reaches its ancestor items. The first
            // handler sets Handled, so the ancestors stop here.
            if (e.Handled == true)
                return;

            this.Cursor = Cursors.Wait;
            ParentFolder actPF = (ParentFolder)sender;
            // Unselected nodes are ignored, which is why every caller sets IsSelected before
            // calling.
            if (((System.Windows.Controls.TreeViewItem)sender).IsSelected)
            {
                e.Handled = true;
                LVList.ClearList();
                this.lVFileList.ItemsSource = null;
                try
                {
                    ParentFolder tmpParentFolder = (ParentFolder)sender;
                    string searchString = tmpParentFolder.TextValue;

                    // Walks Parent links up to a node with no parent. For example, "Logs" under
                    // "C:" under the root gives "Remote PC\C:\Logs", which becomes "C:\Logs" after
                    // "Remote PC\" is removed.
                    while (tmpParentFolder.Parent != null)
                    {
                        tmpParentFolder = (ParentFolder)tmpParentFolder.Parent;
                        searchString = tmpParentFolder.TextValue + "\\" + searchString;
                    }
                    if (this.isCE)
                        actPF = this.ReadFilesSystem(searchString.Replace(this.TargetName, ""), actPF);
                    else
                        actPF = this.ReadFilesSystem(searchString.Replace(this.TargetName + "\\", ""), actPF);
                    actPF.IsSelected = true;
                    // Lets LvItem_Click resolve folder rows among this node's children.
                    listedFolder = actPF;
                    if (actPF.Tag != null)
                    {
                        // The trailing backslash lets LviFile_Select append a file name directly.
                        if (this.isCE)
                            lActualIn.Content = searchString.Replace(this.TargetName, "") + "\\";
                        else
                            lActualIn.Content = searchString.Replace(this.TargetName + "\\", "") + "\\";
                        // Two passes over the same listing put all folders above the files.
                        foreach (ST_DirInfo tmpFilObj in (List<ST_DirInfo>)actPF.Tag)
                        {
                            if (tmpFilObj.isDirectory)
                            {
                                // A fresh icon is extracted for each folder row, and its bitmap
                                // handle is deleted as soon as the BitmapSource has been created
                                // from it.
                                nint intFile = new nint();
                                intFile = IconExtractor.Extract("shell32.dll", 3, true).ToBitmap().GetHbitmap();
                                ImageSource imageSourceFile = Imaging.CreateBitmapSourceFromHBitmap(intFile, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                                DeleteObject(intFile);

                                LVList.AddItem(new FileData() { Name = tmpFilObj.Name, FileType = "File Folder", Source = imageSourceFile });
                            }
                        }
                        foreach (ST_DirInfo tmpFilObj in (List<ST_DirInfo>)actPF.Tag)
                        {
                            if (tmpFilObj.isDirectory == false)
                            {
                                // "*.*" accepts every file. Any other pattern loses its asterisks
                                // and must be a case-insensitive suffix, e.g. "*.txt" becomes
                                // ".TXT" and matches "LOG.TXT".
                                if (((ST_Filter)cbFileFilter.SelectedItem).Filter == "*.*" ||
                                    tmpFilObj.Name.ToUpper().EndsWith(((ST_Filter)cbFileFilter.SelectedItem).Filter.ToUpper().Replace("*", "")))
                                {
                                    // The type column is the text after the last dot; a name
                                    // without a dot shows the whole name.
                                    string fileType = tmpFilObj.Name.Split('.').Last();
                                    int intFileIndex = 6;
                                    if (tmpFilObj.Name.ToUpper().EndsWith(".EXE"))
                                        intFileIndex = 0;
                                    else if (tmpFilObj.Name.ToUpper().EndsWith(".JPG") ||
                                        tmpFilObj.Name.ToUpper().EndsWith(".BMP") ||
                                        tmpFilObj.Name.ToUpper().EndsWith(".GIF"))
                                        intFileIndex = 1;
                                    else if (tmpFilObj.Name.ToUpper().EndsWith(".DLL"))
                                        intFileIndex = 2;
                                    else if (tmpFilObj.Name.ToUpper().EndsWith(".XML"))
                                        intFileIndex = 3;
                                    else if (tmpFilObj.Name.ToUpper().EndsWith(".REG"))
                                        intFileIndex = 4;
                                    else if (tmpFilObj.Name.ToUpper().EndsWith(".TXT"))
                                        intFileIndex = 5;
                                    ImageSource imageSourceFile = Imaging.CreateBitmapSourceFromHBitmap(IntIcons[intFileIndex], IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());

                                    LVList.AddItem(new FileData() { Name = tmpFilObj.Name, FileType = fileType, Source = imageSourceFile });
                                }
                            }
                        }
                        // Rebinding actPF.ItemsSource makes subfolders just read by
                        // ReadFilesSystem appear under the node in the tree.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            this.lVFileList.ItemsSource = LVList.ActListViewItems;
                            this.lVFileList.UpdateLayout();
                            actPF.ItemsSource = actPF.ChildList;
                            this.tvBrowser.UpdateLayout();
                        })
                        );
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while reading or listing shows the full exception text; the wait
                    // cursor is cleared after the catch.
                    System.Windows.MessageBox.Show(ex.ToString(), ex.Message);
                }
            }
            this.Cursor = null;
        }
        /// <summary>
        /// Öffnet ausgewählte Datei aus dem Zielsystem
        /// </summary>
        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            // The text box content is passed as it stands, so a typed path is copied too; the
            // dialog result is CopyFile's success flag.
            this.DialogResult = MDP.CopyFile(this.tbFilename.Text);
            this.Close();
        }
        /// <summary>
        /// Abbruch
        /// </summary>
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        /// <summary>
        /// Initialisierung beim Start des Fensters
        /// </summary>
        private void RemoteFileGUI_Loaded(object sender, RoutedEventArgs e)
        {
            // Order matters: connect, check that the file system service exists, then build
            // filters and the tree. Either failure shows a message and closes the window.
            if (MDP.Connect(this.amsNetID))
            {
                if (MDP.FileSystemObjectAvailable())
                {
                    // Entries pair up as description and pattern, e.g. "Text|*.txt|All|*.*" gives
                    // two entries. A trailing unpaired entry is skipped, and empty segments are
                    // dropped before pairing.
                    string[] split = Filter.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < split.Length - 1; i += 2)
                    {
                        this.cbFileFilter.Items.Add(new ST_Filter(split[i], split[i + 1]));
                    }
                    // TvNode_Click reads cbFileFilter.SelectedItem, so a filter is selected before
                    // any folder is listed.
                    this.cbFileFilter.SelectedIndex = 0;

                    rootPC = new ParentFolder(IconExtractor.Extract("imageres.dll", 152, true), this.TargetName);
                    TreeViewItem Root = new TreeViewItem() { Header = TargetName };
                    Root.IsSelected = true;

                    // Drive letters are shown only for a non-CE target with disk management.
                    // Otherwise the root node is opened at once and lists the target's top level.
                    if (!isCE && MDP.DiskManagementAvailable())
                        this.ReadDriveLetters(Root);
                    else
                    {
                        rootPC.IsSelected = true;
                        TvNode_Click(rootPC, new System.Windows.RoutedEventArgs(TreeViewItem.MouseLeftButtonDownEvent, rootPC));
                    }
                    Root.IsExpanded = true;
                }
                else
                {
                    MessageBox.Show("Can't open Remote File Dialog.\r\nNo MDP FileSystemObject available.", "Support Information Report");
                    this.Close();
                }
            }
            else
            {
                MessageBox.Show("Can't open Remote File Dialog.\r\n\nHint: Only connect to Privalix-Devices!", "Support Information Report");
                this.Close();
            }
        }
        #endregion eventhandler
        /// <summary>
        /// Verzeichnis nach oben wechseln
        /// </summary>
        private void LVFileList_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Backspace lists the parent of the tree's selected node, but stops below the root
            // node named TargetName. Exceptions, e.g. with nothing selected or no ParentFolder
            // parent, are ignored.
            if (e.Key == System.Windows.Input.Key.Back)
            {
                try
                {
                    ParentFolder actParent = (ParentFolder)this.tvBrowser.SelectedItem;
                    ParentFolder nextParent = (ParentFolder)actParent.Parent;
                    if (nextParent.TextValue != this.TargetName)
                    {
                        nextParent.IsSelected = true;
                        TvNode_Click(nextParent, new System.Windows.RoutedEventArgs(TreeViewItem.MouseLeftButtonDownEvent, nextParent));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
