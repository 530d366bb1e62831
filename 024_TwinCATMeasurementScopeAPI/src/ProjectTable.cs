/*
 * Holds the process-wide map from namespace string to scope project that the context helpers use
 * to find a member's project.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API
{
	internal class ProjectTable
	{
		static internal ProjectTable Instance { get; private set; } = new ProjectTable();
		private System.Collections.Concurrent.ConcurrentDictionary<String, ScopeProjectBase> ProjectList;

		private ProjectTable()
		{
			ProjectList = new System.Collections.Concurrent.ConcurrentDictionary<String, ScopeProjectBase>();
		}

		/// <summary>
		/// Reading an unknown namespace gives null. Writing null removes an entry, and writing the
		/// stored value again does nothing. Writing a different project over an existing key, or
		/// losing a concurrent add, throws InvalidOperationException.
		/// </summary>
		internal ScopeProjectBase this[String Namespace]
		{
			get
			{
				if (ProjectList.ContainsKey(Namespace))
					return ProjectList[Namespace];
				return null;
			}
			set
			{
				if (ProjectList.ContainsKey(Namespace))
				{
					if (ProjectList[Namespace] != value)
					{
						if (value == null)
						{
							ScopeProjectBase oldValue;
							ProjectList.TryRemove(Namespace, out oldValue);
						}
						else
							throw new InvalidOperationException(Resource.ProjectTable_this_Key_allready_Exists);
					}
				}
				else
				{
					// On an unknown key a null value is ignored, so no entry is added.
					if (value != null && !ProjectList.TryAdd(Namespace, value))
						throw new InvalidOperationException(Resource.ProjectTable_this_Key_allready_Exists);
				}
			}
		}

		internal List<ScopeProjectBase> GetScopeProjects()
		{
			// Returns a copy of the values at call time, so later changes to the table don't
			// affect it.
			List<ScopeProjectBase> retVal = new List<ScopeProjectBase>();
			foreach (var item in ProjectList)
			{
				retVal.Add(item.Value);
			}
			return retVal;
		}
	}
}
