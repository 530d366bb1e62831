using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using CalreTra.TcDriveBase;
using CalreTra.TcBaseData;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Describes one wanted process-data link from this axis's variable to a target variable, and
    /// applies it through the System Manager.
    /// </summary>
    public class XCOMMSetting
    {
        internal TcSmTreeItem TagetSmTreeItem
        { get; set; }
        public int TargetPhysAddr
        { get; internal set; }

        /// <summary>
        /// Assumed that only one link between two process data variables, others will be revoked
        /// </summary>
        public TcSmTreeItem TagetProcessDataTcTree
        {get;internal set;}
      
        public TcSmTreeItem OwnProcessDataTcTree
        {get;internal set;}

        /// <remarks>
        /// If struct parameter summing is not triggered by user yet, we assume that struct parameter summing is off at the beginning; 
        /// If at this stage, that struct parameter summing is enabled by user, we assume OwnProcessDataTcTree will be shared 
        /// so OwnProcessDataTcTree is assumed for single use only so default IsOwnProcessDataTcTreeCanOnlyBelinkedOnce = true
        /// if user uses XCOMM method to program a link between different PDO groups
        /// </remarks>
        internal bool   IsOwnProcessDataTcTreeCanOnlyBelinkedOnce
        {
            get
            {
                return isOwnProcessDataTcTreeCanOnlyBelinkedOnce;
            }

            set
            {
                isOwnProcessDataTcTreeCanOnlyBelinkedOnce = value;
            }
        }

        /// <summary>
        /// Defaults to true, so an existing link on the own variable is removed before a new one is
        /// made.
        /// </summary>
        bool isOwnProcessDataTcTreeCanOnlyBelinkedOnce = true;

        /// <remarks>
        /// If OwnProcessDataTcTree is not related to a vaid TcTreeItem, null will be returned
        /// </remarks>
        public virtual Nullable<bool>    IsProcessDataLinked()
        {
            try
            {
                if (OwnProcessDataTcTree != null)
                {
                    TreeItem	ownPsTreeItem = OwnProcessDataTcTree.GetTreeItem();
                    return IsOwnProcessDataLinked(ownPsTreeItem);
                }
            }
            catch
            { }
            return null;
        }

        Nullable<bool>  IsOwnProcessDataLinked(TreeItem	ownPsTreeItem)
        {
            try
            {
                // Returns null when no target is set, so callers can tell "unknown" apart from
                // "not linked".
                if (ownPsTreeItem?.VarDef != null && TagetProcessDataTcTree != null)
                {
                    if (ownPsTreeItem.VarDef.LinkedWith != null)
                    {
                        // Path names are compared with the default culture-sensitive
                        // ordinal-ignoring comparison, which is case-sensitive.
                        VarDefTypeLinkedWith	linkWith	=	ownPsTreeItem.VarDef.LinkedWith.FirstOrDefault(l => string.Compare(l.Value, TagetProcessDataTcTree.PathName) == 0);
                        return  linkWith != null;
                    }
                    else
                    {
                        return  false;
                    }
                }
            }
            catch
            {   }

            return null;
        }


        /// <summary>
        /// Does nothing when the link already exists or its state is unknown. All exceptions are
        /// swallowed, so a failed link leaves no trace.
        /// </summary>
        internal virtual void    CheckAndLinkProcessData(TcSysManager	sysman)
        {
            try
            {
                if (OwnProcessDataTcTree != null && TagetProcessDataTcTree != null)
                {
                    TreeItem ownPsTreeItem = OwnProcessDataTcTree.GetTreeItem();
                    Nullable<bool>  bProcessDataLinked = IsOwnProcessDataLinked(ownPsTreeItem);
                    if (bProcessDataLinked.HasValue && !bProcessDataLinked.Value)
                    {
                        // The old links are removed first so that the own variable ends up linked
                        // only to the target.
                        if (isOwnProcessDataTcTreeCanOnlyBelinkedOnce)
                        {
                            if (ownPsTreeItem?.VarDef?.LinkedWith != null)
                            {
                                foreach (VarDefTypeLinkedWith link in ownPsTreeItem.VarDef.LinkedWith)
                                {
                                    sysman?.UnLinkVariables(link.Value, OwnProcessDataTcTree.PathName);
                                }
                            }
                        }
                        sysman?.LinkVariables(OwnProcessDataTcTree.PathName, TagetProcessDataTcTree.PathName, 0, 0, 0);
                    }
                }
            }
            catch
            { }
        }
    }

    /// <summary>
    /// Record One Axes's(PhysAddr) values of XCOMM Settings
    /// </summary>
    /// <remarks>
    /// Since a drive scheduled and waiting for a transform looks like current link,
    /// so Me.CurrentTargetPhysAddr  = Nothing means current link is invalid,
    /// it is a transform until XCOMMSetting.TargetPhysAddr is reached back as the ring closes.
    /// 
    /// At current iteration, the invalid link duration period is not recorded, but in future, 
    /// it can be easily extended to a class such as Nullable&lt;XCOMMSetting&gt; CurrentXCOMMSetting;
    /// and can contain more information which is not tdbasecomm.dll related property or not
    /// recorded in XML yet.
    /// 
    /// Simplely put, sometime system does not fully trust unmatured/sacaleable collected relation as facts.
    /// 
    /// </remarks>
    public class XCOMMItem : IDriveRefTypeContainer
    {
        /// <summary>
        /// Stays null until the first follower is added. GetFollowers and ContainerItems therefore
        /// return null rather than an empty list.
        /// </summary>
        List<XCOMMItem> followers;

        public XCOMMItem(DriveRefType drvRef, TcSmTreeItem smTreeItem)
        {
            DrvRef = drvRef;
            SmTreeItem = smTreeItem;
        }

        public DriveRefType DrvRef
        { get;private set; }
      
        public TcSmTreeItem SmTreeItem
        { get; private set; }

        public int OwnPhysAddr
        { get; internal set; }

        public Nullable<int> CurrentTargetPhysAddr 
        { get; internal set; }

        /// <summary>
        /// Allow different scheduled settings over time
        /// </summary>
        /// <remarks>
        /// first step, this is used for process data alignment
        /// </remarks>
        public XCOMMSetting ScheduledXCOMMSetting
        { get; internal set; }

        /// <summary>
        /// This is the previous family member
        /// </summary>
        /// <remarks>
        /// actually this variable just to record, it is only a recording item
        /// and is used as a backup when it is multiple power supply mode is on
        /// this item is used for recovering old family members
        /// 
        /// </remarks>
        public TcSmTreeItem PreviousFamilyItem
        { get; internal set; }


        public XCOMMItem PreviousXCOMMItem
        {get; private set; }

        public List<XCOMMItem> GetFollowers()
        {
            return followers;
        }

        public bool HasFollowers
        {
            get
            {
                return followers?.Count > 0;
            }
        }

        public Nullable<bool> IsMultiPowerSupply
        { get;internal set; }

        public Nullable<int> ScheduledDcLinkOutConfigWord
        { get;internal set; }

        public Nullable<int> CurrentDcLinkOutConfigWord
        { get;internal set; }

        public AMPPortConfig AMPPortConfig
        { get; internal set; }

        /// <summary>
        /// A follower whose tree path is already in the list is ignored. Two items with null trees
        /// count as duplicates of each other.
        /// </summary>
        internal void AddFollower(XCOMMItem follower)
        {
            if (follower != null)
            {
                if (followers == null)
                {
                    followers	=	new	List<XCOMMItem>();
                }

                XCOMMItem	theItem	=	followers.FirstOrDefault(p => (p.SmTreeItem ?.PathName == follower.SmTreeItem ?.PathName));
                if (theItem == null)
                {
                    followers.Add(follower);
                    // Sets the back reference only for a newly added follower, so a duplicate
                    // keeps its earlier parent.
                    follower.PreviousXCOMMItem	=	this;
                }
            }
        }

        public	List<IDriveRefTypeContainer>	ContainerItems
        {


            // Gives a new list on each call; changing it does not change the followers.
            get {
                        if	(followers	!=	null)
                        {
                            return	followers.ConvertAll(o =>
                            {
                                return	(IDriveRefTypeContainer)o;
                            }
                            );
                        }

                        return	null;
                }
        }

    }
}
