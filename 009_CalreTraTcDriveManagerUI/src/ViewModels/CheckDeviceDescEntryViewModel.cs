/*
 * Builds a tree of differences between a parameter's description as held in XML and as read
 * online, one entry per parameter. The constructor hands both sides to Init, which routes to a CoE
 * or an SoE comparison. Each comparison fills Index, Name and a list of DescDiff records, one per
 * differing field. For CoE items with sub-items, each sub-item is compared recursively by SubIndex
 * and only children with differences are kept, so a parent's HasDiffs reflects its whole subtree.
 * GetItems, ExpandKey and IsExpanded expose the children and the expansion state through ITree and
 * IExpandableViewModel.
 */
using Privalix.TcDriveUICommon.ViewModels;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// One field that differs between the two descriptions: the field's label in DiffItem and its
    /// value on each side, left null when that side has no value.
    /// </summary>
    public struct DescDiff
    {
        public string DiffItem { get; set; }
        public string XmlDesc { get; set; }
        public string OnlineDesc { get; set; }

        public override string ToString()
        {
            // Null or empty sides print as ∅, so a one-sided diff such as Unit with only XmlDesc
            // "5" prints as "Unit: 5 @xml <-> ∅ @online; ".
            string sXmlDesc = string.IsNullOrEmpty(XmlDesc) ? "∅" : XmlDesc;
            string sOnlineDesc = string.IsNullOrEmpty(OnlineDesc) ? "∅" : OnlineDesc;
            return string.Format("{0}: {1} @xml <-> {2} @online; ", DiffItem, sXmlDesc, sOnlineDesc);
        }
    }

    /// <summary>
    /// Holds one compared parameter; Diffs, Index and Name stay null when neither input is a CoE or
    /// SoE item, because Init then sets nothing.
    /// </summary>
    public class CheckDeviceDescEntryViewModel : ObservableObject, ITree, IExpandableViewModel
    {
        private bool isExpanded = false;

        /// <summary>
        /// initialize a device description diff view model
        /// </summary>
        /// <param name="xmlPara"></param>
        /// <param name="onlinePara"></param>
        public CheckDeviceDescEntryViewModel(ParaData xmlPara, ParaData onlinePara)
        {
            Init(xmlPara, onlinePara);
        }

        public List<DescDiff> Diffs { get; set; }

        /// <summary>
        /// Children are only added when their own HasDiffs is true, so a difference at any depth
        /// makes every ancestor report true; an existing but empty child collection falls through
        /// to this entry's own Diffs.
        /// </summary>
        public bool HasDiffs
        {
            get
            {
                if (CheckDevicDescEntryVMs != null && CheckDevicDescEntryVMs.Count > 0)
                    return true;
                return Diffs != null && Diffs.Count > 0;
            }
        }

        /// <summary>
        /// CoE is tested before SoE, so a pair with a CoE item on either side takes the CoE path
        /// even if the other side is SoE. An XML CoE item paired with a non-CoE online item matches
        /// no branch there and ends with an empty Diffs list.
        /// </summary>
        private void Init(ParaData xmlPara, ParaData onlinePara)
        {
            if ((xmlPara != null && xmlPara is CoEDataItem) || (onlinePara != null && onlinePara is CoEDataItem))
            {
                InitWithCoEData(xmlPara, onlinePara);
                return;
            }
            if ((xmlPara != null && xmlPara is SoEDataItem) || (onlinePara != null && onlinePara is SoEDataItem))
            {
                InitWithSoEData(xmlPara, onlinePara);
                return;
            }
        }

        private void InitWithCoEData(ParaData xmlPara, ParaData onlinePara)
        {
            // Created before any branch, so Diffs is non-null on every exit of this method, even
            // when no branch matches.
            Diffs = new List<DescDiff>();
            if ((xmlPara != null && xmlPara is CoEDataItem))
            {
                // XML-only parameter: the single diff records the Index with ∅ online, and the
                // early return means its sub-items are never walked, so it has no children.
                if (onlinePara == null)
                {
                    CoEDataItem coedataitem = xmlPara as CoEDataItem;
                    Index = coedataitem.GetObjectIndexString();
                    Name = string.Format("{0} --@xml only-- ", coedataitem.GetDisplayPath(CultureInfo.InvariantCulture));
                    Diffs.Add(new DescDiff()
                    {
                        DiffItem = "Index",
                        XmlDesc = Index,
                        OnlineDesc = "∅"
                    });
                    return;
                }
                else if (onlinePara != null && onlinePara is CoEDataItem)
                {
                    // check desc between levels

                    CoEDataItem xmltypecoedataitem = xmlPara as CoEDataItem;
                    CoEDataItem onlinetypecoedataitem = onlinePara as CoEDataItem;

                    // When both sides exist, Index and Name are taken from the XML side, and Name
                    // gets no suffix.
                    Index = xmltypecoedataitem.GetObjectIndexString();
                    Name = xmltypecoedataitem.GetDisplayPath(CultureInfo.InvariantCulture);

                    // Name
                    if (xmltypecoedataitem.Name != onlinetypecoedataitem.Name)
                    {
                        Diffs.Add(new DescDiff()
                        {
                            DiffItem = "Name",
                            XmlDesc = xmltypecoedataitem.Name,
                            OnlineDesc = onlinetypecoedataitem.Name
                        });
                    }
                    // Bitsize
                    if (xmltypecoedataitem.BitSize != onlinetypecoedataitem.BitSize)
                    {
                        Diffs.Add(new DescDiff()
                        {
                            DiffItem = "BitSize",
                            XmlDesc = xmltypecoedataitem.BitSize.ToString(),
                            OnlineDesc = onlinetypecoedataitem.BitSize.ToString()
                        });
                    }
                    // BitOffs
                    if (xmltypecoedataitem.BitOffs != onlinetypecoedataitem.BitOffs)
                    {
                        Diffs.Add(new DescDiff()
                        {
                            DiffItem = "BitOffs",
                            XmlDesc = xmltypecoedataitem.BitOffs.ToString(),
                            OnlineDesc = onlinetypecoedataitem.BitOffs.ToString()
                        });
                    }
                    // Unit
                    if (xmltypecoedataitem.Unit != null || onlinetypecoedataitem.Unit != null)
                    {
                        // When only one side has a unit, only that side's desc is filled and the
                        // other stays null, which DescDiff.ToString shows as ∅. When both exist,
                        // they are compared by RawCode alone.
                        if (xmltypecoedataitem.Unit != null)
                        {
                            if (onlinetypecoedataitem.Unit == null)
                            {
                                Diffs.Add(new DescDiff()
                                {
                                    DiffItem = "Unit",
                                    XmlDesc = xmltypecoedataitem.Unit.RawCode.ToString()
                                });
                            }
                            else if (xmltypecoedataitem.Unit.RawCode != onlinetypecoedataitem.Unit.RawCode)
                            {
                                Diffs.Add(new DescDiff()
                                {
                                    DiffItem = "Unit",
                                    XmlDesc = xmltypecoedataitem.Unit.RawCode.ToString(),
                                    OnlineDesc = onlinetypecoedataitem.Unit.RawCode.ToString()
                                });
                            }
                        }
                        else
                        {
                            Diffs.Add(new DescDiff()
                            {
                                DiffItem = "Unit",
                                OnlineDesc = onlinetypecoedataitem.Unit.RawCode.ToString()
                            });
                        }
                    }

                    // Access R/W
                    if (xmltypecoedataitem.Access != null || onlinetypecoedataitem.Access != null)
                    {
                        // Access is compared only when at least one side is not a CoEData; a pair
                        // of two CoEData items skips this block entirely. The one-sided cases fill
                        // only the present side, as with Unit.
                        if (!(xmltypecoedataitem is CoEData) || !(onlinetypecoedataitem is CoEData))
                        {
                            if (xmltypecoedataitem.Access != null)
                            {
                                if (onlinetypecoedataitem.Access == null)
                                {
                                    Diffs.Add(new DescDiff()
                                    {
                                        DiffItem = "Access",
                                        XmlDesc = xmltypecoedataitem.Access.Value
                                    });
                                }
                                else if (xmltypecoedataitem.Access.Value != onlinetypecoedataitem.Access.Value)
                                {
                                    Diffs.Add(new DescDiff()
                                    {
                                        DiffItem = "Access",
                                        XmlDesc = xmltypecoedataitem.Access.Value,
                                        OnlineDesc = onlinetypecoedataitem.Access.Value
                                    });
                                }
                            }
                            else
                            {
                                Diffs.Add(new DescDiff()
                                {
                                    DiffItem = "Access",
                                    OnlineDesc = onlinetypecoedataitem.Access.Value
                                });
                            }
                        }
                    }

                    // subnodes
                    if ((xmltypecoedataitem.Items != null && xmltypecoedataitem.Items.Count > 0) ||
                        (onlinetypecoedataitem.Items != null && onlinetypecoedataitem.Items.Count > 0))
                    {
                        // The child collection is created whenever either side has sub-items, even
                        // if no child ends up with diffs. It can then stay empty, and HasDiffs
                        // falls back to Diffs.
                        CheckDevicDescEntryVMs = new ObservableRangeCollection<CheckDeviceDescEntryViewModel>();
                        // Children are gathered in a plain list first and added in one AddRange
                        // call at the end.
                        List<CheckDeviceDescEntryViewModel> cddevicedescentryvms = new List<CheckDeviceDescEntryViewModel>();
                        if (xmltypecoedataitem.Items != null)
                        foreach (var xmlcoedataitem in xmltypecoedataitem.Items)
                        {
                            // The online counterpart is the first online sub-item with the same
                            // SubIndex. It is null when none matches or the online side has no
                            // Items, and the child then becomes an XML-only entry.
                            CoEDataItem onlinetypesubcoedataitem = (CoEDataItem)onlinetypecoedataitem.Items?.FirstOrDefault(o => (o as CoEDataItem).SubIndex == (xmlcoedataitem as CoEDataItem).SubIndex) as CoEDataItem;
                            CheckDeviceDescEntryViewModel viewmodel = new CheckDeviceDescEntryViewModel(xmlcoedataitem, onlinetypesubcoedataitem);
                            if (viewmodel.HasDiffs)
                                cddevicedescentryvms.Add(viewmodel);
                        }
                        // Second pass, for online sub-items without an XML match. Example: XML
                        // SubIndex 1 and 2, online 1 and 3. Pass one yields 1 (compared) and 2
                        // (XML only), pass two adds 3 (online only) and skips 1, which has an XML
                        // match.
                        if (onlinePara.Items != null)
                        foreach (var onlinecoedataitem in onlinePara.Items)
                        {
                            CoEDataItem onlinetypesubcoedataitem = (CoEDataItem)xmltypecoedataitem.Items?.FirstOrDefault(o => (o as CoEDataItem).SubIndex == (onlinecoedataitem as CoEDataItem).SubIndex) as CoEDataItem;
                            if (onlinetypesubcoedataitem == null)
                            {
                                // The first argument is always null here, so the child is built as
                                // an online-only entry.
                                CheckDeviceDescEntryViewModel viewmodel = new CheckDeviceDescEntryViewModel(onlinetypesubcoedataitem, onlinecoedataitem);
                                if (viewmodel.HasDiffs)
                                    cddevicedescentryvms.Add(viewmodel);
                            }
                        }
                        CheckDevicDescEntryVMs.AddRange(cddevicedescentryvms);
                        return;
                    }
                }
            }
            // Online-only parameter, the mirror of the XML-only case, with Index taken from the
            // online item and ∅ on the XML side. After a both-sides comparison without sub-items,
            // this block is reached but does nothing, since xmlPara is set.
            if (xmlPara == null)
            {
                if (onlinePara != null && onlinePara is CoEDataItem)
                {
                    CoEDataItem coedataitem = onlinePara as CoEDataItem;
                    Index = coedataitem.GetObjectIndexString();
                    Name = string.Format("{0} --@online only-- ", coedataitem.GetDisplayPath(CultureInfo.InvariantCulture));
                    Diffs.Add(new DescDiff()
                    {
                        DiffItem = "Index",
                        XmlDesc = "∅",
                        OnlineDesc = Index
                    });
                }
            }
        }

        /// <summary>
        /// Same shape as InitWithCoEData but keyed by IDN. It compares Name, BitSize, BitOffs,
        /// UnitInFile and AttributeInFile.Attr, and never walks sub-items, so these entries have no
        /// children.
        /// </summary>
        private void InitWithSoEData(ParaData xmlPara, ParaData onlinePara)
        {
            Diffs = new List<DescDiff>();
            if ((xmlPara != null && xmlPara is SoEData))
            {
                if (onlinePara == null)
                {
                    SoEData soedatatype = xmlPara as SoEData;

                    Index = soedatatype.IDN;
                    Name = string.Format("{0} --@xml only-- ", soedatatype.GetDisplayPath(CultureInfo.InvariantCulture));
                    Diffs.Add(new DescDiff()
                    {
                        DiffItem = "IDN",
                        XmlDesc = Index,
                        OnlineDesc = "∅"
                    });
                    return;
                }
                else if (onlinePara != null && onlinePara is SoEData)
                {
                    // check desc between levels

                    SoEData xmlSoeDataItem = xmlPara as SoEData;
                    SoEData onlineSoeDataItem = onlinePara as SoEData;

                    Index = xmlSoeDataItem.IDN;
                    Name = xmlSoeDataItem.GetDisplayPath(CultureInfo.InvariantCulture);

                    // Name
                    if (xmlSoeDataItem.Name != onlineSoeDataItem.Name)
                    {
                        Diffs.Add(new DescDiff()
                        {
                            DiffItem = "Name",
                            XmlDesc = xmlSoeDataItem.Name,
                            OnlineDesc = onlineSoeDataItem.Name
                        });
                    }
                    // Bitsize
                    if (xmlSoeDataItem.BitSize != onlineSoeDataItem.BitSize)
                    {
                        Diffs.Add(new DescDiff()
                        {
                            DiffItem = "BitSize",
                            XmlDesc = xmlSoeDataItem.BitSize.ToString(),
                            OnlineDesc = onlineSoeDataItem.BitSize.ToString()
                        });
                    }
                    // BitOffs
                    if (xmlSoeDataItem.BitOffs != onlineSoeDataItem.BitOffs)
                    {
                        Diffs.Add(new DescDiff()
                        {
                            DiffItem = "BitOffs",
                            XmlDesc = xmlSoeDataItem.BitOffs.ToString(),
                            OnlineDesc = onlineSoeDataItem.BitOffs.ToString()
                        });
                    }
                    // Unit
                    if (xmlSoeDataItem.UnitInFile != null || onlineSoeDataItem.UnitInFile != null)
                    {
                        // UnitInFile is compared as a value here, not by a raw code as in the CoE
                        // path. The one-sided cases fill only the present side.
                        if (xmlSoeDataItem.UnitInFile != null)
                        {
                            if (onlineSoeDataItem.UnitInFile == null)
                            {
                                Diffs.Add(new DescDiff()
                                {
                                    DiffItem = "Unit",
                                    XmlDesc = xmlSoeDataItem.UnitInFile
                                });
                            }
                            else if (xmlSoeDataItem.UnitInFile != onlineSoeDataItem.UnitInFile)
                            {
                                Diffs.Add(new DescDiff()
                                {
                                    DiffItem = "Unit",
                                    XmlDesc = xmlSoeDataItem.UnitInFile,
                                    OnlineDesc = onlineSoeDataItem.UnitInFile
                                });
                            }
                        }
                        else
                        {
                            Diffs.Add(new DescDiff()
                            {
                                DiffItem = "Unit",
                                OnlineDesc = onlineSoeDataItem.UnitInFile
                            });
                        }
                    }
                    // Attribute
                    if (xmlSoeDataItem.AttributeInFile != null || onlineSoeDataItem.AttributeInFile != null)
                    {
                        // Attributes compare by their Attr value only. When one side lacks an
                        // attribute, only the present side's desc is filled.
                        if (xmlSoeDataItem.AttributeInFile != null)
                        {
                            if (onlineSoeDataItem.AttributeInFile == null)
                            {
                                Diffs.Add(new DescDiff()
                                {
                                    DiffItem = "Attribute",
                                    XmlDesc = xmlSoeDataItem.AttributeInFile.Attr.ToString()
                                });
                            }
                            else if (xmlSoeDataItem.AttributeInFile.Attr != onlineSoeDataItem.AttributeInFile.Attr)
                            {
                                Diffs.Add(new DescDiff()
                                {
                                    DiffItem = "Attribute",
                                    XmlDesc = xmlSoeDataItem.AttributeInFile.Attr.ToString(),
                                    OnlineDesc = onlineSoeDataItem.AttributeInFile.Attr.ToString()
                                });
                            }
                        }
                        else
                        {
                            Diffs.Add(new DescDiff()
                            {
                                DiffItem = "Attribute",
                                OnlineDesc = onlineSoeDataItem.AttributeInFile.Attr.ToString()
                            });
                        }
                    }
                }
            }
            // An online-only SoE item gets one IDN diff with ∅ on the XML side.
            if (xmlPara == null)
            {
                if (onlinePara != null && onlinePara is SoEData)
                {
                    SoEData soedatatype = onlinePara as SoEData;

                    Index = soedatatype.IDN;
                    Name = string.Format("{0} --@online only-- ", soedatatype.GetDisplayPath(CultureInfo.InvariantCulture));
                    Diffs.Add(new DescDiff()
                    {
                        DiffItem = "IDN",
                        XmlDesc = "∅",
                        OnlineDesc = Index
                    });
                }
            }
        }

        /// <summary>
        /// Holds the CoE object index string or the SoE IDN; it also serves as ExpandKey.
        /// </summary>
        [Category("General")]
        [Description("Index of the parameter")]
        public string Index { get; set; }

        [Category("General")]
        [Description("Name of the parameter")]
        public string Name { get; set; }

        /// <summary>
        /// Child entries, each with its own diffs. Null unless this is a CoE entry whose XML or
        /// online side has sub-items.
        /// </summary>
        public ObservableRangeCollection<CheckDeviceDescEntryViewModel> CheckDevicDescEntryVMs { get; private set; }

        /// <summary>
        /// Returns null rather than an empty collection when there are no children.
        /// </summary>
        public System.Collections.IEnumerable GetItems()
        {
            if (CheckDevicDescEntryVMs == null || CheckDevicDescEntryVMs.Count <= 0)
                return null;
            return CheckDevicDescEntryVMs;
        }

        /// <summary>
        /// Expansion is keyed by Index, so two entries with the same Index share one key.
        /// </summary>
        public string ExpandKey => Index;

        public void OnIsExpandedChanged()
        {
            IsExpandedPropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded)));
        }

        /// <summary>
        /// Indicates whether the object is expanded
        /// </summary>
        [Browsable(false)]
        public bool IsExpanded
        {
            get { return isExpanded; }
            // OnIsExpandedChanged runs only when SetProperty reports a change, so assigning the
            // current value raises no IsExpandedPropertyChanged.
            set { if (SetProperty(ref isExpanded, value, nameof(IsExpanded))) OnIsExpandedChanged(); }
        }

        /// <summary>
        /// Raised by OnIsExpandedChanged with IsExpanded as the property name, in addition to
        /// whatever SetProperty raises.
        /// </summary>
        public event PropertyChangedEventHandler IsExpandedPropertyChanged;
    }
}
