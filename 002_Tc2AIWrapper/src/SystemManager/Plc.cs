/*
 * Describes one PLC run-time. Construction copies the AMS port into Address and the project path
 * and its relative flag from the deserialized PlcDef. It then wraps every direct child of task
 * type as a Task.
 */
using TCatSysManagerLib;
using CalreTra.TcBaseData;

namespace Tc2AIWrapper.SystemManager
{
	/// <summary>
	/// Summary description for Plc.
	/// </summary>
	public class Plc : SoftwareDevice
	{
		string projectPath = "";
		bool relativePath = false;
		public Plc(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
			: base(smAccess, smTreeItem)
		{
			Init(smAccess, smTreeItem);
		}

		private void Init(SystemManagerAccess smAccess, ITcSmTreeItem2 smTreeItem)
		{
			//init def
			PlcDefType plcDef = TreeItem.PlcDef;
			// Without a PlcDef, Address stays "", ProjectPath stays "" and RelativePath stays
			// false.
			if(plcDef != null)
			{
				Address = plcDef.AmsAddress.AmsPort.ToString();
				projectPath = plcDef.ProjectPath.Value;
				relativePath = plcDef.ProjectPath.RelativePath;
			}
			//init tasks
			foreach (ITcSmTreeItem2 item in smTreeItem)
			{
				if(item.ItemType == 1)//Task
					Tasks.Add(new Task(smAccess, item));
			}
		}

		public string ProjectPath {get{return projectPath;}}
		public bool RelativePath {get{return relativePath;}}
	}
}
