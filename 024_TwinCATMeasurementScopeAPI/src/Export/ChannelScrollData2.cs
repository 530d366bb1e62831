/*
 * Extends the channel entry with a longer description of its data types and with a cursor of index
 * and direction. The cursor wraps past the channel's highest index and skips directions the
 * channel lacks. The constructor builds the description first, then reads the highest index, then
 * starts the direction at X through the setter so that the skipping rule applies.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
   using System;

   public partial class ChannelScrollData2 : ChannelScrollData
   {
      private int MaxIndex;
      private int _NextIndex;
      private DataUsage _NextDirection;
      
      public ChannelScrollData2(global::TwinCAT.Measurement.Scope.API.Model.Channel data): base(data)
      {
         // Casting -1 gives a stored value that differs from X, so the setter below runs its
         // checks instead of skipping an unchanged value.
         this._NextDirection = (DataUsage)(-1);
         this.SetAdditionalText();
         this.MaxIndex = this.Data.GetMaxIndex();

         this.NextDirection = DataUsage.X;
      }

      /// <summary>
      /// Multi-dimensional channels list each direction they contain with its type, in enum order
      /// and joined by slashes, as in "Name (X: type/Y: type)"; other channels show the Y data type
      /// and the sample time.
      /// </summary>
      private void SetAdditionalText()
      {
         if (this.Data.IsMultiDimensionalChannel())
         {
            this.AdditionalText = base.Text + " (";
            bool first = true;
            foreach (DataUsage dataUsage in Enum.GetValues(typeof(DataUsage)))
            {
               if(this.Data.ContainsDirection(dataUsage))
               {
                  if (!first)
                  {
                     this.AdditionalText += "/";
                  }
                  this.AdditionalText += string.Format("{0}: {1}", dataUsage, this.Data.GetDataType(dataUsage));
                  first = false;
               }
            }
            this.AdditionalText += ")";
         }
         else
         {
            this.AdditionalText = base.Text + 
               string.Format(" ({0}/{1})", this.Data.GetDataType(DataUsage.Y), this.Data.GetSampleTime().ToSampleTimeString());
         }
      }
      #region Properties -------------------------------------------------------
      public int NextIndex
      {
         get { return this._NextIndex; }
         set
         {
            // Anything past MaxIndex wraps to 0: with MaxIndex 3, setting 4 stores 0.
            if(value > this.MaxIndex)
            {
               value = 0;
            }
            if (value != this._NextIndex)
            {
               this._NextIndex = value;
            }
         }
      }

      public DataUsage NextDirection
      {
         get { return _NextDirection; }
         set
         {
            if(value != this._NextDirection)
            {
               // A direction the channel lacks is replaced by the next one it has; if even that is
               // missing, the old direction stays.
               if(this.Data.ContainsDirection(value))
               {
                  this._NextDirection = value;
               }
               else
               {
                  value = GetNextDirection(value);
                  if (this.Data.ContainsDirection(value))
                  {
                     this._NextDirection = value;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Returns the first direction the channel holds at or after the given one in enum order,
      /// wrapping to the start, or Y when the channel holds none.
      /// </summary>
      private DataUsage GetNextDirection(DataUsage Direction)
      {
         bool first = false;
         // Two passes: the first begins at the first enum value not below Direction, and the
         // second covers every value from the start, so a wraparound is found.
         for (int i = 0; i < 2; i++)
         {
            foreach (DataUsage usage in Enum.GetValues(typeof(DataUsage)))
            {
               if(!first && usage >= Direction)
               {
                  first = true;
               }
               if(first && this.Data.ContainsDirection(usage))
               {
                  return usage;
               }
            }
            first = true;
         }


         return DataUsage.Y;
      }

      
      #endregion
   }
}
