/*
 * Reads a drive's safety project XML from a TwinCAT tree item, turns the applications described in
 * it into typed safety function objects, and writes parameter values back into the same document.
 * The constructor stores its dependencies and calls LoadXDocument, which resets all state, loads
 * the XML and reads the target ObjectId. LoadSafetyFunctions must run after that: it parses every
 * Application element, merges entries that share an ApplicationId, keeps those for this drive's
 * channel, and builds SafetyFunction objects from their display names and parameters.
 * WriteParameterToSafetyProject edits the loaded document in memory, and ProduceSafetyProjectXML
 * marks it active and writes it back through the tree item.
 */
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveManagerLib.Safety.XML;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace CalreTra.TcDriveManagerLib
{
	/// <summary>
	/// Safety settings of one drive channel; the loaded XDocument field is the shared state that
	/// the load, edit and write methods all work on.
	/// </summary>
	public class SafetySettings
	{
		/// <summary>
		/// Gets or sets the path of input/output process image of safety drive.
		/// Format: "%PAP%.%PASU1%.PDIO.PDIO Inputs.Bit14#%PAP%.%PASU1%.PDIO.PDIO Inputs.Bit14"
		/// </summary>
		public string IoPath { get; set; }

		/// <summary>
		/// The address of the safety drive
		/// </summary>
		public int ObjectId { get; private set; }


		#region Safety Project XML file Xpath constants

		/// <summary>
		/// Each path extends the one declared before it, e.g. the ObjectId path becomes
		/// "/TreeItem/SafetyProjectDef/Commands/MultiSetting/ProjectData/TargetSystem/ObjectId";
		/// static initializers run in textual order, so a path moved above the one it extends would
		/// be built from null and lose that prefix.
		/// </summary>
		private static readonly string XPath_MULTISETTING = "/TreeItem/SafetyProjectDef/Commands/MultiSetting";
		private static readonly string XPath_MULTISETTING_ACTIVE = XPath_MULTISETTING + "/Active";
		private static readonly string XPath_MULTISETTING_PROJECTDATA = XPath_MULTISETTING + "/ProjectData";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_TARGETSYSTEM = XPath_MULTISETTING_PROJECTDATA + "/TargetSystem";
		/// <summary>
		/// Read by GetObjectId to fill ObjectId.
		/// </summary>
		private static readonly string XPath_MULTISETTING_PROJECTDATA_TARGETSYSTEM_OBJECTID = XPath_MULTISETTING_PROJECTDATA_TARGETSYSTEM + "/ObjectId";

		// Application, Function Block, Parameter
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION = XPath_MULTISETTING_PROJECTDATA + "/Application";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_ID = XPath_MULTISETTING_PROJECTDATA_APPLICATION + "/ApplicationId";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_DISPLAYNAME = XPath_MULTISETTING_PROJECTDATA_APPLICATION + "/DisplayName";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB = XPath_MULTISETTING_PROJECTDATA_APPLICATION + "/Fb";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_ID = XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB + "/FbId";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_DISPLAYNAME = XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB + "/DisplayName";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_PARAMETER = XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB + "/FbParameter";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_PARAMETER_PORTID = XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_PARAMETER + "/PortId";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_PARAMETER_VALUE = XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_PARAMETER + "/Value";
		private static readonly string XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_PARAMETER_DISPLAYNAME = XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_PARAMETER + "/DisplayName";
		#endregion

		/// <summary>
		/// Source of the safety project XML and the target of ProduceSafetyProjectXML; with null,
		/// nothing is loaded.
		/// </summary>
		private TcSmTreeItem Tcitem;
		/// <summary>
		/// Loading only happens when this is a DMInverterChannelType, whose ChnId also selects the
		/// channel filter.
		/// </summary>
		private IDriveTree DrvTree;
		private TwinCATLogic TcLogic;
		/// <summary>
		/// Loaded safety project document; null when the tree item or drive type did not allow
		/// loading.
		/// </summary>
		private XDocument XDocument;

		/// <summary>
		/// Merged applications for this channel keyed by ApplicationId; null until
		/// LoadSafetyFunctions finds at least one matching application.
		/// </summary>
		private Dictionary<string, Application> Applications;
		public List<SafetyFunction> SupportedSafetyFunctions = new List<SafetyFunction>();  // Contains all supported safety functions of the safety firmware.

		/// <summary>
		/// All safety functions, load from current project or file from current project disk on Hard Disk
		/// or newly created safety function
		/// </summary>
		public List<SafetyFunction> SafetyFunctions = new List<SafetyFunction>();

		/// <summary>
		/// The XML is loaded here, but the safety function lists stay empty until
		/// LoadSafetyFunctions is called.
		/// </summary>
		public SafetySettings(TwinCATLogic tcLogic, IDriveTree drvTree, TcSmTreeItem item)
		{
			Tcitem = item;
			DrvTree = drvTree;
			TcLogic = tcLogic;
			if (SupportedSafetyFunctions == null)
			{
				SupportedSafetyFunctions = new List<SafetyFunction>();
			}

			if (SafetyFunctions == null)
			{
				SafetyFunctions = new List<SafetyFunction>();
			}
			// LoadXDocument replaces both lists with new empty ones, so lists created earlier in
			// the constructor are discarded.
			LoadXDocument();
		}

		#region Static & Public Functions

		/// <summary>
		/// Emits a Safety element holding each function's own XML; when the writer is null or the
		/// list is empty, nothing at all is written, so no Safety element appears.
		/// </summary>
		internal void WriteXml(XmlWriter writer)
		{
			if ((writer != null) && (SafetyFunctions != null) && (SafetyFunctions.Count > 0))
			{
				writer.WriteStartElement("Safety");
				if ((SafetyFunctions != null) && (SafetyFunctions.Count > 0))
				{
					SafetyFunctions.ForEach(p =>
					{
						p.WriteXml(writer);
					});
				}
				writer.WriteEndElement();
			}
		}

		internal void ReadXml(XElement xeleThis)
		{
			if (xeleThis != null)
			{
				IEnumerable<XElement> eleSafety = xeleThis.Elements("Function");
				if (eleSafety != null)
				{
					foreach (XElement element in eleSafety)
					{
					}
				}
			}
		}

		/// <summary>
		/// Sets every non-empty Value child of the FbParameter elements whose PortId text equals
		/// paraId; e.g. paraId "7" and nValue 300 turn &lt;Value&gt;120&lt;/Value&gt; into
		/// &lt;Value&gt;300&lt;/Value&gt;, while an empty Value is left empty. Any FbParameter that
		/// has child elements must contain a PortId child, because that child is dereferenced
		/// directly. The change only reaches the project once ProduceSafetyProjectXML writes the
		/// document.
		/// </summary>
		public void WriteParameterToSafetyProject(string paraId, long nValue)
		{
			if (XDocument != null)
			{
				IEnumerable<XElement> eles = XDocument.FindElements(XPath_MULTISETTING_PROJECTDATA_APPLICATION_FB_PARAMETER)
					.Where(p => p.HasElements && p.Element("PortId").Value.Equals(paraId));

				// Elements("Value") over the matched set yields the Value children of all matching
				// parameters, so duplicated PortIds are all updated.
				foreach (XElement ele in eles.Elements("Value"))
				{
					if (!string.IsNullOrEmpty(ele.Value))
					{
						ele.SetValue(nValue);
					}
				}
			}
		}

		/// <summary>
		/// Needs both a loaded document and TcLogic, otherwise it does nothing; Active is set
		/// before the write so the written document carries it.
		/// </summary>
		public void ProduceSafetyProjectXML()
		{
			if ((XDocument != null) && (TcLogic != null))
			{
				// FindElement's result is used without a check, so the loaded document is expected
				// to contain the MultiSetting Active path.
				AutomationInterfaceHelper.FindElement(XDocument, XPath_MULTISETTING_ACTIVE).SetValue("true");
				AutomationInterfaceHelper.WriteXML(TcLogic, Tcitem, XDocument);
			}
		}


		#endregion

		/// <summary>
		/// Resets every loaded value first (IoPath empty, ObjectId -1, lists emptied, Applications
		/// null), so a skipped or failed load leaves no data from an earlier load.
		/// </summary>
		public void LoadXDocument()
		{
			IoPath = string.Empty;
			XDocument = null;
			ObjectId = -1;
			Applications = null;
			SafetyFunctions = new List<SafetyFunction>();
			SupportedSafetyFunctions = new List<SafetyFunction>();
			// Load XML
			if ((Tcitem != null) && (DrvTree is DMInverterChannelType))
			{
				XDocument = AutomationInterfaceHelper.LoadXML(Tcitem);

				// get Object Id
				if (XDocument != null)
				{
					int? nObejctId = GetObjectId(XDocument);
					// -1 marks a missing or unparsable ObjectId.
					ObjectId = nObejctId != null ? nObejctId.Value : -1;
				}
			}
		}

		/// <summary>
		/// Precondition: LoadXDocument has loaded a document; with none, Applications stays null
		/// and nothing is added. The lists are not cleared here, so calling it twice without
		/// LoadXDocument in between appends a second set, with Id numbering restarting at 0.
		/// </summary>
		public void LoadSafetyFunctions()
		{
			Applications = null;

			// read application
			if (XDocument != null)
			{
				IEnumerable<XElement> eleApplication = XDocument.FindElements(
							XPath_MULTISETTING_PROJECTDATA_APPLICATION);
				if (eleApplication != null)
				{
					// Several Application elements may share one ApplicationId; merging turns them
					// into one entry per id.
					List<Application> listApplication = GetApplications(eleApplication);
					Dictionary<string, Application> dicApplication = MergeApplications(ref listApplication);
					if (dicApplication != null)
					{
						string sChn = string.Empty;

						if (DrvTree is DMInverterChannelType)
						{
							DMInverterChannelType tempInverterChannel = DrvTree as DMInverterChannelType;
							// ChnId 0 maps to "ChA" and 1 to "ChB"; only applications whose
							// DisplayName contains that tag are kept, e.g. "SLS_2_ChB" survives
							// for ChnId 1.
							if (tempInverterChannel.ChnId == 0)
							{
								sChn = "ChA";
							}
							else if (tempInverterChannel.ChnId == 1)
							{
								sChn = "ChB";
							}
						}

						IEnumerable<KeyValuePair<string, Application>> query = dicApplication.Where(p => p.Value != null
												 && !string.IsNullOrEmpty(p.Value.DisplayName)
												 && p.Value.DisplayName.Contains(sChn));

						// With no matching application, Applications stays null and the building
						// stage below is skipped.
						if (query != null && query.Count() > 0)
						{
							Applications = query.ToDictionary(x => x.Key, x => x.Value);

						}
					}
				}
			}

			// find application type after checking Display name
			if (Applications != null)
			{
				// Counts only recognised applications, so Ids run 0, 1, 2… in dictionary
				// enumeration order without gaps.
				int id = 0;
				for (int i = 0; i < Applications.Count; i++)
				{
					KeyValuePair<string, Application> app = Applications.ElementAt(i);
					if (app.Value != null && !string.IsNullOrEmpty(app.Value.DisplayName))
					{
						SafetyFunction result = null;
						// The checks run in this order and the first match wins, so a name
						// containing both "STO_SS1" and "SLS" becomes an SS1wSTO function.
						if (app.Value.DisplayName.Contains("STO_SS1"))
						{
							SafetyFunctionErrorhandlingSS1wSTO SS1wSTO = (SafetyFunctionErrorhandlingSS1wSTO)SafetyFunction.NewSafetyFunction(SafetyFunctionType.SS1wSTO);
							SS1wSTO.ApplicationId = app.Value.ApplicationId;
							// Fb and parameter are found by case-insensitive substring of their
							// DisplayName; First throws when none matches, and that exception is
							// not caught here, so it leaves LoadSafetyFunctions and the functions
							// already added stay in the lists.
							FbParameter fbTime = app.Value.Fb.First(fb => fb.DisplayName.ToUpper().Contains("SS1")).FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("TIME"));
							SS1wSTO.SS1DelayTimeID = fbTime.PortId;
							try
							{
								// The delay must parse as a ushort (0 to 65535); a format error, a
								// null Value or a value rejected by SetValueFromSafetyUnit is
								// swallowed, so only the parameter value is lost while the
								// function is still added.
								ushort UsValue = ushort.Parse(fbTime.Value, CultureInfo.InvariantCulture);
								SS1wSTO.SetValueFromSafetyUnit(SS1wSTO.SS1DelayTimeID, Convert.ToInt64(UsValue));
							}
							catch (ParametrizationException) { }
							catch (FormatException) { }
							catch (ArgumentNullException) { }

							result = SS1wSTO;
						}
						else if (app.Value.DisplayName.Contains("SS2_SOS"))
						{
							SafetyFunctionSS2wSOS SS2wSOS = (SafetyFunctionSS2wSOS)SafetyFunction.NewSafetyFunction(SafetyFunctionType.SS2wSOS);
							SS2wSOS.ApplicationId = app.Value.ApplicationId;

							FbParameter fbTime = app.Value.Fb.First(fb => fb.DisplayName.ToUpper().Contains("SS2")).FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("TIME"));
							Fb fbPara = app.Value.Fb.First(fb => fb.DisplayName.ToUpper().Contains("SOS"));
							FbParameter fbNegPara = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("NEG"));
							// "NEG" is excluded because a negative window name usually contains
							// "POS" too; e.g. "SOSNegPosZeroWindow" uppercased matches both, so it
							// is not taken as the positive window.
							FbParameter fbPosPara = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("POS") && !fb.DisplayName.ToUpper().Contains("NEG"));

							SS2wSOS.SS2DelayTimeID = fbTime.PortId;
							SS2wSOS.SOSNegativePositionZeroWindowID = fbNegPara.PortId;
							SS2wSOS.SOSPositivePositionZeroWindowID = fbPosPara.PortId;

							try
							{
								ushort UsValue = ushort.Parse(fbTime.Value, CultureInfo.InvariantCulture);
								SS2wSOS.SetValueFromSafetyUnit(SS2wSOS.SS2DelayTimeID, Convert.ToInt64(UsValue));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							try
							{
								// Position windows are parsed as Int32 and widened to long, e.g.
								// "-250" becomes -250L.
								Int32 Value = Int32.Parse(fbPosPara.Value, CultureInfo.InvariantCulture);
								SS2wSOS.SetValueFromSafetyUnit(SS2wSOS.SOSPositivePositionZeroWindowID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException) { }
							catch (FormatException) { }

							try
							{
								Int32 Value = Int32.Parse(fbNegPara.Value, CultureInfo.InvariantCulture);
								SS2wSOS.SetValueFromSafetyUnit(SS2wSOS.SOSNegativePositionZeroWindowID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException) { }
							catch (FormatException) { }

							result = SS2wSOS;
						}
						else if (app.Value.DisplayName.Contains("SLS"))
						{
							SafetyFunctionSLS SF_SLS = (SafetyFunctionSLS)SafetyFunction.NewSafetyFunction(SafetyFunctionType.SLS);
							SF_SLS.ApplicationId = app.Value.ApplicationId;
							Fb fbPara = app.Value.Fb.First(fb => fb.DisplayName.ToUpper().Contains("SLS"));
							FbParameter fbMinPara = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("MINIMUM"));
							FbParameter fbMaxPara = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("MAXIMUM"));

							SF_SLS.SLSMinimumValueID = fbMinPara.PortId;
							SF_SLS.SLSMaximumValueID = fbMaxPara.PortId;

							try
							{
								// FunctionId is the single digit four characters after the start
								// of "SLS", i.e. after the tag and one separator: in "SLS_2_ChA",
								// IndexOf gives 0 and character 4 is '2', so FunctionId is 2. Only
								// one digit is read ("SLS_12" gives 1), and any failure leaves
								// FunctionId unchanged.
								int nIndex = app.Value.DisplayName.IndexOf("SLS");
								SF_SLS.FunctionId = int.Parse(app.Value.DisplayName[nIndex + 4].ToString());
							}
							catch (Exception) { }

							try
							{
								// Minimum and maximum are parsed and set independently, so a bad
								// minimum does not stop the maximum from being applied.
								Int32 Value = Int32.Parse(fbMinPara.Value, CultureInfo.InvariantCulture);
								SF_SLS.SetValueFromSafetyUnit(SF_SLS.SLSMinimumValueID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							try
							{
								Int32 Value = Int32.Parse(fbMaxPara.Value, CultureInfo.InvariantCulture);
								SF_SLS.SetValueFromSafetyUnit(SF_SLS.SLSMaximumValueID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							result = SF_SLS;
						}
						else if (app.Value.DisplayName.Contains("SSM"))
						{
							SafetyFunctionSSM SF_SSM = (SafetyFunctionSSM)SafetyFunction.NewSafetyFunction(SafetyFunctionType.SSM);
							SF_SSM.ApplicationId = app.Value.ApplicationId;
							Fb fbPara = app.Value.Fb.First(fb => fb.DisplayName.ToUpper().Contains("SSM"));
							FbParameter fbMinPara = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("MINIMUM"));
							FbParameter fbMaxPara = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("MAXIMUM"));

							SF_SSM.SSMMinimumValueID = fbMinPara.PortId;
							SF_SSM.SSMMaximumValueID = fbMaxPara.PortId;

							try
							{
								int nIndex = app.Value.DisplayName.IndexOf("SSM");
								// Same single-digit rule as SLS: character four positions after
								// the start of "SSM".
								SF_SSM.FunctionId = int.Parse(app.Value.DisplayName[nIndex + 4].ToString());
							}
							catch (Exception) { }

							try
							{
								Int32 Value = Int32.Parse(fbMinPara.Value, CultureInfo.InvariantCulture);
								SF_SSM.SetValueFromSafetyUnit(SF_SSM.SSMMinimumValueID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							try
							{
								Int32 Value = Int32.Parse(fbMaxPara.Value, CultureInfo.InvariantCulture);
								SF_SSM.SetValueFromSafetyUnit(SF_SSM.SSMMaximumValueID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							result = SF_SSM;
						}
						else if (app.Value.DisplayName.Contains("SSR"))
						{
							// Unlike SLS, SSM and SLP, no FunctionId is read from the display name
							// for SSR.
							SafetyFunctionSSR SF_SSR = (SafetyFunctionSSR)SafetyFunction.NewSafetyFunction(SafetyFunctionType.SSR);
							SF_SSR.ApplicationId = app.Value.ApplicationId;
							Fb fbPara = app.Value.Fb.First(fb => fb.DisplayName.ToUpper().Contains("SSR"));
							FbParameter fbMinPara = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("MINIMUM"));
							FbParameter fbMaxPara = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("MAXIMUM"));

							SF_SSR.SSRMinimumValueID = fbMinPara.PortId;
							SF_SSR.SSRMaximumValueID = fbMaxPara.PortId;

							try
							{
								Int32 Value = Int32.Parse(fbMinPara.Value, CultureInfo.InvariantCulture);
								SF_SSR.SetValueFromSafetyUnit(SF_SSR.SSRMinimumValueID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							try
							{
								Int32 Value = Int32.Parse(fbMaxPara.Value, CultureInfo.InvariantCulture);
								SF_SSR.SetValueFromSafetyUnit(SF_SSR.SSRMaximumValueID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							result = SF_SSR;
						}
						else if (app.Value.DisplayName.Contains("SLP"))
						{
							SafetyFunctionSLP SF_SLP = (SafetyFunctionSLP)SafetyFunction.NewSafetyFunction(SafetyFunctionType.SLP);
							SF_SLP.ApplicationId = app.Value.ApplicationId;
							Fb fbPara = app.Value.Fb.First(fb => fb.DisplayName.ToUpper().Contains("SLP"));
							// Each of the four limits is matched by its own substring;
							// "SINGLETURNPOSUL" and "MULTITURNPOSUL" do not contain each other, so
							// upper and lower limits of each kind map to distinct parameters.
							FbParameter fbSTPLulParam = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("SINGLETURNPOSUL"));
							FbParameter fbMTPUlParam = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("MULTITURNPOSUL"));
							FbParameter fbSTPLlParam = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("SINGLETURNPOSLL"));
							FbParameter fbMTPLlParam = fbPara.FbParameter.First(fb => fb.DisplayName.ToUpper().Contains("MULTITURNPOSLL"));

							SF_SLP.SLPSingleturnPosULID = fbSTPLulParam.PortId;
							SF_SLP.SLPMultiturnPosULID = fbMTPUlParam.PortId;
							SF_SLP.SLPSingleturnPosLLID = fbSTPLlParam.PortId;
							SF_SLP.SLPMultiturnPosLLID = fbMTPLlParam.PortId;

							try
							{
								int nIndex = app.Value.DisplayName.IndexOf("SLP");
								// Same single-digit rule: character four positions after the start
								// of "SLP".
								SF_SLP.FunctionId = int.Parse(app.Value.DisplayName[nIndex + 4].ToString());
							}
							catch (Exception) { }

							try
							{
								Int32 Value = Int32.Parse(fbSTPLulParam.Value, CultureInfo.InvariantCulture);
								SF_SLP.SetValueFromSafetyUnit(SF_SLP.SLPSingleturnPosULID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							try
							{
								Int32 Value = Int32.Parse(fbMTPUlParam.Value, CultureInfo.InvariantCulture);
								SF_SLP.SetValueFromSafetyUnit(SF_SLP.SLPMultiturnPosULID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							try
							{
								Int32 Value = Int32.Parse(fbSTPLlParam.Value, CultureInfo.InvariantCulture);
								SF_SLP.SetValueFromSafetyUnit(SF_SLP.SLPSingleturnPosLLID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							try
							{
								Int32 Value = Int32.Parse(fbMTPLlParam.Value, CultureInfo.InvariantCulture);
								SF_SLP.SetValueFromSafetyUnit(SF_SLP.SLPMultiturnPosLLID, Convert.ToInt64(Value));
							}
							catch (ParametrizationException)
							{
							}
							catch (FormatException) { }

							result = SF_SLP;
						}

						// Unrecognised display names leave result null, so they are skipped
						// without using up an Id.
						if (result != null)
						{
							result.Id = id++;

							SafetyFunctions.Add(result);
							// The same instance goes into both lists, so a change made through one
							// list is visible in the other.
							SupportedSafetyFunctions.Add(result);
						}
					}
				}
			}
		}

		#region Private function

		/// <summary>
		/// Returns the first ObjectId element with non-empty text parsed as an int, or null when
		/// there is none or parsing fails; the parameter shadows the XDocument field.
		/// </summary>
		private int? GetObjectId(XDocument XDocument)
		{
			int? nObejctId = null;
			IEnumerable<XElement> eleObjectId = XDocument.FindElements(XPath_MULTISETTING_PROJECTDATA_TARGETSYSTEM_OBJECTID);
			if (eleObjectId != null && eleObjectId.Count() > 0)
			{
				try
				{
					// With no non-empty element, temp is null and reading its Value throws, which
					// the catch below turns into a null result.
					XElement temp = eleObjectId.FirstOrDefault(p => !string.IsNullOrEmpty(p.Value));
					nObejctId = int.Parse(temp.Value);
				}
				catch (Exception) { }
			}
			return nObejctId;
		}

		/// <summary>
		/// Builds one Application per element, with its Fb and FbParameter children, in document
		/// order; a missing child element leaves that property at its default. Elements never
		/// returns null, so every Application and Fb gets a list, which may be empty.
		/// </summary>
		private List<Application> GetApplications(IEnumerable<XElement> eleApplication)
		{
			List<Application> result = new List<Application>();
			List<XElement> eleLstApplication = eleApplication.ToList();
			foreach (XElement item in eleLstApplication)
			{
				Application tempApp = new Application();

				XElement eleApplicationId = item.Element("ApplicationId");
				if (eleApplicationId != null) tempApp.ApplicationId = eleApplicationId.Value;

				XElement eleDislpayName = item.Element("DisplayName");
				if (eleDislpayName != null) tempApp.DisplayName = eleDislpayName.Value;

				IEnumerable<XElement> eleFb = item.Elements("Fb");
				if (eleFb != null)
				{
					List<XElement> eleLstFb = eleFb.ToList();
					List<Fb> listFb = new List<Fb>();
					for (int j = 0; j < eleLstFb.Count; j++)
					{
						Fb tempFb = new Fb();

						XElement eleFbId = eleLstFb[j].Element("FbId");
						if (eleFbId != null) tempFb.FbId = eleFbId.Value;

						XElement eleFbName = eleLstFb[j].Element("DisplayName");
						if (eleFbName != null) tempFb.DisplayName = eleFbName.Value;

						IEnumerable<XElement> eleFbParameter = eleLstFb[j].Elements("FbParameter");
						if (eleFbParameter != null)
						{
							List<XElement> eleLstFbParameter = eleFbParameter.ToList();

							List<FbParameter> listFbParameter = new List<FbParameter>();
							for (int k = 0; k < eleLstFbParameter.Count; k++)
							{
								FbParameter tempFbParameter = new FbParameter();

								XElement ele_portid = eleLstFbParameter[k].Element("PortId");
								if (ele_portid != null) tempFbParameter.PortId = ele_portid.Value;

								XElement ele_displayname = eleLstFbParameter[k].Element("DisplayName");
								if (ele_displayname != null) tempFbParameter.DisplayName = ele_displayname.Value;

								XElement ele_value = eleLstFbParameter[k].Element("Value");
								if (ele_value != null) tempFbParameter.Value = ele_value.Value;

								listFbParameter.Add(tempFbParameter);
							}

							tempFb.FbParameter = listFbParameter;
						}

						listFb.Add(tempFb);
					}

					tempApp.Fb = listFb;
				}

				result.Add(tempApp);
			}
			return result;
		}

		/// <summary>
		/// The first Application seen for an ApplicationId is kept; later ones with the same id
		/// only fill gaps: an empty DisplayName, a missing or empty Fb list, and, for Fbs matched
		/// by FbId and parameters matched by PortId, empty DisplayName or Value. Non-empty data
		/// from the first occurrence always wins, and Fbs found only in later occurrences are not
		/// added. ApplicationId is the dictionary key, so it must not be null.
		/// </summary>
		private Dictionary<string, Application> MergeApplications(ref List<Application> applications)
		{
			Dictionary<string, Application> result = new Dictionary<string, Application>();

			foreach (Application item in applications)
			{
				Application app = null;
				if (result.TryGetValue(item.ApplicationId, out app))
				{
					if (item.ApplicationId == app.ApplicationId)
					{
						if (string.IsNullOrEmpty(app.DisplayName)) app.DisplayName = item.DisplayName;

						if ((app.Fb != null) && (app.Fb.Count() > 0))
						{
							List<Fb> valueFbList = app.Fb.ToList();
							for (int i = 0; i < valueFbList.Count; i++)
							{
								try
								{
									// First throws when the later occurrence lacks this FbId or
									// one of its PortIds; the catch skips the rest of this Fb, but
									// parameters filled before the throw keep their new values
									// because the list holds the same objects.
									Fb valueFb = item.Fb.First(p => p.FbId.Equals(valueFbList[i].FbId));
									if (string.IsNullOrEmpty(valueFbList[i].DisplayName)) valueFbList[i].DisplayName = valueFb.DisplayName;
									if ((valueFbList[i].FbParameter != null) && (valueFbList[i].FbParameter.Count() > 0))
									{
										List<FbParameter> valueFbParameterList = valueFbList[i].FbParameter.ToList();
										for (int j = 0; j < valueFbParameterList.Count; j++)
										{
											FbParameter valueFbParameter = valueFb.FbParameter.First(p => p.PortId.Equals(valueFbParameterList[j].PortId));
											if (string.IsNullOrEmpty(valueFbParameterList[j].DisplayName)) valueFbParameterList[j].DisplayName = valueFbParameter.DisplayName;
											// Example: first occurrence has PortId "7" with an
											// empty Value, a later one has PortId "7" with Value
											// "500"; the merged parameter gets "500".
											if (string.IsNullOrEmpty(valueFbParameterList[j].Value)) valueFbParameterList[j].Value = valueFbParameter.Value;
										}
										valueFbList[i].FbParameter = valueFbParameterList;
									}
									else
									{
										// When the kept Fb has no parameters, the later
										// occurrence's parameter list is taken over as is.
										valueFbList[i].FbParameter = valueFb.FbParameter;
									}
								}
								catch (Exception) { }
							}
							app.Fb = valueFbList;
						}
						else
						{
							app.Fb = item.Fb;
						}
						result[item.ApplicationId] = app;
					}
				}
				else
				{
					// First occurrence of an id: stored unchanged and later merges write into this
					// same object.
					result.Add(item.ApplicationId, item);
				}
			}

			return result;
		}
		#endregion Private function
	}
}
