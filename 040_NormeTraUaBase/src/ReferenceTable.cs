using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{     
    /// <summary>
    /// A set of references that belonging to a node.
    /// </summary>
    public class ReferenceTable
    {
        #region Public Methods
        /// <summary>
        /// Initializes the objects with a collection of references.
        /// </summary>
        /// <param name="references">A collection of references.</param>
        public void Initialize(IList<ReferenceNode> references)
        {
            // Drop every index before refilling so no references from an earlier state survive.
            m_forwardReferences = null;
            m_inverseReferences = null;
            m_references        = null;
            m_targets           = null;

            // A null list leaves the table empty rather than throwing.
            if (references != null)
            {
                foreach (ReferenceNode reference in references)
                {
                    // Duplicates in the input are skipped silently, because checkForDuplicates is
                    // false here.
                    Add(reference.ReferenceTypeId, reference.IsInverse, reference.TargetId, false);
                }
            }
        }

        /// <summary>
        /// Clears all of the references.
        /// </summary>
        public void Clear()
        {
            // All four collections are rebuilt lazily by Add, so null is the normal empty state
            // and every reader checks for it.
            m_forwardReferences = null;
            m_inverseReferences = null;
            m_references        = null;
            m_targets           = null;
        }

        /// <summary>
        /// Returns a copy list of all references.
        /// </summary>
        /// <returns>A list of all references.</returns>
        public List<ReferenceNode> FindAll()
        {
            // The result is a new list, so callers can change it without touching the table, but
            // the ReferenceNode objects are shared.
            List<ReferenceNode> references = new List<ReferenceNode>();

            if (m_references != null)
            {
                foreach (ReferenceNode reference in m_references)
                {
                    references.Add(reference);
                }
            }

            return references;
        }
        
        /// <summary>
        /// Returns a copy list of all references of a specified type.
        /// </summary>
        /// <param name="referenceTypeId">The reference type.</param>
        /// <param name="isInverse">A flag indicating whether the inverse reference is required.</param>
        /// <param name="includeSubtypes">If true the search includes reference types that subtype the specified type.</param>
        /// <param name="typeTree">The type tree to uses for subtype searches.</param>
        /// <returns>A list of all forward references.</returns>
        public List<ReferenceNode> Find(NodeId referenceTypeId, bool isInverse, bool includeSubtypes, ITypeTable typeTree)
        {
            List<ReferenceNode> references = new List<ReferenceNode>();

            // A null type means "any reference": the root reference type is searched together with
            // all of its subtypes.
            if (NodeId.IsNull(referenceTypeId))
            {
                referenceTypeId    = ReferenceTypeIds.References;
                includeSubtypes = true;
            }

            // Forward and inverse references are indexed separately, so only one of the two
            // indexes is searched.
            Dictionary<NodeId, Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>>> referenceList = (isInverse)?m_inverseReferences:m_forwardReferences;

            if (referenceList != null)
            {
                // Without a type tree, subtypes cannot be resolved, so only an exact match on the
                // type is returned.
                if (!includeSubtypes || typeTree == null)
                {
                    Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>> actualReferences = null;

                    if (referenceList.TryGetValue(referenceTypeId, out actualReferences))
                    {
                        foreach (KeyValuePair<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>> pair in actualReferences)
                        {
                            foreach (LinkedListNode<ReferenceNode> entry in pair.Value)
                            {
                                // The per-target lists are shared across types and directions, so
                                // each entry is filtered again by direction and type.
                                if (entry.Value.IsInverse == isInverse && entry.Value.ReferenceTypeId == referenceTypeId)
                                {
                                    references.Add(entry.Value);
                                }
                            }
                        }
                    }

                    return references;
                }

                // Subtype search walks every indexed type and keeps those that are the requested
                // type or derive from it.
                foreach (KeyValuePair<NodeId, Dictionary<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>>> pair in referenceList)
                {
                    if (!typeTree.IsTypeOf(pair.Key, referenceTypeId))
                    {
                        continue;
                    }

                    foreach (KeyValuePair<ExpandedNodeId, List<LinkedListNode<ReferenceNode>>> pair2 in pair.Value)
                    {
                        foreach (LinkedListNode<ReferenceNode> linkedNode in pair2.Value)
                        {
                            // The inner loop stops at the first match, so at most one reference
                            // per target and type is added here.
                            if (linkedNode.Value.IsInverse == isInverse && linkedNode.Value.ReferenceTypeId == pair.Key)
                            {
                                references.Add(linkedNode.Value);
                                break;
                            }
                        }
                    }
                }
            }

            return references;
        }

        /// <summary>
        /// Returns true if a reference exists with the specicifed target.
        /// </summary>
        /// <param name="referenceTypeId">The reference type.</param>
        /// <param name="isInverse">A flag indicating whether the inverse reference is required.</param>
        /// <param name="targetId">The id of the node that is the target of the reference.</param>
        /// <returns>True if the reference exists.</returns>
        public bool ReferenceExists(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            // A null type or target can never have been added, so the answer is false rather than
            // an exception.
            if (NodeId.IsNull(referenceTypeId))
            {
                return false;
            }

            if (NodeId.IsNull(targetId))
            {
                return false;
            }

            List<LinkedListNode<ReferenceNode>> list = null;

            // Lookup goes by target first, because a target usually holds far fewer references
            // than a type does.
            if (m_targets != null && m_targets.TryGetValue(targetId, out list))
            {
                for (int ii = 0; ii < list.Count; ii++)
                {
                    ReferenceNode reference = list[ii].Value;

                    if (reference.IsInverse == isInverse && reference.ReferenceTypeId == referenceTypeId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a node to the collection.
        /// </summary>
        /// <param name="referenceTypeId">The reference type.</param>
        /// <param name="isInverse">A flag indicating whether the inverse reference is required.</param>
        /// <param name="targetId">The id of the node that is the target of the reference.</param>
        /// <param name="checkForDuplicates">If true an exception is thrown for a duplicate reference.</param>
        /// <returns>True if the reference was added.</returns>
        public bool Add(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId, bool checkForDuplicates)
        {
            // Null ids are rejected because both are used as dictionary keys in the indexes.
            if (NodeId.IsNull(referenceTypeId))
            {
                throw new ArgumentNullException("referenceTypeId");
            }

            if (NodeId.IsNull(targetId))
            {
                throw new ArgumentNullException("targetId");
            }
             
            List<LinkedListNode<ReferenceNode>> list = null;

            // A reference is the same as another only when target, direction and type all match.
            if (m_targets != null && m_targets.TryGetValue(targetId, out list))
            {
                for (int ii = 0; ii < list.Count; ii++)
                {
                    ReferenceNode reference = list[ii].Value;

                    if (reference.IsInverse == isInverse && reference.ReferenceTypeId == referenceTypeId)
                    {
                        // With checkForDuplicates a duplicate is an error; without it, Add is
                        // idempotent and reports false.
                        if (checkForDuplicates)
                        {
                            throw new ArgumentException("A reference with the same target already exists.", "targetId");
                        }

                        return false;
                    }
                }
            }

            // The list is created only when no entry exists for the target. The same list object
            // is then shared by m_targets and the type index.
            if (list == null)
            {
                list = new List<LinkedListNode<ReferenceNode>>();

                if (m_targets == null)
                {
                    m_targets = new Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>();
                }

                // Added before the node exists, so the list is registered even when later steps
                // only append to it.
                m_targets.Add(targetId, list);
            }
            
            // create a reference.
            if (m_references == null)
            {
                // The linked list keeps insertion order, so FindAll returns references in the
                // order they were added.
                m_references = new LinkedList<ReferenceNode>();
            }

            // add the reference to the list.
            LinkedListNode<ReferenceNode> linkedListNode = m_references.AddLast(
                new ReferenceNode()
                {
                    ReferenceTypeId = referenceTypeId,
                    IsInverse       = isInverse,
                    TargetId        = targetId
                });

            // The per-target list holds linked-list nodes, so Remove can unlink the node directly
            // without searching.
            list.Add(linkedListNode);

            // Only the index for this direction is created, so the other one can stay null.
            if (isInverse)
            {
                if (m_inverseReferences == null)
                {
                    m_inverseReferences = new Dictionary<NodeId,Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>>();
                }
            }
            else
            {
                if (m_forwardReferences == null)
                {
                    m_forwardReferences = new Dictionary<NodeId,Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>>();
                }
            }

            // Each type maps to its targets, and each target maps to the list it shares with
            // m_targets.
            Dictionary<NodeId,Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>> referenceList = (isInverse)?m_inverseReferences:m_forwardReferences;

            Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>> references = null;

            // The first reference of a type creates that type's inner dictionary.
            if (!referenceList.TryGetValue(referenceTypeId, out references))
            {
                references = new Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>();
                referenceList.Add(referenceTypeId, references);
            }

            // The target may already be indexed under this type, so the entry is set to the
            // current shared list rather than added twice.
            if (!references.ContainsKey(targetId) || references[targetId] != list)
            {
                references[targetId] = list;
            }        

            return true;
        }

        /// <summary>
        /// Removes the reference from the collection.
        /// </summary>
        /// <param name="referenceTypeId">The reference type.</param>
        /// <param name="isInverse">A flag indicating whether the inverse reference is required.</param>
        /// <param name="targetId">The id of the node that is the target of the reference.</param>
        /// <returns>True if the reference was removed.</returns>
        public bool Remove(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            if (NodeId.IsNull(referenceTypeId))
            {
                throw new ArgumentNullException("referenceTypeId");
            }

            if (NodeId.IsNull(targetId))
            {
                throw new ArgumentNullException("targetId");
            }

            LinkedListNode<ReferenceNode> linkedNode = null;
            bool removed = false;

            // With no targets indexed there is nothing to remove, and the method returns false.
            if (m_targets != null)
            {              
                List<LinkedListNode<ReferenceNode>> references = null;

                if (m_targets.TryGetValue(targetId, out references))
                {
                    for (int ii = 0; ii < references.Count; ii++)
                    {
                        ReferenceNode reference = references[ii].Value;
                        
                        if (reference.IsInverse == isInverse && reference.ReferenceTypeId == referenceTypeId)
                        {
                            // update lookup for all references.
                            linkedNode = references[ii];
                            // Only the first matching entry is taken, since Add never stores two
                            // identical references.
                            references.RemoveAt(ii);
                            break;
                        }
                    }

                    // The target entry is dropped only when no reference of any type or direction
                    // is left for it.
                    if (references.Count == 0)
                    {
                        m_targets.Remove(targetId);
                        removed = true;
                    }
                }
            }

            // remove from list.
            if (linkedNode != null)
            {
                // The node knows its own list, so unlinking is constant time.
                linkedNode.List.Remove(linkedNode);

                // no references for targetId.
                if (removed)
                {
                    // remove index entry.
                    Dictionary<NodeId,Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>> referenceList = (isInverse)?m_inverseReferences:m_forwardReferences;

                    // The type index is trimmed only when the target has no references left at
                    // all. Otherwise the shared list stays reachable through it.
                    if (referenceList != null)
                    {
                        Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>> references = null;

                        if (referenceList.TryGetValue(referenceTypeId, out references))
                        {
                            if (references.Remove(targetId))
                            {
                                // Empty type entries are removed so that Find never walks types
                                // that have no targets.
                                if (references.Count == 0)
                                {
                                    // the entire reference type is unreferenced, remove it from the index.
                                    referenceList.Remove(referenceTypeId);
                                }
                            }
                        }
                    }
                }

                // True means a reference was unlinked, even if the index entries stay in place.
                return true;
            }

            return false;
        }
        #endregion

        #region Private Fields
        // contains the references.
        private LinkedList<ReferenceNode> m_references = null;

        // contains the list of all references for a particular target.
        private Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>> m_targets = null;

        // contains an index of the forward references on the reference table.
        private Dictionary<NodeId,Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>> m_forwardReferences = null;

        // contains an index of all inverse references on the reference table.
        private Dictionary<NodeId,Dictionary<ExpandedNodeId,List<LinkedListNode<ReferenceNode>>>> m_inverseReferences = null;
        #endregion
    }
}
