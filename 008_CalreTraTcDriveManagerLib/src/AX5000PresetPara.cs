using System;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// New items start selected.
    /// </summary>
    public class PresettingItem
    {
        public PrecesstingActionOption Action;
        public bool IsSeleted;
        public ParaData Parameter;
        public PresettingItem()
        {
            IsSeleted = true;
        }
    }

    public class StartuplistItemPresetting : PresettingItem
    {
        public StartuplistItemPresetting()
        {
        }

    }

    public class ProcessDataItemPresetting : PresettingItem
    {
        public PdoGroup Group;
        public eNcAxisComponentVarSubItem LinkWith = eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown; //used for S100
        public eNcAxisComponentVarSubItem LinkWithToRemove = eNcAxisComponentVarSubItem.NcAxisComponentVarSubItem_Unknown; //used for S100
        
        public enum PdoGroup
        {
            /// <summary>
            /// The order of the values sets the priority. AT is applied before MDT.
            /// </summary>
            AT, //AT changing has higher priority than MDT, because some MDT pdo changing depends on some AT changed ones.
            MDT,
        }

    }

}
