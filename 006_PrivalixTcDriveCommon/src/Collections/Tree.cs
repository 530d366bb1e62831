/*
 * A tree in which each node holds one element and an ordered child list created with that node as
 * owner. Children are matched by Equals on their element. Lookups return the last equal child,
 * while InsertInheritanceList follows the first one, so duplicate siblings are allowed. A node
 * writes itself to XML as an Element node followed by an optional Children node of Child nodes,
 * and reading recurses into new child trees. Reflection over T decides how the element itself is
 * stored: a public WriteXml or ReadXml, otherwise ToString with a public static Parse(string),
 * otherwise plain string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Privalix.TcDriveCommon.Collections
{
    public class Tree<T> : ITree<T>, IXmlSerializable, IContainerELementWithParentRef where T : class
    {
        private ListWithParentRef<Tree<T>> childs;

        public Tree()
        {
            // The child list is given this node as its owner.
            childs = new ListWithParentRef<Tree<T>>(this);
            Element = null;
        }
        public Tree(T elem) : this()
        {
            Element = elem;
        }

        public T Element { get; set; }

        public IList<Tree<T>> Children { 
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
            foreach (Tree<T> subtree in childs)
            {
                subtree.PreTraverse(fcn);
            };
        }

        /* Post order traverse (from bottom to top) */
        public void PostTraverse(Action<ITree<T>> fcn)
        {
            foreach (Tree<T> subtree in childs)
            {
                subtree.PostTraverse(fcn);
            };
            fcn(this); // there it is (the function is called after all the children have been traversed)
        }

        /// <summary>
        /// Wraps x in a new leaf and appends it. Equal children are not checked for, so duplicates
        /// are kept.
        /// </summary>
        public Tree<T> AddChildTreeListWithParentRef(T x)
        {
            var child = new Tree<T>(x);
            childs.Add(child);
            return child;
        }

        public ITree<T> AddChild(T x)
        {
            return AddChildTreeListWithParentRef(x);
        }

        /// <summary>
        /// Returns -1 when nothing matches. The loop has no break, so the last equal child wins:
        /// children [A, B, A] and elem A give 2.
        /// </summary>
        public int GetChildIdx(T elem)
        {
            int idx = -1;
            for (int i = 0; i < Children.Count; i++)
            {
                // Equals is called on the child's Element, so a child with a null Element throws
                // here.
                if (Children[i].Element.Equals(elem))
                {
                    idx = i;
                }
            }
            return idx;
        }

        public Tree<T> GetChildTreeListWithParentRef(T elem)
        {
            /* NOTE: Use .Equals() !!!
             * the .ToString() WOULD NOT HAVE CASE SENSITIVE INFO !!!!
             * Using == would not work too!
             * Compiles and runs but never results in true!
             */
            int idx = GetChildIdx(elem);

            if (idx == -1)
            {
                return null;
            }

            return Children[idx];
        }

        public ITree<T> GetChild(T elem)
        {
            return GetChildTreeListWithParentRef(elem);
        }

        /// <summary>
        /// Replaces the children of the child equal to elem with copies of subtrees, adding that
        /// child first if it is missing.
        /// </summary>
        public void SetChildren(T elem, IList<Tree<T>> subtrees)
        {
            var idx = GetChildIdx(elem);

            if(idx == -1)
            {
                Children.Add(new Tree<T>(elem));
                idx = Children.Count - 1;
            }

            SetChildren(idx, subtrees);
        }

        /// <summary>
        /// Builds copies: each subtree becomes a new node holding the same Element reference, so
        /// element objects are shared, not cloned. Its descendants are then copied recursively into
        /// the new node at position i.
        /// </summary>
        public void SetChildren(int idx, IList<Tree<T>> subtrees)
        {
            // Clearing first makes i equal the index of each newly added node below.
            Children[idx].Children.Clear();

            int i = 0;
            foreach (var subtree in subtrees)
            {
                Children[idx].Children.Add(new Tree<T>(subtree.Element));
                if (subtree.Children.Count > 0)
                {
                    Children[idx].SetChildren(i, subtree.Children);
                }
                i++;
            }
        }
        public void AddChildRange(IEnumerable<T> list)
        {
            foreach (T x in list)
            {
                AddChild(x);
            };
        }

        /// <summary>
        /// Attaches the given nodes themselves, unlike the T overload, which wraps values in new
        /// nodes. Duplicates are not checked for.
        /// </summary>
        public void AddChildRange(IEnumerable<Tree<T>> list)
        {
            foreach (Tree<T> x in list)
            {
                childs.Add(x);
            };
        }

        /// <summary>
        /// Counts every descendant but not this node. Example: a root with two children, one of
        /// which has a grandchild, gives 3.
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
        /// Walks down a path from this node. Each element is looked up among the current node's
        /// children and created when missing, and the next element is searched under it. Example:
        /// inserting [A, B] and then [A, C] yields one A with children B and C.
        /// </summary>
        public void InsertInheritanceList(IEnumerable<T> toInsert)
        {
            Tree<T> lastFoundParent = this;

            foreach (T insertElem in toInsert)
            {
                // Equals is called on the inserted value, so a null in toInsert throws.
                Tree<T> foundChild = lastFoundParent.Children.FirstOrDefault(x => insertElem.Equals(x.Element));

                if (foundChild != null)
                {
                    lastFoundParent = foundChild; // found child set as lastParent
                }
                else
                {
                    lastFoundParent = lastFoundParent.AddChild(insertElem) as Tree<T>; // child not found so add it to the list (param list) and set it to lastParent
                }
            }
        }

        /// <summary>
        /// Weak link to the owning container; it can be set from outside.
        /// </summary>
        public WeakReference<object> Parent { get; set; }

        #region Xml (de)serialization
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads until the end tag of the element the reader starts on, so the reader must be
        /// positioned on this tree's own start element. currElem remembers the last non-empty
        /// element opened. That decides whether a text or element node belongs to Element or to
        /// Children.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            string currElem = "";
            string thisNodeName = reader.Name;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Name == thisNodeName))
            {
                // Empty elements do not update currElem, because they have neither content nor an
                // end tag.
                if (reader.NodeType == XmlNodeType.Element && !reader.IsEmptyElement)
                {
                    currElem = reader.Name;
                }

                // On the Element start tag, a public ReadXml on T is handed the reader.
                if (reader.NodeType == XmlNodeType.Element && currElem == "Element")
                {
                    // A public ReadXml on T reads the element's own content.
                    MethodInfo method = typeof(T).GetMethod("ReadXml");

                    // An Element has to exist already or be creatable through a parameterless
                    // constructor; otherwise this node is passed over.
                    if (method != null && (Element != null || typeof(T).GetConstructor(Type.EmptyTypes) != null))
                    {
                        if (Element == null)
                        {
                            Element = Activator.CreateInstance<T>();
                        }
                        method.Invoke(Element, new object[] { reader });
                        // continue skips the text and Children checks for the node handed to
                        // T.ReadXml.
                        continue;
                    }
                }

                // Text inside Element is converted through a public static Parse(string). When
                // there is no Parse, it is taken as is for string, and any other T throws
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

                // A Children element hands control to readChildren, which reads up to the matching
                // end tag.
                if (reader.NodeType == XmlNodeType.Element && currElem == "Children")
                {
                    readChildren(reader);
                }
            }
        }

        /// <summary>
        /// Reads Child elements until the end tag of the current element. Each one becomes a new
        /// Tree, appended in document order.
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
                    Tree<T> child = new Tree<T>();
                    child.ReadXml(reader);
                    Children.Add(child);
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            // Element must not be null, since GetType is called on it. The lookup uses the
            // element's runtime type.
            var method = Element.GetType().GetMethod("WriteXml");
            if (method != null)
            {
                writer.WriteStartElement("Element");
                method.Invoke(Element, new object[] { writer });
                writer.WriteEndElement();
            }
            else
            {
                // Without WriteXml, ToString becomes the Element text, which ReadXml turns back
                // into a value through Parse.
                writer.WriteElementString("Element", Element.ToString());
            }

            // Leaves write no Children node, and reading such a node leaves the child list empty.
            if (Children.Count > 0)
            {
                writer.WriteStartElement("Children");
                foreach (Tree<T> children in Children)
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
