/*
 * Plain data holders for a drive command: DMCommandModel groups the command and status parameters,
 * the configuration and evaluated parameter lists, the target items and the result items of one
 * action. Properties with internal setters, such as ConfigItems, Results and IsUserCodeRequired,
 * are filled only from this assembly, while callers can set UserCode and the parameter lists.
 */
using System;
using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    public class DMCommandModel
    {
        public String ActionName { get; set; }
        public ParaData CommandPara { get; set; }
        public ParaData CommandStatusPara { get; set; }
        public List<ParaData> ConfigParaList { get; set; }
        public List<DMCommandConfigItem> ConfigItems { get; internal set; }
        public List<ParaData> EvaluatedParaList { get; set; }
        public List<DMCommandTargetItem> DMCommandTargetItemList { get; set; }        
        public List<DMCommandResultItem> Results { get; internal set; }
        public string InfoForTarget { get; internal set; }
        public string WarningBeforeExecution { get; internal set; }
        public bool IsUserCodeRequired { get; internal set; }
        public string UserCode { get; set; }
    }
    /// <summary>
    /// Adds to the inherited key, name, value and unit a map from integer values to display texts
    /// and a callback that turns a string value into a VerifyResult.
    /// </summary>
    public class DMCommandConfigItem: DMCommandResultItem
    {
        public Dictionary<int, String> ValueEnums { get; internal set; }
        public Func<string, VerifyResult> CheckValueCallback { get; set; }
    }
    public class DMCommandResultItem
    {
        public DMCommandResultItem()
        {
        }
        public DMCommandResultItem(string key, string name, string value, string unit)
        {
            Key = key;
            Name = name;
            Value = value;
            Unit = unit;
        }
        public String Key { get; set; }
        public String Name { get; set; }
        public String Value { get; set; }
        public String Unit { get; set; }        
    }
    public class DMCommandTargetItem
    {
        public ParaData TargetParaData { get; set; }
        public ParaData EvaluatedParaData { get; set; }
        public ParaData SubtractParaData { get; set; }
        public DMCommandResultItem ResultItem { get; set; }
        public bool ShouldTakeOverAsDefault { get; set; }
        public string TakeOverInfo { get; set; }
    }
}
