/*
 * Defines the exceptions thrown by automation code that drives tree items and XML commands. Most
 * of them derive from AutomationException, which derives from TcErrorException and records an
 * HRESULT plus, where known, the interface type and method name of the failing call. Constructors
 * chain toward one of three base constructors that set HResult, Interface and Method. Messages
 * come from resource format strings filled with item names, paths and child types read from the
 * arguments. The tree-item classes pass TCSYSMANAGERHRESULTS codes and report ITcSmTreeItem
 * "CreateChild" as the failing method, while the XML command classes build on
 * XmlAutomationException instead.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TCatSysManagerLib;
using Privalix.TwinCAT.XAE.Vsx.Properties;
using TwinCAT.Core;
using System.Xml.XPath;

namespace TwinCAT.XAE.Automation
{
    public class AutomationException : TcErrorException
    {
        /// <summary>
        /// Both fields stay null when a message-only constructor is used, so handlers must check
        /// them before reading Interface.Name.
        /// </summary>
        public readonly Type Interface;
        public readonly string Method;

        public AutomationException() : this(Resources.ERROR_AUTOMATION_AutomationCallFailed) { }
        /// <summary>
        /// Message-only path: it passes a fixed default HRESULT and no inner exception, ending in
        /// the constructor below.
        /// </summary>
        public AutomationException(string message) : this(message, -2147467259) { }
        public AutomationException(string message, int hresult) : this(message, hresult, null) { }
        public AutomationException(string message, int hresult, Exception inner) : base(message, inner)
        {
            this.HResult = hresult;
            this.Interface = null;
            this.Method = null;
        }
        public AutomationException(Type interf, string methodName) : this(Resources.ERROR_AUTOMATION_AutomationCallFailed_Type_MethodName, -2147467259, interf, methodName) { }
        /// <summary>
        /// The message embeds interf.Name and inner.Message, so interf and inner must both be
        /// non-null here or a NullReferenceException is raised while the message is built.
        /// </summary>
        public AutomationException(Type interf, string methodName, Exception inner) : base(string.Format(Resources.ERROR_AUTOMATION_AutomationCallFailed_Type_MethodName_InnerMsg, interf.Name, methodName, inner.Message), inner)
        {
            this.HResult = -2147467259;
            this.Interface = interf;
            this.Method = methodName;
        }
        /// <summary>
        /// Appends the interface and method to the message, e.g. message "Failed" with
        /// ITcSmTreeItem and "CreateChild" gives "Failed (ITcSmTreeItem:CreateChild)"; no inner
        /// exception is kept on this path.
        /// </summary>
        public AutomationException(string message, int hresult, Type interf, string methodName) : base(string.Format("{0} ({1}:{2})", message, interf.Name, methodName))
        {
            this.HResult = hresult;
            this.Interface = interf;
            this.Method = methodName;
        }
        /// <summary>
        /// Lets callers pass a system-manager result enum; its underlying integer value becomes
        /// HResult.
        /// </summary>
        public AutomationException(string message, TCatSysManagerLib.TCSYSMANAGERHRESULTS hresult, Type interf, string methodName) : this(message, (int)hresult, interf, methodName) { }
    }

    public class XmlAutomationCollectionException : AutomationException
    {
        /// <summary>
        /// The list passed to the constructor, kept so callers can inspect each failure rather than
        /// only the joined message.
        /// </summary>
        public readonly IList<Exception> Errors;

        /// <summary>
        /// Builds one header line naming the interface and method, then one line per error message;
        /// an empty list yields only the header, and a null list throws when it is enumerated.
        /// </summary>
        private static string GetMessage(IList<Exception> errors, Type itf, string method)
        {
            var sb = new StringBuilder();

            sb.AppendFormat(Resources.AUTOMATION_ErrosAppearedWithin_TypeName_Method, itf.Name, method);
            sb.AppendLine();
            foreach (var e in errors)
            {
                sb.AppendLine(e.Message);
            }

            return sb.ToString();
        }

        public XmlAutomationCollectionException(IList<Exception> errors, Type itf, string method) : base(GetMessage(errors, itf, method), -1739522040, itf, method)
        {
            this.Errors = errors;
        }
    }

    public class UnsupportedAutomationException : AutomationException
    {
        public UnsupportedAutomationException(Type interf, string method) : base(Resources.ERROR_AUTOMATION_PlcAutomationFailedRequestedFeatureUnsupported, -2147418113, interf, method) { }
        public UnsupportedAutomationException(string message, Type interf, string methodName) : base(message, -2147467263, interf, methodName) { }
    }

    public class SysManAutomationException : AutomationException
    {
        /// <summary>
        /// Keeps the enum form of the code alongside the integer HResult that the base constructor
        /// sets.
        /// </summary>
        public readonly TCSYSMANAGERHRESULTS SysManHResult;

        public SysManAutomationException(string message, TCatSysManagerLib.TCSYSMANAGERHRESULTS errorCode, Type itf, string method) : base(message, errorCode, itf, method) { this.SysManHResult = errorCode; }
    }

    public class VInfoException : SysManAutomationException
    {
        public readonly object VInfo;
        /// <summary>
        /// subType and parent are read only by the overload below to format its message; this
        /// constructor stores just vInfo.
        /// </summary>
        public VInfoException(string message, TREEITEMTYPES subType, ITcSmTreeItem parent, object vInfo) : base(message, TCSYSMANAGERHRESULTS.TCF_NOOBJECTCREATED, typeof(ITcSmTreeItem), "CreateChild") { this.VInfo = vInfo; }
        /// <summary>
        /// vInfo.GetType() is called while formatting, so vInfo must not be null here;
        /// VInfoNullException takes no vInfo for that case.
        /// </summary>
        public VInfoException(TREEITEMTYPES subType, ITcSmTreeItem parent, object vInfo) : this(string.Format(Resources.ERROR_AUTOMATION_CannotCreateChild_vInfo_Type_Parent_vInfo, vInfo.GetType().Name, subType, parent.ItemType, parent.PathName), subType, parent, vInfo) { }
    }

    public class VInfoNullException : SysManAutomationException
    {
        public VInfoNullException(string message, TREEITEMTYPES subType, ITcSmTreeItem parent) : base(message, TCSYSMANAGERHRESULTS.TCF_NOOBJECTCREATED, typeof(ITcSmTreeItem), "CreateChild") { }
        public VInfoNullException(TREEITEMTYPES subType, ITcSmTreeItem parent) : this(string.Format(Resources.ERROR_AUTOMATION_CannotCreateChild_Type_Parent_ParentPath, subType, parent.ItemType, parent.PathName), subType, parent) { }
    }

    public class UnsupportedChildTypeException : SysManAutomationException
    {
        /// <summary>
        /// The parent's ItemType is cast to TREEITEMTYPES, so the message shows it as that enum,
        /// like subType.
        /// </summary>
        public UnsupportedChildTypeException(TREEITEMTYPES subType, TCatSysManagerLib.ITcSmTreeItem parent) : base(string.Format(Resources.ERROR_AUTOMATION_CannotCreateChild_SubType_Type_ParentPath, subType, (TREEITEMTYPES)parent.ItemType, parent.PathName), TCSYSMANAGERHRESULTS.CTRLE_UNSUPPORTED, typeof(ITcSmTreeItem), "CreateChild") { }
    }

    public class InvalidItemNameException : SysManAutomationException
    {
        public InvalidItemNameException(string itemName, TCatSysManagerLib.ITcSmTreeItem parent) : base(string.Format(Resources.ERROR_AUTOMATION_CannotCreateChild_Name_ParentPath, itemName, parent.PathName), TCSYSMANAGERHRESULTS.CTRLE_INVALIDARG, typeof(ITcSmTreeItem), "CreateChild") { }
    }

    public class UnboundItemException : AutomationException
    {
        public UnboundItemException(TCatSysManagerLib.ITcSmTreeItem treeItem) : base(string.Format(Resources.ERROR_AUTOMATION_UNboundTreeItem_TreeItem, treeItem.PathName), -2147467259) { }
    }

    public class MutuallyExclusiveXmlCommandException : XmlAutomationException
    {
        /// <summary>
        /// The message names both XML elements by their cursor Name and is wrapped in an
        /// ArgumentException passed as the inner exception; only the first cursor is handed to the
        /// base.
        /// </summary>
        public MutuallyExclusiveXmlCommandException(XPathNavigator cmdCursor1, XPathNavigator cmdCursor2) : base(cmdCursor1, new ArgumentException(string.Format(Resources.ERROR_AUTOMATION_XmlCommandCannotBeTriggered_Cmd1_Cmd2, cmdCursor1.Name, cmdCursor2.Name))) { }
    }

    public class XmlCommandException : XmlAutomationException
    {
        /// <summary>
        /// Holds the element name of the failing command; it starts empty and every constructor
        /// overwrites it.
        /// </summary>
        private string _xmlCommand = string.Empty;

        public XmlCommandException(string message, XPathNavigator command, Exception inner = null) : base(message, inner) { this._xmlCommand = command.Name; }
        public XmlCommandException(string message, string command, Exception inner = null) : base(message, inner) { this._xmlCommand = command; }
        public XmlCommandException(string command, Exception inner = null) : base(string.Format(Resources.ERROR_AUTOMATION_Cmd, command), inner) { this._xmlCommand = command; }
        /// <summary>
        /// Reduces the cursor to its element name and reuses the string overload, so the message is
        /// the same formatted resource.
        /// </summary>
        public XmlCommandException(XPathNavigator command, Exception inner = null) : this(command.Name, inner) { }
    }

    public class CommandNotAvailableException : AutomationException
    {
        public CommandNotAvailableException(string commandName) : base(string.Format(Resources.ERROR_AUTOMATION_CommandNotAvailable_Cmd, commandName), -2147418113) { }
    }

    public class XmlCommandNotAvailableException : XmlAutomationException
    {
        /// <summary>
        /// Both overloads pass the cursor to the base with a null inner exception; this one builds
        /// its message from the cursor's element name.
        /// </summary>
        public XmlCommandNotAvailableException(XPathNavigator commandCursor) : base(string.Format(Resources.ERROR_AUTOMATION_XmlCommandNotAvailable_Cmd, commandCursor.Name), commandCursor, null) { }
        public XmlCommandNotAvailableException(string message, XPathNavigator commandCursor) : base(message, commandCursor, null) { }
    }
}
