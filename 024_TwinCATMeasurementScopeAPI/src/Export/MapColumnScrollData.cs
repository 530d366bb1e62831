/*
 * Maps one database column to a scope channel for export, keeping the column's required data type,
 * the chosen channel, the direction inside a multi-dimensional channel and the index inside an
 * array channel. Each setter changes state only when the value differs and passes validation, then
 * raises its event and rebuilds the display texts. Choosing a channel pulls in its sample time,
 * aligns the direction to a matching data type and resets an index the channel lacks.
 * CreateDefinition turns the finished mapping into a column definition, and the two check methods
 * test it against the column and the table.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
   using System;
   using TwinCAT.Measurement.Scope.API.Properties;
   using WizardBaseNS = TwinCAT.Measurement.WizardBase;
   using Scope2NS = TwinCAT.Scope2;
   using ModelNS = TwinCAT.Measurement.Scope.API.Model;
   using ProjectBaseNS = TwinCAT.Measurement.ProjectBase;

   public partial class MapColumnScrollData : WizardBaseNS.ScrollData<Scope2NS.Communications.DataBaseColumnDefintion>, IClearable
   {
      private Scope2NS.Communications.Scope2DataType _DataType;
      /// <summary>
      /// uint.MaxValue marks that no channel is mapped, and CheckSampleTime then accepts any table
      /// sample time.
      /// </summary>
      private uint SampleTime = uint.MaxValue;
      /// <summary>
      /// Data type the mapped channel gives in the current direction; it is set to VOID when the
      /// mapping is removed.
      /// </summary>
      private Scope2NS.Communications.Scope2DataType SelectedDataType;
      private ModelNS.Channel _MapedChannel;
      private int _Index;
      private DataUsage _Direction;
      public string ColumnName { get; private set; }
      
      public MapColumnScrollData(Scope2NS.Communications.DataBaseColumnDefintion Column, Scope2NS.Communications.Scope2DataType DataType) 
         : base(Column)
      {
         this._Direction = DataUsage.Y;
         this.ColumnName = Column.Title;
         this.DataType = DataType;
         // Keeps ColumnName and the texts in step when the column is renamed later.
         Column.TitleChanged += this.Column_TitleChanged;

         this.UpdateText();
      }

      private void Column_TitleChanged(object sender, EventArgs e)
      {
         this.ColumnName = this.Data.Title;
         this.UpdateText();
      }

      #region Properties -------------------------------------------------------

      #region DataType
      public Scope2NS.Communications.Scope2DataType DataType
      {
         get { return this._DataType; }
         set
         {
            // A new column type leaves the mapped channel and direction as they are; CheckDataType
            // then reports whether they still agree.
            if(value != this._DataType)
            {
               this._DataType = value;
               this.DataTypeChanged?.Invoke(this, EventArgs.Empty);
               this.UpdateText();
            }
         }
      }
      public event System.EventHandler DataTypeChanged;
      #endregion

      #region MapedChannel
      public ModelNS.Channel MapedChannel
      {
         get { return this._MapedChannel; }
         set
         {
            // A changed channel is stored only if no ValidateMapedChannel handler cancels; null
            // also passes through here, which is how Clear unmaps the column.
            if(value != this._MapedChannel && this.OnValidateMapedChannel(value))
            {
               this._MapedChannel = value;
               this.OnMapedChannelChanged();
            }
         }
      }

      public event EventHandler<ProjectBaseNS.ValidatingEventArgs> ValidateMapedChannel;
      private bool OnValidateMapedChannel(ModelNS.Channel Value)
      {
         var validartingArgs = new ProjectBaseNS.ValidatingEventArgs(Value);
         this.ValidateMapedChannel?.Invoke(this, validartingArgs);
         return !validartingArgs.Cancel;
      }

      public event EventHandler MapedChannelChanged;
      private void OnMapedChannelChanged()
      {
         if(this.MapedChannel != null)
         {
            this.SampleTime = this.MapedChannel.GetSampleTime();
            // If the current direction's type does not match the column, Y, then X, then Z are
            // tried and the last match wins: with matches on Y and Z, Direction ends as Z. Each
            // assignment goes through the Direction setter and its validation.
            if(this.DataType != this.MapedChannel.GetDataType(this.Direction))
            {
               if (this.DataType == this.MapedChannel.GetDataType(DataUsage.Y))
               {
                  this.Direction = DataUsage.Y;
               }
               if (this.DataType == this.MapedChannel.GetDataType(DataUsage.X))
               {
                  this.Direction = DataUsage.X;
               }
               if (this.DataType == this.MapedChannel.GetDataType(DataUsage.Z))
               {
                  this.Direction = DataUsage.Z;
               }
            }
            // Index 0 is always kept; a nonzero index that the new channel lacks falls back to 0.
            if(this.Index != 0 && !this.MapedChannel.ContainsIndex(this.Index))
            {
               this.Index = 0;
            }

            // Read after the direction is settled, so it reflects the final direction.
            this.SelectedDataType = this.MapedChannel.GetDataType(this.Direction);
         }
         else
         {
            this.SampleTime = uint.MaxValue;
            this.SelectedDataType = Scope2NS.Communications.Scope2DataType.VOID;
         }

         this.MapedChannelChanged?.Invoke(this, EventArgs.Empty);
         this.UpdateText();
      }
      #endregion

      #region Index
      public int Index
      {
         get { return this._Index; }
         set
         {
            if(this._Index != value && this.OnValidateIndex(value))
            {
               this._Index = value;
               this.OnIndexChanged();
            }
         }
      }

      private bool OnValidateIndex(int value)
      {
         return true;
      }

      private void OnIndexChanged()
      {
         this.UpdateText();
      }
      #endregion

      #region Direction
      public DataUsage Direction
      {
         get { return this._Direction; }
         set
         {
            if(value != this._Direction && this.OnValidateDirection(value))
            {
               this._Direction = value;
               this.OnDirectionChanged();
            }
         }
      }

      private bool OnValidateDirection(DataUsage value)
      {
         // With no channel mapped any direction is accepted; otherwise only one whose data type
         // equals the column's.
         return this.MapedChannel == null || this.MapedChannel.GetDataType(value) == this.DataType;
      }

      public event EventHandler DirectionChanged;
      private void OnDirectionChanged()
      {
         // The null check covers a direction set before any channel is mapped.
         this.SelectedDataType = this.MapedChannel?.GetDataType(this.Direction) ?? Scope2NS.Communications.Scope2DataType.VOID;
         this.DirectionChanged?.Invoke(this, EventArgs.Empty);
         this.UpdateText();
      }
      #endregion
      #endregion


      /// <summary>
      /// Picks the format by channel kind. Unmapped columns use the resource pattern with name and
      /// type, multi-dimensional channels show the direction in brackets, array channels show the
      /// index, and others show only the channel name; the additional text also adds the types and
      /// the sample time.
      /// </summary>
      private void UpdateText()
      {
         if(this.MapedChannel == null)
         {
            this.Text = string.Format(Resource.MapColumnScrollData_UpdateText_, this.ColumnName, this.DataType);
            this.AdditionalText = this.Text;
         }
         else if(this.MapedChannel.IsMultiDimensionalChannel())
         {
            this.Text = string.Format("{0} => {1}[{2}]", 
               this.ColumnName, this.MapedChannel.Name, this.Direction);
            this.AdditionalText = string.Format("{0} ({1}) => {2}[{3}] ({4}/{5})", 
               this.ColumnName, this.DataType, this.MapedChannel.Name, this.Direction,this.SelectedDataType,this.SampleTime.ToSampleTimeString());
         }
         else if(this.MapedChannel.IsArrayChannel())
         {
            this.Text = string.Format("{0} => {1}[{2}]",
               this.ColumnName, this.MapedChannel.Name, this.Index);
            this.AdditionalText = string.Format("{0} ({1}) => {2}[{3}] ({4}/{5})",
               this.ColumnName, this.DataType, this.MapedChannel.Name, this.Index, this.SelectedDataType,this.SampleTime.ToSampleTimeString());
         }
         else
         {
            this.Text = this.ColumnName + " => " + this.MapedChannel.Name;
            this.AdditionalText = string.Format("{0} ({1}) => {2} ({3}/{4})",
               this.ColumnName, this.DataType, this.MapedChannel.Name, this.SelectedDataType, this.SampleTime.ToSampleTimeString());
         }
      }

      public Scope2NS.Communications.DataBaseColumnDefintion CreateDefinition()
      {
         // An unmapped column has no definition, so this throws. Multi-dimensional mappings carry
         // the direction, array mappings carry both index and direction, and plain ones carry only
         // the channel and column names.
         if(this.MapedChannel == null)
         {
            throw new InvalidOperationException("Could not Create a Dinfintion of an unmaped Column");
         }
         else if(this.MapedChannel.IsMultiDimensionalChannel())
         {
            return new Scope2NS.Communications.DataBaseColumnDefintion(this.MapedChannel.Name,
               this.Direction.ToString(), this.ColumnName);
         }
         else if(this.MapedChannel.IsArrayChannel())
         {
            return new Scope2NS.Communications.DataBaseColumnDefintion(this.MapedChannel.Name,
               this.Index, this.Direction.ToString(), this.ColumnName);
         }
         else
         {
            return new Scope2NS.Communications.DataBaseColumnDefintion(this.MapedChannel.Name, this.ColumnName);
         }
      }

      public void Clear()
      {
         // Goes through the setter, so validation, events and text updates run as for any other
         // unmapping.
         this.MapedChannel = null;
      }

      internal bool CheckDataType()
      {
         return this.DataType == this.SelectedDataType;
      }

      internal bool CheckSampleTime(uint SampleTime)
      {
         // Passes any sample time while unmapped and otherwise only an exact match: a channel
         // mapped at 1000 passes 1000 and fails 2000.
         return this.SampleTime == uint.MaxValue || this.SampleTime == SampleTime;
      }
   }
}
