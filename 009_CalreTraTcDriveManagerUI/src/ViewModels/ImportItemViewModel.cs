/*
 * Tree node for import items that creates its child collection when it is first read. It reports
 * whether the node itself or any descendant has a value state other than None. The search goes
 * depth-first and returns at the first change it finds. GetItems exposes the children to the tree.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class ImportItemViewModel : ImportItemBaseViewModel, Helper.ITree
    {
        private ObservableCollection<ImportItemViewModel> importItems;

        public ImportItemViewModel() { }


        /// <summary>
        /// Because the collection is created on first read, ImportItems is never null, and callers
        /// may add to it right away.
        /// </summary>
        public ObservableCollection<ImportItemViewModel> ImportItems
        {
            get 
            {
                if (importItems == null)
                {
                    importItems = new ObservableCollection<ImportItemViewModel>();
                }
                return importItems; 
            }
        }


        /// <summary>
        /// The node's own state is checked first, so a changed node returns true without walking
        /// its children.
        /// </summary>
        public bool HasAnyChange()
        {
            if (GetValueState() != ValueStateEnum.None)
            {
                return true;
            }
            return CheckAnyChange(ImportItems);
        }


        /// <summary>
        /// Each item is checked before its children, and the walk stops at the first change found;
        /// an empty or null collection returns false.
        /// </summary>
        private bool CheckAnyChange(ObservableCollection<ImportItemViewModel> items)
        {
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    if (item.GetValueState() != ValueStateEnum.None)
                    {
                        return true;
                    }
                    if (CheckAnyChange(item.ImportItems))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// The null check always passes because the getter creates the collection; null is returned
        /// only when there are no children.
        /// </summary>
        public IEnumerable GetItems()
        {
            if (this.ImportItems != null && this.ImportItems.Count > 0)
            {
                return this.ImportItems;
            }
            return null;
        }
    }
}
