/*
 * Keeps an in-memory list of sample values for a sequence-style acquisition and persists it as an
 * analytics file set (a .tas description plus .tay data) next to the project file. Edits go
 * through InsertData, TrimData and ReplaceData, each of which records an undoable command and then
 * calls its protected worker, which changes the list and raises DataUpdated. The DataChanged flag,
 * set by those updates and cleared after a successful export or a load, lets SaveData skip writing
 * when nothing changed. Loading reads a single symbol from the file, turns each sample's bytes
 * into boxed CLR values through lazily built converter tables, and stops at MaxSampleCount.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Xml;
	using System.Xml.Serialization;
	using TwinCAT.IoT.Communication;
	using TwinCAT.IoT.Communication.File;
	using TwinCAT.IoT.Communication.PayLoad;
	using TwinCAT.IoT.Communication.Stream;
	using TwinCAT.Measurement.ProjectBase;
	using TwinCAT.Measurement.ProjectBase.QuestionManager;
	using TwinCAT.Measurement.Scope.API.Properties;
	using TwinCAT.Scope2.Communications;
	using TwinCAT.TargetBrowser.Utilities;
	using MessageEventArgs = TwinCAT.Measurement.ProjectBase.MessageEventArgs;

	public abstract class Sequence : Acquisition
	{
		/// <summary>
		/// Max Sample count. Due to the speed impact of the ViewSeries Points array.
		/// </summary>
		public const int MaxSampleCount = 100000;

		/// <summary>
		/// Optional callback read by UpdatePropertyAttributes; when it returns true, SampleTime
		/// becomes editable and the oversampling, array length and task sample time properties are
		/// hidden.
		/// </summary>
		internal DelAllowDetailSettings AllowDetailSettings;

		/// <summary>
		/// Boxed sample values in time order; sample i is taken to lie at i × SampleTime, both by
		/// GetValue and by the timestamps ExportToAlyFile writes.
		/// </summary>
		private List<object> _data = new List<object>();

		/// <summary>
		/// Dirty flag for the sample data only: edits set it and a successful export or a load
		/// clears it, so SaveData can skip rewriting an unchanged file.
		/// </summary>
		private bool _dataChanged;

		/// <summary>
		/// Stored as a path relative to the project file after a save or import, but GetAlyFilePath
		/// also accepts a rooted directory or file path.
		/// </summary>
		private string _dataFilePath;

		/// <summary>
		/// Lazily built tables, filled once under dictLock: byte array to value for a single
		/// sample, byte array plus element index to value for arrays, and value to bytes for
		/// export.
		/// </summary>
		private Dictionary<Type, Func<byte[], object>> ObjectConvertDict;

		private Dictionary<Type, Func<byte[], int, object>> ObjectArrayConvertDict;

		private Dictionary<Type, Func<object, byte[]>> ByteConvertDict;

		/// <summary>
		/// Maps IEC type names to CLR types; several names share one type, such as BOOL and BIT for
		/// bool, or UDINT and DWORD for uint.
		/// </summary>
		private Dictionary<string, Type> StringToTypeDict;

		private int _sampleCount;

		private SequenceExportOptions _exportOptions;

		private object dictLock = new object();

		private object stringDictLock = new object();

		/// <summary>
		/// Method to extend the Data Array at the start
		/// </summary>
		/// <param name="numSamples">The amount of Samples</param>
		public abstract void ExtendDataStart(long numSamples);

		/// <summary>
		/// Method to extend the Data Array at the end
		/// </summary>
		/// <param name="numSamples">The amount of Samples</param>
		public abstract void ExtendDataEnd(long numSamples);

		/// <summary>
		/// Method to trim the start of the Data Array
		/// </summary>
		/// <param name="numSamples">The number of samples to be cut</param>
		public abstract void TrimDataStart(long numSamples);

		/// <summary>
		/// method to trim a specific number of samples from the end of the Data Array
		/// </summary>
		/// <param name="numSamples">The number of samples to be trimmed from the end</param>
		public abstract void TrimDataEnd(long numSamples);

		/// <summary>
		/// Standard Constructor for a sequence
		/// </summary>
		public Sequence() : base()
		{
			// New sequences default to a compressed export with absolute head timestamps, and
			// start dirty so the first SaveData writes a file.
			_exportOptions = (SequenceExportOptions.Compressed | SequenceExportOptions.HeadTimeStamp);

			_data = new List<object>();

			_dataChanged = true;

			this.Name = Resource.Sequence_Sequence_Sequence;
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="acquisition"></param>
		public Sequence(Sequence acquisition) : base(acquisition)
		{
		}

		/// <summary>
		/// Event that is raised when the Data array of this sequence is updated
		/// </summary>
		public event EventHandler<UpdateDataSequenceEventArgs> DataUpdated;

		/// <summary>
		/// Assignments that do not change the value raise no hooks.
		/// </summary>
		protected bool DataChanged
		{
			get
			{
				return this._dataChanged;
			}
			set
			{
				if (_dataChanged != value)
				{
					this.OnBeforeDataChangedChanged();
					_dataChanged = value;
					this.OnDataChangedChanged();
				}
			}
		}

		protected internal void OnBeforeDataChangedChanged()
		{
		}

		protected internal void OnDataChangedChanged()
		{
		}

		internal override bool IsServerConnectable
		{
			get { return false; }
		}

		public override ChannelDescription Description
		{
			get { return null; }
		}

		/// <summary>
		/// All the actual Data for this sequence
		/// </summary>
		[XmlIgnore]
		[Browsable(false)]
		[Visible(false)]
		public List<object> Data
		{
			get
			{
				return this._data;
			}
		}

		/// <summary>
		/// Relative file path to the data in the project
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[Category("Misc")]
		[Browsable(false)]
		public string DataFilePath
		{
			get
			{
				return this._dataFilePath;
			}
			set
			{
				if (this._dataFilePath != value)
				{
					// The command is built before validation so its description holds the new and
					// old path, but it is appended to the undo history only when validation
					// passes.
					MeasurementCommand command = new MeasurementCommand(string.Format("{0}.DataFilePath <{1}->{2}>", Title, value, this._dataFilePath), Namespace);
					if (OnDataFilePathValidating(value))
					{
						command.PreValue = _dataFilePath;
						command.SetValue = value;
						command.UndoAction = (preVal) =>
						{
							this.OnBeforeDataFilePathChanged();
							this._dataFilePath = (string)preVal;
							this.OnDataFilePathChanged();
						};
						command.RedoAction = (setVal) =>
						{
							this.OnBeforeDataFilePathChanged();
							this._dataFilePath = (string)setVal;
							this.OnDataFilePathChanged();
						};
						// The changing notification is raised only when an earlier path exists;
						// the changed notification below is raised in both cases.
						if (this._dataFilePath != null)
						{
							this.OnBeforeDataFilePathChanged();
						}
						this._dataFilePath = value;
						this.OnDataFilePathChanged();
						UndoRedoManager.Instance.Append(command);
					}
				}
			}
		}

		/// <summary>
		/// Event raised when the property is about to change
		/// </summary>
		public event EventHandler<ValidatingEventArgs> DataFilePathValidating;

		/// <summary>
		/// Starts with Cancel false; any subscriber can set Cancel to veto the new path, and the
		/// setter then leaves the value and undo history untouched.
		/// </summary>
		protected internal virtual bool OnDataFilePathValidating(string value)
		{
			ValidatingEventArgs args = new ValidatingEventArgs(value);
			args.Cancel = false;
			DataFilePathValidating?.Invoke(this, args);
			return !args.Cancel;
		}

		protected internal virtual void OnBeforeDataFilePathChanged()
		{
			RaisePropertyChanging(nameof(DataFilePath));
		}

		/// <summary>
		/// Event raised when the property has changed
		/// </summary>
		public event EventHandler DataFilePathChanged;

		protected internal virtual void OnDataFilePathChanged()
		{
			DataFilePathChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged(nameof(DataFilePath));
		}

		/// <summary>
		/// Number of samples in this sequence
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[XmlIgnore]
		[ResourceCategory("Common")]
		[ResourceDisplayName("AcquisitionSequence.SampleCount")]
		[ResourceDescription("AcquisitionSequence.SampleCount")]
		[Visible(true)]
		[Browsable(true)]
		[ReadOnly(true)]
		public int SampleCount
		{
			get
			{
				return this._sampleCount;
			}
			// Only this class and derived classes set the count, normally from Data.Count after an
			// update; a SampleCountValidating subscriber can veto the new count.
			protected set
			{
				if (this._sampleCount != value && OnSampleCountValidating(value))
				{
					this.OnBeforeSampleCountChanged();
					this._sampleCount = value;
					this.OnSampleCountChanged();
				}
			}
		}

		/// <summary>
		/// Event raised when the property is about to change
		/// </summary>
		public event EventHandler<ValidatingEventArgs> SampleCountValidating;

		protected internal virtual bool OnSampleCountValidating(int value)
		{
			ValidatingEventArgs args = new ValidatingEventArgs(value);
			args.Cancel = false;
			SampleCountValidating?.Invoke(this, args);
			return !args.Cancel;
		}

		protected internal virtual void OnBeforeSampleCountChanged()
		{
			RaisePropertyChanging(nameof(SampleCount));
		}

		/// <summary>
		/// Event raised when the property has changed
		/// </summary>
		public event EventHandler SampleCountChanged;

		protected internal virtual void OnSampleCountChanged()
		{
			SampleCountChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged(nameof(SampleCount), false);
		}

		[BrowsableAttribute(false)]
		[ReadOnly(true)]
		public SequenceExportOptions ExportOptions
		{
			get
			{
				return this._exportOptions;
			}
			set
			{
				if (_exportOptions != value)
				{
					// Same undo pattern as DataFilePath: the setter applies the value and records
					// both values so undo and redo raise the usual notifications.
					MeasurementCommand command = new MeasurementCommand(string.Format("{0}.ExportOptions <{1}->{2}>", Title, value, this._exportOptions), Namespace);
					if (OnExportOptionsValidating(value))
					{
						command.PreValue = _exportOptions;
						command.SetValue = value;
						command.UndoAction = (preVal) =>
						{
							this.OnBeforeExportOptionsChanged();
							this._exportOptions = (SequenceExportOptions)preVal;
							this.OnExportOptionsChanged();
						};
						command.RedoAction = (setVal) =>
						{
							this.OnBeforeExportOptionsChanged();
							this._exportOptions = (SequenceExportOptions)setVal;
							this.OnExportOptionsChanged();
						};
						this.OnBeforeExportOptionsChanged();
						this._exportOptions = value;
						this.OnExportOptionsChanged();
						UndoRedoManager.Instance.Append(command);
					}
				}
			}
		}

		/// <summary>
		/// Event raised when the property is about to change
		/// </summary>
		public event EventHandler<ValidatingEventArgs> ExportOptionsValidating;

		protected internal virtual bool OnExportOptionsValidating(SequenceExportOptions value)
		{
			ValidatingEventArgs args = new ValidatingEventArgs(value);
			ExportOptionsValidating?.Invoke(this, args);
			return !args.Cancel;
		}

		protected internal virtual void OnBeforeExportOptionsChanged()
		{
			RaisePropertyChanging(nameof(ExportOptions));
		}

		/// <summary>
		/// Event raised when the property has changed
		/// </summary>
		public event EventHandler ExportOptionsChanged;

		protected internal virtual void OnExportOptionsChanged()
		{
			ExportOptionsChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged(nameof(ExportOptions));
		}

		/// <summary>
		/// Move and Indices updates do not change the list contents, so they neither mark the data
		/// dirty nor refresh SampleCount; every other option marks the sequence dirty and unsaved
		/// before subscribers are notified.
		/// </summary>
		protected virtual void RaiseDataUpdated(UpdateDataSequenceEventArgs args)
		{
			if (args.ModifyOption != DataModifyOptions.Move && args.ModifyOption != DataModifyOptions.Indices)
			{
				this.DataChanged = true;
				this.UnsavedChanges = true;
				this.SampleCount = this.Data.Count;
			}

			DataUpdated?.Invoke(this, args);
		}

		/// <summary>
		/// Turns a numeric default into a boxed value of the sequence's current DataType through
		/// DataTypeConverter.
		/// </summary>
		protected object ConvertDefault(double defaultValue)
		{
			return DataTypeConverter.ConvertDefault(DataType, defaultValue);
		}

		/// <summary>
		/// Uses double-checked locking: the unlocked null test keeps later calls lock-free and the
		/// second test inside the lock stops two threads from filling the table twice. An unknown
		/// or null type yields a boxed int 0 instead of throwing, so one unreadable sample still
		/// adds an entry to Data.
		/// </summary>
		protected object BytesToObjectValue(byte[] bytes, Type type)
		{
			if (ObjectConvertDict == null)
			{
				lock (dictLock)
				{
					if (ObjectConvertDict == null)
					{
						ObjectConvertDict = new Dictionary<Type, Func<byte[], object>>();
						ObjectConvertDict.Add(typeof(double), (x) => { return BitConverter.ToDouble(x, 0); });
						ObjectConvertDict.Add(typeof(float), (x) => { return BitConverter.ToSingle(x, 0); });
						ObjectConvertDict.Add(typeof(long), (x) => { return BitConverter.ToInt64(x, 0); });
						ObjectConvertDict.Add(typeof(int), (x) => { return BitConverter.ToInt32(x, 0); });
						ObjectConvertDict.Add(typeof(short), (x) => { return BitConverter.ToInt16(x, 0); });
						ObjectConvertDict.Add(typeof(sbyte), (x) => { return (sbyte)x.First(); });
						ObjectConvertDict.Add(typeof(bool), (x) => { return BitConverter.ToBoolean(x, 0); });
						ObjectConvertDict.Add(typeof(ulong), (x) => { return BitConverter.ToUInt64(x, 0); });
						ObjectConvertDict.Add(typeof(uint), (x) => { return BitConverter.ToUInt32(x, 0); });
						ObjectConvertDict.Add(typeof(ushort), (x) => { return BitConverter.ToUInt16(x, 0); });
						ObjectConvertDict.Add(typeof(byte), (x) => { return x.First(); });
					}
				}
			}
			if (type != null && ObjectConvertDict.ContainsKey(type))
				return ObjectConvertDict[type].Invoke(bytes);
			return 0;
		}

		/// <summary>
		/// Element index is scaled by the element size to get the byte offset; for example index 3
		/// of a double array reads eight bytes starting at offset 24, while bool, byte and sbyte
		/// use the index itself as the offset.
		/// </summary>
		protected object ArrayBytesToObjectValue(byte[] bytes, Type type, int index)
		{
			if (ObjectArrayConvertDict == null)
			{
				lock (dictLock)
				{
					if (ObjectArrayConvertDict == null)
					{
						ObjectArrayConvertDict = new Dictionary<Type, Func<byte[], int, object>>();
						ObjectArrayConvertDict.Add(typeof(double), (x, y) => { return BitConverter.ToDouble(x, y * 8); });
						ObjectArrayConvertDict.Add(typeof(float), (x, y) => { return BitConverter.ToSingle(x, y * 4); });
						ObjectArrayConvertDict.Add(typeof(long), (x, y) => { return BitConverter.ToInt64(x, y * 8); });
						ObjectArrayConvertDict.Add(typeof(int), (x, y) => { return BitConverter.ToInt32(x, y * 4); });
						ObjectArrayConvertDict.Add(typeof(short), (x, y) => { return BitConverter.ToInt16(x, y * 2); });
						ObjectArrayConvertDict.Add(typeof(sbyte), (x, y) => { return (sbyte)x[y]; });
						ObjectArrayConvertDict.Add(typeof(bool), (x, y) => { return BitConverter.ToBoolean(x, y); });
						ObjectArrayConvertDict.Add(typeof(ulong), (x, y) => { return BitConverter.ToUInt64(x, y * 8); });
						ObjectArrayConvertDict.Add(typeof(uint), (x, y) => { return BitConverter.ToUInt32(x, y * 4); });
						ObjectArrayConvertDict.Add(typeof(ushort), (x, y) => { return BitConverter.ToUInt16(x, y * 2); });
						ObjectArrayConvertDict.Add(typeof(byte), (x, y) => { return x[y]; });
					}
				}
			}
			if (type != null && ObjectArrayConvertDict.ContainsKey(type))
				return ObjectArrayConvertDict[type].Invoke(bytes, index);
			return 0;
		}

		/// <summary>
		/// For VOID sequences the element type is taken from the first stored value, so Data must
		/// hold at least one sample, otherwise First throws; a runtime type missing from the table
		/// yields null.
		/// </summary>
		public Func<object, byte[]> GetValueConverter()
		{
			if (DataType == Scope2DataType.VOID)
			{
				Type type = _data.First().GetType();
				lock (dictLock)
				{
					if (ByteConvertDict == null)
					{
						ByteConvertDict = new Dictionary<Type, Func<object, byte[]>>();
						ByteConvertDict.Add(typeof(double), (x) => { return BitConverter.GetBytes((double)x); });
						ByteConvertDict.Add(typeof(float), (x) => { return BitConverter.GetBytes((float)x); });
						ByteConvertDict.Add(typeof(long), (x) => { return BitConverter.GetBytes((long)x); });
						ByteConvertDict.Add(typeof(int), (x) => { return BitConverter.GetBytes((int)x); });
						ByteConvertDict.Add(typeof(short), (x) => { return BitConverter.GetBytes((short)x); });
						ByteConvertDict.Add(typeof(sbyte), (x) => { return new byte[] { (byte)(sbyte)x }; });
						ByteConvertDict.Add(typeof(bool), (x) => { return BitConverter.GetBytes((bool)x); });
						ByteConvertDict.Add(typeof(ulong), (x) => { return BitConverter.GetBytes((ulong)x); });
						ByteConvertDict.Add(typeof(uint), (x) => { return BitConverter.GetBytes((uint)x); });
						ByteConvertDict.Add(typeof(ushort), (x) => { return BitConverter.GetBytes((ushort)x); });
						ByteConvertDict.Add(typeof(byte), (x) => { return new byte[] { (byte)x }; });
					}
				}
				if (ByteConvertDict.ContainsKey(type))
					return ByteConvertDict[type];
			}
			else
			{
				// For typed sequences the lambda casts the boxed value straight to the matching
				// CLR type, so a stored value of another type throws InvalidCastException when the
				// converter runs.
				switch (DataType)
				{
					case Scope2DataType.BIT:
						return (x) => { return BitConverter.GetBytes((bool)x); };
					case Scope2DataType.INT16:
						return (x) => { return BitConverter.GetBytes((short)x); };
					case Scope2DataType.INT32:
						return (x) => { return BitConverter.GetBytes((int)x); };
					case Scope2DataType.INT64:
						return (x) => { return BitConverter.GetBytes((long)x); };
					case Scope2DataType.INT8:
						return (x) => { return new byte[] { (byte)(sbyte)x }; };
					case Scope2DataType.REAL32:
						return (x) => { return BitConverter.GetBytes((float)x); };
					case Scope2DataType.REAL64:
						return (x) => { return BitConverter.GetBytes((double)x); };
					case Scope2DataType.UINT16:
						return (x) => { return BitConverter.GetBytes((ushort)x); };
					case Scope2DataType.UINT32:
						return (x) => { return BitConverter.GetBytes((uint)x); };
					case Scope2DataType.UINT64:
						return (x) => { return BitConverter.GetBytes((ulong)x); };
					case Scope2DataType.UINT8:
						return (x) => { return new byte[] { (byte)x }; };
					default:
						return null;
				}
			}
			return null;
		}

		/// <summary>
		/// Locked so concurrent first callers of StringToType or GetIotType build the table once;
		/// callers test for null before calling to skip the lock afterwards.
		/// </summary>
		private void InitStringDict()
		{
			lock (stringDictLock)
			{
				if (StringToTypeDict == null)
				{
					StringToTypeDict = new Dictionary<string, Type>();
					StringToTypeDict.Add("LREAL", typeof(double));
					StringToTypeDict.Add("REAL", typeof(float));
					StringToTypeDict.Add("BYTE", typeof(byte));
					StringToTypeDict.Add("INT", typeof(short));
					StringToTypeDict.Add("DINT", typeof(int));
					StringToTypeDict.Add("LINT", typeof(long));
					StringToTypeDict.Add("BOOL", typeof(bool));
					StringToTypeDict.Add("BIT", typeof(bool));
					StringToTypeDict.Add("ULINT", typeof(ulong));
					StringToTypeDict.Add("UDINT", typeof(uint));
					StringToTypeDict.Add("UINT", typeof(ushort));
					StringToTypeDict.Add("DWORD", typeof(uint));
					StringToTypeDict.Add("WORD", typeof(ushort));
					StringToTypeDict.Add("USINT", typeof(byte));
					StringToTypeDict.Add("SINT", typeof(sbyte));
				}
			}
		}

		/// <summary>
		/// Unknown type names return null, which makes BytesToObjectValue fall back to 0 for every
		/// sample.
		/// </summary>
		protected Type StringToType(string typeString)
		{
			if (StringToTypeDict == null)
				InitStringDict();

			if (StringToTypeDict.ContainsKey(typeString))
				return StringToTypeDict[typeString];
			return null;
		}

		/// <summary>
		/// For VOID sequences the name comes from a reverse lookup on the first value's runtime
		/// type; because several names share a type, the result can be either of them, for example
		/// BOOL or BIT for bool. Data must not be empty in that case. Typed sequences use
		/// Acquisition.FromScopeDataType.
		/// </summary>
		public string GetIotType()
		{
			if (DataType == Scope2DataType.VOID)
			{
				if (StringToTypeDict == null)
					InitStringDict();

				Type type = _data.First().GetType();
				if (StringToTypeDict.ContainsValue(type))
				{
					return StringToTypeDict.FirstOrDefault(x => x.Value == type).Key;
				}
			}
			else
			{
				return Acquisition.FromScopeDataType(DataType);
			}

			return null;
		}

		/// <summary>
		/// Tries to find the first Directory that contains a tas-file
		/// </summary>
		/// <param name="path">the path where the directory should be searched</param>
		/// <param name="folderPath">if set to true, gets the folder path and if set to false, gets the file path of the tas-file</param>
		/// <returns>the path of the folder containing the tas-file(s), null if none are found</returns>
		public string GetTasPath(string path, bool folderPath)
		{
			return GetTasPath(new DirectoryInfo(path), folderPath);
		}

		/// <summary>
		/// Depth-first search: files in the directory itself are checked before any subdirectory,
		/// and the first .tas found ends the search. The extension test is an exact, case-sensitive
		/// comparison. Returns null when the directory does not exist or no .tas file is found
		/// below it.
		/// </summary>
		protected static string GetTasPath(DirectoryInfo info, bool folderPath)
		{
			if (info.Exists)
			{
				foreach (FileInfo file in info.GetFiles())
				{
					if (file.Extension.Equals(".tas"))
					{
						if (folderPath)
							return info.FullName;
						return file.FullName;
					}
				}
				foreach (DirectoryInfo dir in info.GetDirectories())
				{
					string path = GetTasPath(dir, folderPath);
					if (path != null)
						return path;
				}
			}
			return null;
		}

		/// <summary>
		/// A rooted DataFilePath is used directly: an existing directory is searched for a .tas
		/// file, and an existing file is returned as is. Otherwise the path is resolved relative to
		/// the project FilePath through a Uri, and the flag picks the file itself or its folder.
		/// Any exception ends in a null result.
		/// </summary>
		public virtual string GetAlyFilePath(bool fullTasPath)
		{
			string filePath = null;

			try
			{
				if (!string.IsNullOrEmpty(this.DataFilePath))
				{
					if (Path.IsPathRooted(this.DataFilePath))
					{
						if (Directory.Exists(this.DataFilePath))
						{
							// The flag is inverted because GetTasPath returns the folder when its
							// second argument is true.
							filePath = this.GetTasPath(this.DataFilePath, !fullTasPath);
						}
						if (File.Exists(this.DataFilePath))
						{
							filePath = this.DataFilePath;
						}
					}
					if (filePath == null && !string.IsNullOrEmpty(this.FilePath) && File.Exists(this.FilePath))
					{
						FileInfo currentFile = new FileInfo(this.FilePath);
						if (currentFile.Exists)
						{
							Uri fileUri = new Uri(new Uri(currentFile.FullName), this.DataFilePath);
							FileInfo dataFileInfo = new FileInfo(fileUri.LocalPath);
							if (dataFileInfo.Exists)
							{
								if (fullTasPath)
									filePath = dataFileInfo.FullName;
								else
									filePath = dataFileInfo.Directory.FullName;
							}
						}
					}
				}
			}
			catch { }

			return filePath;
		}

		/// <summary>
		/// An existing directory is used as the parent folder; any other path is treated as a file
		/// and its directory is used. For example, with folder C:\Proj and Name Seq the result is
		/// C:\Proj\Seq, or C:\Proj\Seq 1 if that is taken, then Seq 2 and so on.
		/// </summary>
		public string NewDataAlyFilePath(string folder)
		{
			DirectoryInfo folderInfo = null;
			if (Directory.Exists(folder))
			{
				folderInfo = new DirectoryInfo(folder);
				return CheckPathAvailable(folderInfo.FullName + "\\" + Name);
			}
			FileInfo fileInfo = new FileInfo(folder);
			return CheckPathAvailable(fileInfo.Directory.FullName + "\\" + Name);
		}

		private string CheckPathAvailable(string path)
		{
			if (Directory.Exists(path) || File.Exists(path))
			{
				return NewDataAlyFilePath(path, 1);
			}
			return path;
		}

		/// <summary>
		/// Recurses with an increasing suffix until neither a file nor a directory of that name
		/// exists.
		/// </summary>
		private string NewDataAlyFilePath(string path, int count)
		{
			string countPath = path + " " + count;
			if (Directory.Exists(countPath) || File.Exists(countPath))
			{
				return NewDataAlyFilePath(path, count + 1);
			}
			return countPath;
		}

		/// <summary>
		/// Appends at the end by inserting at the current count, so it shares InsertData's limit
		/// check and undo entry.
		/// </summary>
		public virtual void AddData(List<object> data)
		{
			InsertData(_data.Count, data);
		}

		/// <summary>
		/// A batch that would push the sample count above MaxSampleCount is rejected whole with a
		/// critical message; no part of it is added and no undo entry is recorded. The undo entry
		/// stores only index and count, because undoing an insert just removes that range again.
		/// </summary>
		public virtual void InsertData(int index, List<object> data)
		{
			if (this.SampleCount + data.Count > MaxSampleCount)
			{
				this.RaiseMessage(string.Format(Resource.Sequence_InsertData_Unable_to_add_data_to_the_acquisition__0__because_the_sample_count_would_exceed_the_max_sample_count_of__1__samples, Name, MaxSampleCount), MessageEventArgs.MessageType.Critical);
				return;
			}

			MeasurementCommand command = new MeasurementCommand(String.Format("{0} Insert Data", Name), Namespace + "Data");
			command.PreValue = new Tuple<int, int>(index, data.Count);
			command.SetValue = new Tuple<int, List<object>>(index, data);
			command.UndoAction = (preVal) =>
			{
				this._trimData((preVal as Tuple<int, int>).Item1, (preVal as Tuple<int, int>).Item2);
			};
			command.RedoAction = (setVal) =>
			{
				this._insertData((setVal as Tuple<int, List<object>>).Item1, (setVal as Tuple<int, List<object>>).Item2);
			};
			this._insertData(index, data);
			UndoRedoManager.Instance.Append(command);
		}

		/// <summary>
		/// The worker called by both the public method and redo; it adds no undo entry itself, so
		/// undo and redo do not stack new commands.
		/// </summary>
		protected virtual void _insertData(int index, List<object> data)
		{
			this._data.InsertRange(index, data);
			this.RaiseDataUpdated(new UpdateDataSequenceEventArgs(DataModifyOptions.Insert, index));
		}

		/// <summary>
		/// The removed range is copied before removal so undo can reinsert the exact values; index
		/// plus samples must lie within Data, or GetRange throws before anything changes.
		/// </summary>
		public virtual void TrimData(int index, int samples)
		{
			MeasurementCommand command = new MeasurementCommand(String.Format("{0} Trim Data", Name), Namespace + "Data");
			command.PreValue = new Tuple<int, List<object>>(index, this._data.GetRange(index, samples));
			command.SetValue = new Tuple<int, int>(index, samples);
			command.UndoAction = (preVal) =>
			{
				this._insertData((preVal as Tuple<int, List<object>>).Item1, (preVal as Tuple<int, List<object>>).Item2);
			};
			command.RedoAction = (setVal) =>
			{
				this._trimData((setVal as Tuple<int, int>).Item1, (setVal as Tuple<int, int>).Item2);
			};

			this._trimData(index, samples);
			UndoRedoManager.Instance.Append(command);
		}

		protected virtual void _trimData(int index, int samples)
		{
			this._data.RemoveRange(index, samples);
			this.RaiseDataUpdated(new UpdateDataSequenceEventArgs(DataModifyOptions.Trim, index));
		}

		/// <summary>
		/// Overwrites data.Count values starting at index, keeping the length the same; the
		/// overwritten values are copied first for undo, and the range must fit inside Data.
		/// </summary>
		public virtual void ReplaceData(int index, List<object> data)
		{
			MeasurementCommand command = new MeasurementCommand(String.Format("{0} Replace Data", Name), Namespace + "Data");
			command.PreValue = new Tuple<int, List<object>>(index, this._data.GetRange(index, data.Count));
			command.SetValue = new Tuple<int, List<object>>(index, data);
			command.UndoAction = (preVal) =>
			{
				this._replaceData((preVal as Tuple<int, List<object>>).Item1, (preVal as Tuple<int, List<object>>).Item2);
			};
			command.RedoAction = (setVal) =>
			{
				this._replaceData((setVal as Tuple<int, List<object>>).Item1, (setVal as Tuple<int, List<object>>).Item2);
			};

			this._replaceData(index, data);
			UndoRedoManager.Instance.Append(command);
		}

		/// <summary>
		/// Remove then insert at the same index gives an in-place replacement; a single Replace
		/// update is raised afterwards.
		/// </summary>
		protected virtual void _replaceData(int index, List<object> data)
		{
			this._data.RemoveRange(index, data.Count);
			this._data.InsertRange(index, data);
			this.RaiseDataUpdated(new UpdateDataSequenceEventArgs(DataModifyOptions.Replace, index));
		}

		/// <summary>
		/// Returns early when the data is unchanged and the file it points at still exists. When
		/// rewriting into an existing folder, every .tas and .tay file there is deleted first so
		/// only the new export remains; without a usable existing folder a fresh, uniquely named
		/// folder is created beside the project file. An empty sequence writes nothing.
		/// </summary>
		public virtual void SaveData()
		{
			Stopwatch watch = new Stopwatch();
			watch.Start();
			if (!this.DataChanged && !string.IsNullOrEmpty(this.DataFilePath) && File.Exists(GetAlyFilePath(true)))
			{
				return;
			}
			if (this._data.Any())
			{
				string dataFolder = null;
				if (!string.IsNullOrEmpty(this.DataFilePath))
				{
					var alyFilePath = GetAlyFilePath(true);
					if (alyFilePath != null)
					{
						FileInfo alyFileInfo = new FileInfo(alyFilePath);
						if (alyFileInfo.Exists)
						{
							DirectoryInfo folder = new DirectoryInfo(alyFileInfo.DirectoryName);
							foreach (FileInfo file in folder.GetFiles())
							{
								if (file.Extension.Equals(".tas", StringComparison.InvariantCultureIgnoreCase) ||
									file.Extension.Equals(".tay", StringComparison.InvariantCultureIgnoreCase))
								{
									file.Delete();
								}
							}
							dataFolder = folder.FullName;
						}
					}
				}
				if (dataFolder == null)
				{
					dataFolder = this.NewDataAlyFilePath(this.FilePath);
				}

				// The data folder is written with the sequence's current SampleTime.
				// DataFilePath and the DataChanged reset change only when the export
				// reports success, so a failed write leaves the sequence marked dirty.
				if (this.ExportToAlyFile(dataFolder, (uint)this.SampleTime))
				{
					this.DataFilePath = GetRelativePath(this.FilePath, this.GetTasPath(dataFolder, false));
					this.DataChanged = false;
				}
			}
			watch.Stop();
		}

		/// <summary>
		/// Must match the symbol GetSymbol looks up, or data exported by a subclass could not be
		/// read back in.
		/// </summary>
		protected virtual string GetExportSymbolName()
		{
			return "Data.Value0";
		}

		/// <summary>
		/// Names the data file after the local time of the given file time, down to milliseconds,
		/// so each export gets a distinct name.
		/// </summary>
		protected virtual string GetExportTayFileName(long time)
		{
			string result;
			result = $"Analytics-{DateTime.FromFileTime(time):yyyy-MM-ddTHH-mm-ss-fff}#Record0.tay";
			return result;
		}

		/// <summary>
		/// Writes every sample of Data as one symbol of the type reported by GetIotType. The
		/// HeadTimeStamp option selects absolute instead of relative cycle times and Compressed
		/// selects ZLIB. The data writer is created on the first sample with the stream start time
		/// set to the current file time. Exceptions go to Errorhandler and the method returns
		/// false; the writer is disposed in every case.
		/// </summary>
		public virtual bool ExportToAlyFile(string path, uint sampleTime = 10000)
		{
			var result = false;
			TcIoTFileDataWriter dataFileWriter = null;
			try
			{
				var symbolName = GetExportSymbolName();

				var stream = new TcIoTSymbolStream();
				stream.AddNewSymbol(symbolName, "", GetIotType(), 0);

				var payloadSymbol = new TcIoTStream_Symbols(stream);
				payloadSymbol.SymbolStream.CreateLayout();


				var fileTime = DateTime.Now.ToFileTime();
				using (var alyFile = new TcIoTFileWriter(path, payloadSymbol.SymbolStream, false))
				{
					var headerFlags = TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.SenderRelativeCycleCycleTimes;
					if (this.ExportOptions.HasFlag(SequenceExportOptions.HeadTimeStamp))
						headerFlags = TcIoTBinaryStreamHeader.AnalyticsStreamHeaderFlags.SenderAbsoluteCycleCycleTimes;

					var compressionMethod = TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.NONE;

					if (this.ExportOptions.HasFlag(SequenceExportOptions.Compressed))
						compressionMethod = TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.ZLIB;

					var streamHeader = new TcIoTBinaryStreamHeader(1 /* Revision */,
						1 /* Version */,
						(uint)payloadSymbol.DataSize,
						compressionMethod, // use Compression,
						headerFlags,
						sampleTime,
						payloadSymbol.SymbolStream.Header.Hash);

					// get the trend-symbol from the trend file
					TcIoTSymbol symbol = payloadSymbol.Symbols.FindSymbol(symbolName, false);

					var converter = GetValueConverter();
					for (var sampleIndex = 0; sampleIndex < _data.Count; sampleIndex++)
					{
						if (dataFileWriter == null)
						{
							if (this.ExportOptions.HasFlag(SequenceExportOptions.Compressed))
							{
								streamHeader.StreamStartTime = fileTime;
								dataFileWriter = alyFile.CreateDataFileCompressWriter(GetExportTayFileName(fileTime),
									streamHeader,
									$"Record{0}",
									TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.ZLIB,
									8);
							}
							else
							{
								streamHeader.StreamStartTime = fileTime;
								dataFileWriter = alyFile.CreateDataFileWriter(GetExportTayFileName(fileTime),
									streamHeader,
									$"Record{0}");
							}
						} // convert the value to a bytearray in the internal format


						using (var sample = new TcIoTBinaryStreamSampleWriter(streamHeader.DataSize))
						{
							// File times count 100-nanosecond ticks, so with a cycle time of 10000
							// sample 3 is stamped 30000 ticks after the start.
							sample.Timestamp = fileTime + sampleIndex * (long)streamHeader.CycleTime;
							// Converter bytes are written into the sample buffer sized by the
							// header's data size, then flushed before the sample goes to the file.
							sample.Write(symbol, converter(_data[sampleIndex]));

							sample.Flush();

							// write the value to the file
							dataFileWriter.Write(sample.Sample);
						}
					}

					dataFileWriter.Flush();
					result = true;
				}
			}
			catch (Exception ex)
			{
				Errorhandler(ex);
			}
			finally
			{
				dataFileWriter?.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Reads the fixed symbol name that GetExportSymbolName writes; a null result makes
		/// LoadData return without adding any values.
		/// </summary>
		protected virtual TcIoTSymbol GetSymbol(TcIoTFile alyFile)
		{
			return alyFile.Symbols.SymbolInfo.Symbols.FindSymbol("Data.Value0", false);
		}

		/// <summary>
		/// Resolves the data folder and loads it, appending to Data without clearing it first;
		/// SampleCount is refreshed even when loading failed.
		/// </summary>
		public virtual void LoadData(bool loadSampleTimeFromFile)
		{
			Stopwatch watch = new Stopwatch();
			watch.Start();
			try
			{
				string path = GetAlyFilePath(false);

				this.LoadData(path, loadSampleTimeFromFile);
			}
			catch (Exception ex)
			{
				this.Errorhandler(ex);
			}
			this.SampleCount = this.Data.Count;
			watch.Stop();
		}

		/// <summary>
		/// A null path, meaning no data file was found, still raises a full update, so views show
		/// the current data and the sequence is marked clean. When requested, SampleTime is taken
		/// from the cycle time of the file's first header. The file is disposed in every case.
		/// </summary>
		public virtual void LoadData(string path, bool loadSampleTimeFromFile)
		{
			TcIoTFile alyFile = null;
			try
			{
				if (path != null)
				{
					alyFile = new TcIoTFile(path, false, false, false, false, -1);

					if (loadSampleTimeFromFile)
					{
						SampleTime = alyFile.GetFirstHeader().CycleTime;
					}
					this.LoadData(alyFile);
				}
				else
				{
					this.RaiseMessage($"Could not find data file for acquisition {this.Name}");
					this.RaiseDataUpdated();
				}
			}
			catch (Exception ex)
			{
				this.Errorhandler(ex);
			}
			finally
			{
				alyFile?.Dispose();
			}
		}

		/// <summary>
		/// Hands the data to the views again.
		/// </summary>
		internal void RefreshData() => RaiseDataUpdated();

		/// <summary>
		/// Sends an Init update and marks the data clean, because after a load or refresh the list
		/// matches what is stored on disk.
		/// </summary>
		protected virtual void RaiseDataUpdated()
		{
			this.SampleCount = this.Data.Count;
			this.DataUpdated?.Invoke(this, new UpdateDataSequenceEventArgs(DataModifyOptions.Init));
			this.DataChanged = false;
		}

		/// <summary>
		/// Array symbols expand each stored sample into TotalElementCount values in element order;
		/// scalar symbols add one value per sample. The CLR type for conversion comes from the type
		/// code for arrays and from the type name otherwise, and DataType is set to match. When
		/// endTime is greater than startTime only that time window is read; the default zero bounds
		/// read everything.
		/// </summary>
		internal virtual void LoadData(TcIoTFile AlyFile, long startTime = 0, long endTime = 0)
		{
			TcIoTSymbol symbol = GetSymbol(AlyFile);

			if (symbol == null)
				return;
			ArrayDimensions arrayDim = new ArrayDimensions();
			symbol.IsDotNetBaseType(out bool isArray);
			Type type = null;
			if (isArray)
			{
				symbol.GetTypeInformation(out arrayDim,
					out long elementSize,
					out bool isChar,
					out bool isSigned,
					out bool isFloat,
					out TypeCode typeCode);

				DataType = DataTypeConverter.TypeCodeToDataType(typeCode);
				type = TypeCodeToType(typeCode);
			}
			else
			{
				DataType = DataTypeConverter.FromString(symbol.DataType);
				type = StringToType(symbol.DataType);
			}

			IEnumerable<TcIoTFile_Data> dataList = AlyFile.DataList;
			if (endTime > startTime)
				dataList = AlyFile.GetSubDataList((long)startTime, (long)endTime);
			foreach (TcIoTFile_Data singleData in dataList)
			{
				IEnumerable<TcIoTBinaryStreamSample> readerData = null;
				if (endTime > startTime)
				{
					readerData = singleData.Data.GetBinaryStreamSamples(startTime, endTime);
				}
				else
				{
					readerData = singleData.Data.GetBinaryStreamSamples();
				}
				foreach (TcIoTBinaryStreamSample rd in readerData)
				{
					var data = rd.GetValue(symbol);
					if (isArray)
					{
						// The inner break leaves only the element loop; the checks after it stop
						// the sample and file loops too, so Data never grows past MaxSampleCount.
						for (var arrayIndex = 0; arrayIndex < (long)arrayDim.TotalElementCount; arrayIndex++)
						{
							var dataValue = ArrayBytesToObjectValue(data, type, arrayIndex);
							this._data.Add(dataValue);
							if (this._data.Count >= MaxSampleCount)
							{
								break;
							}
						}
					}
					else
					{
						var dataValue = BytesToObjectValue(data, type);
						this._data.Add(dataValue);
					}
					if (this._data.Count >= MaxSampleCount)
					{
						break;
					}
				}
				if (this._data.Count >= MaxSampleCount)
				{
					break;
				}
			}

			this.RaiseDataUpdated();
		}

		/// <summary>
		/// Types such as char, decimal, DateTime and string have no entry in the array converter
		/// table, so their elements load as 0.
		/// </summary>
		protected Type TypeCodeToType(TypeCode typeCode)
		{
			switch (typeCode)
			{
				case TypeCode.Object:
					return typeof(object);
				case TypeCode.Boolean:
					return typeof(bool);
				case TypeCode.Char:
					return typeof(char);
				case TypeCode.SByte:
					return typeof(sbyte);
				case TypeCode.Byte:
					return typeof(byte);
				case TypeCode.Int16:
					return typeof(Int16);
				case TypeCode.UInt16:
					return typeof(ushort);
				case TypeCode.Int32:
					return typeof(Int32);
				case TypeCode.UInt32:
					return typeof(UInt32);
				case TypeCode.Int64:
					return typeof(Int64);
				case TypeCode.UInt64:
					return typeof(UInt64);
				case TypeCode.Single:
					return typeof(Single);
				case TypeCode.Double:
					return typeof(Double);
				case TypeCode.Decimal:
					return typeof(Decimal);
				case TypeCode.DateTime:
					return typeof(DateTime);
				case TypeCode.String:
					return typeof(string);
				default:
					return typeof(object);
			}
		}

		/// <summary>
		/// Asks the user first unless messages are suppressed, with No as the default. If the data
		/// folder lies below a subfolder of the project folder, that whole parent is deleted
		/// recursively; when it sits directly in the project file's folder, or no project file
		/// exists, only the data folder is removed.
		/// </summary>
		public virtual void DeleteDataFiles()
		{
			string path = this.GetAlyFilePath(false);

			if (path != null)
			{
				DirectoryInfo alyDirInfo = new DirectoryInfo(path);
				if (alyDirInfo.Exists)
				{
					IAnswer answ = null;
					if (!this.SuppressMessages)
						answ = QuestionerManager.Instance[typeof(ScopeProject)].AskQuestion(new YesNoQuestion(Resource.Sequence_DeleteDataFiles_Delete_Data,
							string.Format(Resource.Sequence_DeleteDataFiles_Delete_data_for_acquisition__0_, Name), "DeleteData",
							StandardAnswers.No));

					if (this.SuppressMessages || answ is StandardAnswer && ((StandardAnswer)answ).Result == StandardAnswers.Yes)
					{
						FileInfo currentFile = new FileInfo(this.FilePath);
						if (currentFile.Exists && !alyDirInfo.Parent.FullName.Equals(currentFile.DirectoryName))
							alyDirInfo.Parent.Delete(true);
						else
							alyDirInfo.Delete(true);
					}
				}
			}
		}

		/// <summary>
		/// Index bounds of the data: 0 to Data.Count, an exclusive end.
		/// </summary>
		public virtual double MinStartIndex()
		{
			return 0;
		}

		public virtual double MaxEndIndex()
		{
			return this.Data.Count;
		}

		/// <summary>
		/// The reference case is tested first; its overload copies name, sample time and data type
		/// from the referenced acquisition and then continues with the folder import. Any other
		/// source only raises a message.
		/// </summary>
		public virtual void Import(SequenceDataSource export, bool loadSampleTimeFromFile = true)
		{
			if (export is RefAcquisitionSequenceData)
			{
				this.Import((RefAcquisitionSequenceData)export, loadSampleTimeFromFile);
			}
			else if (export is IotFileSequenceData)
			{
				this.Import((IotFileSequenceData)export, loadSampleTimeFromFile);
			}
			else
			{
				this.RaiseMessage("Unable to import from " + export.GetType().Name);
			}
		}

		public virtual void Import(RefAcquisitionSequenceData export, bool loadSampleTimeFromFile)
		{
			if (export.Reference != null)
			{
				this.Name = export.Reference.Name;
				SampleTime = export.Reference.SampleTime;
				// A VOID reference type is not copied, so the sequence keeps its own type until
				// LoadData sets one from the file.
				if (export.Reference.DataType != Scope2DataType.VOID)
				{
					DataType = export.Reference.DataType;
				}
			}
			this.Import((IotFileSequenceData)export, loadSampleTimeFromFile);
		}

		/// <summary>
		/// Clears Data and reloads it from the folder, then stores the path of the first .tas file
		/// relative to the project; a missing folder leaves everything unchanged.
		/// </summary>
		public virtual void Import(IotFileSequenceData export, bool loadSampleTimeFromFile)
		{
			if (Directory.Exists(export.Folder))
			{
				this.Data.Clear();

				this.LoadData(export.Folder, loadSampleTimeFromFile);

				DataFilePath = GetRelativePath(this.FilePath, GetTasPath(export.Folder, false));
			}
		}

		/// <summary>
		/// Copies the source's element references rather than cloning them, then raises an Init
		/// update, which also marks the data unsaved and updates SampleCount.
		/// </summary>
		public virtual void CopyData(Sequence acquisition)
		{
			if (acquisition != null)
			{
				this.DataChanged = true;
				this._data.Clear();
				this._data.AddRange(acquisition.Data);

				this.RaiseDataUpdated(new UpdateDataSequenceEventArgs(DataModifyOptions.Init));
			}
		}

		public IEnumerable<string> GetAllFilePathes()
		{
			foreach (var file in GetAllFileInfos())
			{
				yield return file.FullName;
			}
		}

		/// <summary>
		/// Yields lazily, so the file system is read only while enumerating. Only the files
		/// directly in the data file's folder are returned, and nothing when that folder has no
		/// parent directory.
		/// </summary>
		public IEnumerable<FileInfo> GetAllFileInfos()
		{
			if (FilePath != null && !string.IsNullOrEmpty(DataFilePath))
			{
				var currentFile = new FileInfo(FilePath);
				if (currentFile.Exists)
				{
					var fileUri = new Uri(new Uri(currentFile.FullName), DataFilePath);
					var dataFileInfo = new FileInfo(fileUri.LocalPath);
					if (dataFileInfo.Exists)
					{
						if (dataFileInfo.Directory?.Parent != null)
						{
							foreach (var fileInFolder in dataFileInfo.Directory.GetFiles())
							{
								yield return fileInFolder;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Index is timestamp divided by SampleTime, rounded down; with SampleTime 10000, timestamp
		/// 25000 gives index 2. Negative timestamps and indices at or past SampleCount return null.
		/// </summary>
		public object GetValue(long timestamp)
		{
			if (timestamp >= 0)
			{
				var index = (int)Math.Floor((double)timestamp / SampleTime);
				if (index >= 0 && index < SampleCount)
				{
					return Data[index];
				}
			}
			return null;
		}

		protected override void _Check()
		{
		}

		/// <summary>
		/// Sequences carry their own data, so only the same instance counts as the same target.
		/// </summary>
		public override bool HasSameTarget(Acquisition Acquisition)
		{
			return Acquisition == this;
		}

		protected override bool TryDisconnect()
		{
			return true;
		}

		/// <summary>
		/// Saving first makes DataFilePath current before the base class writes the properties.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			this.SaveData();
			base.WriteXml(writer);
		}

		/// <summary>
		/// DataFilePath is cleared so the copy does not share the original's files and writes its
		/// own folder on the next save; DataChanged is set so that save is not skipped.
		/// </summary>
		protected override void _SetCopy(MeasurementMemberBase org)
		{
			base._SetCopy(org);
			Sequence orgAcq = org as Sequence;
			if (orgAcq != null)
			{
				DataFilePath = null;
				DataChanged = true;
				_exportOptions = orgAcq.ExportOptions;
				_data.Clear();
				_data.AddRange(orgAcq.Data);
				SampleCount = _data.Count;

				RaiseDataUpdated(new UpdateDataSequenceEventArgs(DataModifyOptions.Init));
			}
		}

		public override void UpdatePropertyAttributes()
		{
			base.UpdatePropertyAttributes();
			SetBrowsable(false, "TimeOffset", "Area", "UseLocalServer", "AmsNetId");
			// Type, sample time and oversampling are fixed by the stored data, so they are
			// read-only unless AllowDetailSettings opts into editing SampleTime.
			SetReadOnly(true, "DataType", "ArrayLength", "DataType", "SampleTime", "UseTaskSampleTime", "ForceOversampling", "Oversample");
			if (AllowDetailSettings != null && AllowDetailSettings())
			{
				SetReadOnly(false, "SampleTime");
				SetBrowsable(false, "ForceOversampling", "ArrayLength", "UseTaskSampleTime");
			}
		}

		protected override void CreateIcon()
		{
			// The array icon is used only when the sequence has a nonzero ArrayLength and is not
			// force-oversampled.
			Icon = AcquisitionIconCreator.Instance.GetIcon((ForceOversampling || ArrayLength == 0) ? TwinCAT.TargetBrowser.Definition.DataTypeCategory.None : TwinCAT.TargetBrowser.Definition.DataTypeCategory.Array, DataType,
				Area, Enabled, ref IconKey, true);
		}

		public override string ToString()
		{
			return Name;
		}
		/// <summary>
		/// Adds an EditCurve entry whose action does nothing here.
		/// </summary>
		public override MenuCommand[] GetCommands()
		{
			return new List<MenuCommand>(base.GetCommands())
			{
				new MenuCommand("EditCurve", o =>
				{
					/* Do nothing, command is executable on the FrameWork */
				} , true, true),
			}.ToArray();

		}
		internal delegate bool DelAllowDetailSettings();
	}
}
