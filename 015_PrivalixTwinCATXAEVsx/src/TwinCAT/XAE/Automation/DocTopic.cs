/*
 * COM-visible documentation topics for the automation model. DocTopic names a topic tied to a tree
 * item and holds an optional collection of subtopics. DocTopicCollection is a list that exposes
 * count, enumeration and index access through the COM collection interface. DocumentationXml comes
 * from a virtual hook so derived topics can supply content; the base returns an empty string.
 */
using System;
using System.Runtime.InteropServices;
using TCatSysManagerLib;
using System.Collections;
using System.Collections.Generic;

namespace TwinCAT.XAE.Automation
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ITcDocTopic))]
    public class DocTopic : ITcDocTopic
    {
        ITcSmTreeItem8 _treeItem;
        string _topicName;
        ITcDocTopicCollection _subTopics;

        public DocTopic(string topic, ITcSmTreeItem8 treeItem, ITcDocTopicCollection subItems)
        {
            // A blank or whitespace-only topic name is rejected as well as null, both with
            // ArgumentNullException. subItems is not checked and may be null.
            if (string.IsNullOrWhiteSpace(topic))
            {
                throw new ArgumentNullException("topic");
            }
            if (treeItem == null)
            {
                throw new ArgumentNullException("treeItem");
            }
            _treeItem = treeItem;
            _topicName = topic;
            _subTopics = subItems;
        }

        public string DocumentationXml
        {
            get { return OnGetDocumentationXml(); }
        }

        /// <summary>
        /// The override point for DocumentationXml; it runs on every read of the property, and
        /// nothing is cached.
        /// </summary>
        protected virtual string OnGetDocumentationXml()
        {
            return string.Empty;
        }

        public string TopicName
        {
            get { return _topicName; }
        }

        public ITcDocTopicCollection SubTopics
        {
            get { return _subTopics; }
        }
    }

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ITcDocTopicCollection))]
    public class DocTopicCollection : ITcDocTopicCollection
    {
        List<ITcDocTopic> _list = new List<ITcDocTopic>();

        public DocTopicCollection()
        { }

        public DocTopicCollection(IEnumerable<ITcDocTopic> coll)
        {
            AddRange(coll);
        }

        public void Add(ITcDocTopic treeItem)
        {
            _list.Add(treeItem);
        }

        public void AddRange(IEnumerable<ITcDocTopic> coll)
        {
            _list.AddRange(coll);
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        public ITcDocTopic this[object vIndex]
        {
            // The index arrives as object and is unboxed to int. Any other boxed type throws
            // InvalidCastException, and the index is zero-based, as for a List.
            get { return _list[(int)vIndex]; }
        }
    }
}
