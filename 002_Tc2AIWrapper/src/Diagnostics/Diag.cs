/*
 * Routes the program's trace output into a Windows Forms control. Static helpers filter messages
 * through three trace switches, one each for rules, commands and general progress. They pass each
 * message to Trace with a category label. Every registered listener then receives it, and a
 * constructed Tracing instance is one of those listeners. It appends the text to its control,
 * prefixed by the category and the current indent.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Tc2AIWrapper.Diagnostics
{
	/// <summary>
	/// It carries no message or inner exception, since only the parameterless constructor exists.
	/// </summary>
	public class CompilationErrorException : ApplicationException
	{
		public CompilationErrorException() :
			base()
		{
		}
	}


	public class Tracing : TraceListener
	{
		Control displayControl;

		/// <summary>
		/// These levels can be set by switch name in the application configuration file. Otherwise
		/// they start Off, so rule and command messages stay hidden.
		/// </summary>
		public static TraceSwitch rulesSwitch = new TraceSwitch("Rules", "Rule progress");
		public static TraceSwitch commandsSwitch = new TraceSwitch("Commands", "Command progress");
		public static TraceSwitch generalSwitch = new TraceSwitch("General", "Warnigs, errors and General Progress");

		// Indent for hierarchal traces/logging

		public static new void Indent()
		{
			// Trace.Indent raises the indent level of every registered listener, and the Write
			// overloads turn each level into one leading space.
			Trace.Indent();
		}

		// Unindent at the appropriate point

		public static new void Unindent()
		{
			Trace.Unindent();
		}
		#region Rules Trace
		public static new void RulesInfoLine(string info)
		{
			Trace.WriteLineIf(Tracing.rulesSwitch.TraceInfo, info," Rules");
			
		}
		
		public static new void RulesInfoLine(string format,params object[] args)
		{
			Tracing.RulesInfoLine(string.Format(format,args));
		}

		public static new void RulesWarningLine(string waring)
		{
			Trace.WriteLineIf(Tracing.rulesSwitch.TraceWarning, waring," Rules WARNING" );
		}
		
		public static new void RulesWarningLine(string format,params object[] args)
		{
			Tracing.RulesWarningLine(string.Format(format,args));
		}


		public static new void RulesErrorLine(string error)
		{
			// Rule errors pass when either the rules switch or the general switch allows errors,
			// so they still appear when only the general switch is set.
			Trace.WriteLineIf(Tracing.rulesSwitch.TraceError || Tracing.generalSwitch.TraceError, error," Rule ERROR");
		}

		public static new void RulesErrorLine(string format,params object[] args)
		{
			Tracing.RulesErrorLine(string.Format(format,args));
		}
		#endregion
		#region Command Trace
		public static new void CommandsInfoLine(string info)
		{
			Trace.WriteLineIf(Tracing.commandsSwitch.TraceInfo, info,"  Commands");
		}
		
		public static new void CommandsInfoLine(string format,params object[] args)
		{
			Tracing.CommandsInfoLine(string.Format(format,args));
		}

		public static new void CommandsWarningLine(string waring)
		{
			Trace.WriteLineIf(Tracing.commandsSwitch.TraceWarning, waring,"  Commands WARNING" );
		}
		
		public static new void CommandsWarningLine(string format,params object[] args)
		{
			Tracing.CommandsWarningLine(string.Format(format,args));
		}


		public static new void CommandsErrorLine(string error)
		{
			Trace.WriteLineIf(Tracing.commandsSwitch.TraceError || Tracing.generalSwitch.TraceError, error,"  Command ERROR");
		}

		public static new void CommandsErrorLine(string format,params object[] args)
		{
			Tracing.CommandsErrorLine(string.Format(format,args));
		}
		#endregion
		#region General Trace
		public static new void GeneralInfoLine(string info)
		{
			// The empty category makes WriteLine skip the prefix, giving just the indented
			// message.
			Trace.WriteLineIf(Tracing.generalSwitch.TraceInfo, info, "");
		}
		
		public static new void GeneralInfoLine(string format,params object[] args)
		{
			Tracing.GeneralInfoLine(string.Format(format,args));
		}

		public static new void GeneralWarningLine(string waring)
		{
			Trace.WriteLineIf(Tracing.generalSwitch.TraceWarning, waring,"WARNING" );
		}
		
		public static new void GeneralWarningLine(string format,params object[] args)
		{
			Tracing.GeneralWarningLine(string.Format(format,args));
		}


		public static new void GeneralErrorLine(string error)
		{
			Trace.WriteLineIf(Tracing.generalSwitch.TraceError, error,"ERROR");
		}

		public static new void GeneralErrorLine(string format,params object[] args)
		{
			Tracing.GeneralErrorLine(string.Format(format,args));
		}
		#endregion

		public Tracing(TextBox tb)
		{
			displayControl = tb;
			Trace.Listeners.Add(this);
			// Level 0 is Off. Raising it to Info makes general info, warning and error lines show
			// without any configuration.
			if (Tracing.generalSwitch.Level==0)
			{
				Tracing.generalSwitch.Level = System.Diagnostics.TraceLevel.Info;
			}
		}
		public override void Write(string message, string category)
		{
			if(category != "")
			{
				// With category " Rules" and IndentLevel 2, the text becomes " Rules:   msg".
				this.Write(category + ": " + new string(' ', IndentLevel)+message);
			}
			else
			{
				this.Write(new string(' ', IndentLevel)+message);
			}
		}

		public override void Write(string message)
		{
			// Text is appended to a TextBox or added as a ListView item, and any other control
			// drops the message.
			if(displayControl is TextBox)
			{
				(displayControl as TextBox).Text += message;
			}
			else if(displayControl is ListView)
			{
				(displayControl as ListView).Items.Add(message);
			}
		}

		public override void WriteLine(string message)
		{
			// CRLF ends each line because a multiline TextBox needs that pair to start a new line.
			this.Write(message + "\r\n");
		}
		public override void WriteLine(string message, string category)
		{
			if(category != "")
			{
				this.WriteLine(category + ": " + new string(' ', IndentLevel)+message);
			}
			else
			{
				this.WriteLine(new string(' ', IndentLevel)+message);
			}
		}
	}

}
