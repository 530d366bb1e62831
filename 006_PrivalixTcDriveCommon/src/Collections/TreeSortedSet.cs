/*
 * A tree whose children are kept in a SortedSet ordered by comparing the nodes' elements. Siblings
 * are therefore unique under CompareTo and enumerate in ascending order. Lookups and path
 * insertion match by Equals, while uniqueness is decided by CompareTo. AddChildRange merges an
 * incoming subtree into an existing child whose element compares equal. The XML layout is the same
 * as Tree's: Element, then an optional Children node of Child nodes. The element is written
 * through T's WriteXml or ToString and read through ReadXml or Parse.
 */
#region usings
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
#endregion

namespace Privalix.TcDriveCommon.Collections
{
    public class TreeSortedSet<T> : ITree<T>, IXmlSerializable, IComparable<TreeSortedSet<T>> where T : class, IComparable<T>
    {
        /// <summary>
        /// Children are ordered by CompareTo on their Element, so a null Element cannot be sorted.
        /// A child whose Element changes after insertion stays at its old position in the set.
        /// </summary>
        private SortedSet<TreeSortedSet<T>> childs;

        public TreeSortedSet()
        {
            childs = new SortedSet<TreeSortedSet<T>>();
            Element = null;
        }
        public TreeSortedSet(T elem) : this()
        {
            Element = elem;
        }

        public T Element { get; set; }

        public SortedSet<TreeSortedSet<T>> Children { 
            get
            {
                return childs;
            }
        }

        public IEnumerable<ITree<T>> ChildrenEnumerable
        {
            get
            {
                return childs;
            } 
        }
        public override string ToString()
        {
            return "Tree, child count = " + childs.Count.ToString() + " element = '" + (Element == null ? "" : Element.ToString()) + "'";
        }

        /* Pre order traverse (from top to bottom) */
        public void PreTraverse(Action<ITree<T>> fcn)
        {
            fcn(this);
            foreach (TreeSortedSet<T> subtree in childs)
            {
                subtree.PreTraverse(fcn);
            };
        }

        /* Post order traverse (from bottom to top) */
        public void PostTraverse(Action<ITree<T>> fcn)
        {
            foreach (TreeSortedSet<T> subtree in childs)
            {
                subtree.PostTraverse(fcn);
            };
            fcn(this); // there it is (the function is called after all the children have been traversed)
        }

        /// <summary>
        /// SortedSet.Add leaves the set unchanged when a child compares equal. The new node is
        /// returned either way, and in that case it is not part of this tree.
        /// </summary>
        public TreeSortedSet<T> AddChildTreeSortedSet(T x)
        {
            var child = new TreeSortedSet<T>(x);
            childs.Add(child);
            return child;
        }

        public ITree<T> AddChild(T x)
        {
            return AddChildTreeSortedSet(x);
        }

        public TreeSortedSet<T> GetChildTreeSortedSet(T elem)
        {
            // A linear scan by Equals rather than a set lookup, so a match depends on Equals, not
            // CompareTo.
            foreach (TreeSortedSet<T> c in Children)
            {
                /* NOTE: Use .Equals() !!!
                 * the .ToString() WOULD NOT HAVE CASE SENSITIVE INFO !!!!
                 */
                if (c.Element.Equals(elem))
                {
                    return c;
                }
            }
            return null;
        }

        public ITree<T> GetChild(T x)
        {
            return GetChildTreeSortedSet(x);
        }

        /// <summary>
        /// Finds or creates the child for elem, then replaces its children with the given nodes
        /// themselves, not copies. The set re-sorts them.
        /// </summary>
        public void SetChildren(T elem, ISet<TreeSortedSet<T>> subtrees)
        {
            var currChild = GetChild(elem) as TreeSortedSet<T>;
            if (currChild == null)
            {
                currChild = AddChild(elem) as TreeSortedSet<T>;
            }
            currChild.Children.Clear();
            currChild.Children.UnionWith(subtrees);
        }

        public void AddChildRange(IEnumerable<T> list)
        {
            foreach (T x in list)
            {
                AddChild(x);
            };
        }

        /// <summary>
        /// Merges nodes in. A node not yet present is attached as is. A node comparing equal to an
        /// existing child has its children merged recursively into that child. Example: existing
        /// A{B} plus incoming A{C} gives A{B, C}, and the incoming A node is dropped.
        /// </summary>
        public void AddChildRange(ISet<TreeSortedSet<T>> list)
        {
            foreach (TreeSortedSet<T> x in list)
            {
                if (childs.Add(x) == false)
                {
                    // child exists already. So we need merge its children to existing item
                    var oldChild = childs.First(c => c.CompareTo(x) == 0); // there's assuredly a child that compares equal in the set
                    oldChild.AddChildRange(x.Children);
                }
            };
        }

        /// <summary>
        /// Counts all descendants below this node, not the node itself.
        /// </summary>
        public int CountAllChildren()
        {
            int idx = 0;
            foreach (var c in childs)
            {
                idx += 1 + c.CountAllChildren();
            }
            return idx;

        }

        /// <summary>
        /// Walks or builds a path. Each element is matched by Equals among the current node's
        /// children and added when missing. Example: [A, B] and then [A, C] give one A with
        /// children B and C.
        /// </summary>
        public void InsertInheritanceList(IEnumerable<T> toInsert)
        {
            TreeSortedSet<T> lastFoundParent = this;

            foreach (var insertElem in toInsert)
            {
                TreeSortedSet<T> foundChild = lastFoundParent.Children.FirstOrDefault(x => insertElem.Equals(x.Element));

                if (foundChild != null)
                {
                    lastFoundParent = foundChild; // found child set as lastParent
                }
                else
                {
                    lastFoundParent = lastFoundParent.AddChild(insertElem) as TreeSortedSet<T>; // child not found so add it to the list (param list) and set it to lastParent
                }
            }
        }

        /// <summary>
        /// The sort key for the parent's set is element order, so two nodes with equal elements
        /// count as the same child whatever their children are.
        /// </summary>
        public int CompareTo(TreeSortedSet<T> other)
        {
            return this.Element.CompareTo(other.Element);
        }

        #region Xml (de)serialization
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads until the end tag of the element it starts on, so the reader must sit on this
        /// node's start element. currElem, the last non-empty element opened, decides whether a
        /// node belongs to Element or to Children.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string currElem = "";
            string thisNodeName = reader.Name;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == thisNodeName))
            {
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    currElem = reader.Name;
                }

                if (reader.NodeType == XmlNodeType.Element && currElem == "Element")
                {
                    // Looks up ReadXml on T.
                    MethodInfo method = typeof(T).GetMethod("ReadXml", new Type[] { typeof(XmlReader) });

                    // Element is created through the parameterless constructor only when T has
                    // ReadXml(XmlReader) and no Element exists yet.
                    if (method != null && Element == null && typeof(T).GetConstructor(Type.EmptyTypes) != null)
                    {
                        Element = (T)Activator.CreateInstance(typeof(T));
                    }

                    // An existing Element is filled in place; continue skips the text and Children
                    // checks for this node.
                    if (method != null && Element != null)
                    {
                        method.Invoke(Element, new object[] { reader });
                        continue;
                    }
                }

                // Text inside Element is converted through a public static Parse(string). When
                // there is no Parse, it is taken as is for string, and other types throw
                // NotSupportedException.
                if (reader.NodeType == XmlNodeType.Text && currElem == "Element")
                {
                    MethodInfo method = typeof(T).GetMethod("Parse", new Type[] { typeof(string) });

                    if (method != null)
                    {
                        Element = (T)method.Invoke(null, new object[] { reader.Value });
                    }
                    else
                    {
                        if (typeof(T) == typeof(string))
                        {
                            Element = (T)Convert.ChangeType(reader.Value, typeof(T));
                        }
                        else
                        {
                            throw new NotSupportedException("The element type cannot be read from text.");
                        }
                    }
                }

                // A Children element hands control to readChildren, which reads up to its end tag.
                if (reader.NodeType == XmlNodeType.Element && currElem == "Children")
                {
                    readChildren(reader);
                }
            }
        }

        /// <summary>
        /// Reads Child elements until the end tag of the current element, building a new node for
        /// each one.
        /// </summary>
        public void readChildren(XmlReader reader)
        {
            string currElem = "";
            var thisNodeName = reader.Name;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == thisNodeName))
            {
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    currElem = reader.Name;
                }

                if (reader.NodeType == XmlNodeType.Element && currElem == "Child")
                {
                    TreeSortedSet<T> child = new TreeSortedSet<T>();
                    child.ReadXml(reader);
                    // The child is added only after ReadXml, so its Element is known for sorting.
                    // A child comparing equal to one already present is dropped by the set.
                    Children.Add(child);
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Element must not be null, since GetType is called on it. Without a public WriteXml
            // on its runtime type, ToString becomes the Element text.
            var method = Element.GetType().GetMethod("WriteXml");
            if (method != null)
            {
                writer.WriteStartElement("Element");
                method.Invoke(Element, new object[] { writer });
                writer.WriteEndElement();
            }
            else
            {
                writer.WriteElementString("Element", Element.ToString());
            }

            // Leaves write no Children node.
            if (Children.Count > 0)
            {
                writer.WriteStartElement("Children");
                foreach (TreeSortedSet<T> children in Children)
                {
                    writer.WriteStartElement("Child");
                    children.WriteXml(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
        #endregion
    }

}
