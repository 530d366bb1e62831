/*
 * The common contract of the list-backed and sorted-set-backed trees. Each node holds one element
 * and its children. It supports pre- and post-order traversal, counting descendants and inserting
 * a path of elements.
 */
using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Collections
{
    public interface ITree<T> where T : class
    {
        T Element { get; set; }

        IEnumerable<ITree<T>> ChildrenEnumerable { get; }

        int CountAllChildren();

        void InsertInheritanceList(IEnumerable<T> toInsert);

        void PreTraverse(Action<ITree<T>> fcn);

        void PostTraverse(Action<ITree<T>> fcn);

        ITree<T> AddChild(T x);

        ITree<T> GetChild(T elem);

        void AddChildRange(IEnumerable<T> list);
    }
}
