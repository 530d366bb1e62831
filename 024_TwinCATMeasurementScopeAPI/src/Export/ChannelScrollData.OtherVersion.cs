/*
 * Wraps a channel as a scroll item with the channel icon, the channel's display colour as icon
 * background and its name as text. ChannelScrollData2 adds a longer description: the data type and
 * sample time, or, for multi-dimensional channels, the type of each direction the channel holds.
 * It also keeps a cursor for the next index and the next direction, each limited to what the
 * channel has.
 */
using System;
using System.Drawing;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class ChannelScrollData : ScrollData<Channel>
    {
        public ChannelScrollData(Channel data) :
            base(data)
        {

        }

        public override string IconName
        {
            get
            {
                return "ChannelPicture";
            }
        }

        public override Color IconBackground
        {
            get
            {
                return Data.DisplayColor;
            }
        }

        public override string Text
        {
            get
            {
                return Data.Name;
            }
        }
    }

    public class ChannelScrollData2 : ChannelScrollData
    {
        private int MaxIndex;
        private int _NextIndex;

        /// <summary>
        /// -1 marks that no direction has been chosen yet. The value stays at -1 if the
        /// constructor's assignment finds no direction that the channel holds.
        /// </summary>
        private DataUsage _NextDirection = (DataUsage)(-1);

        public ChannelScrollData2(Channel data) :
            base(data)
        {
            SetAdditionalText();
            MaxIndex = data.GetMaxIndex();
            // The assignment goes through the setter, so a channel without X gets the first
            // direction it does hold.
            NextDirection = DataUsage.X;
        }

        private void SetAdditionalText()
        {
            // A multi-dimensional channel "Pos" holding X and Y gets "Pos (X: t1/Y: t2)", with
            // directions listed in enum value order. Any other channel gets "Name (type/sample
            // time)", using its Y data type.
            if (data.IsMultiDimensionalChannel())
            {
                AdditionalText = Text + " (";

                bool firstRun = true;
                foreach (var item in Enum.GetValues(typeof(DataUsage)))
                {
                    if (data.ContainsDirection((DataUsage)item))
                    {
                        if (!firstRun)
                        {
                            AdditionalText += "/";
                        }
                        AdditionalText += string.Format("{0}: {1}", item, data.GetDataType((DataUsage)item));

                        firstRun = false;
                    }
                }
                AdditionalText += ")";
            }
            else
            {
                AdditionalText = Text + string.Format(" ({0}/{1})", data.GetDataType(DataUsage.Y), data.GetSampleTime().ToSampleTimeString());
            }
        }

        public int NextIndex
        {
            get
            {
                return _NextIndex;
            }
            set
            {
                // Values above MaxIndex wrap to 0: with MaxIndex 3, setting 4 stores 0. Negative
                // values are stored unchanged.
                if (value > MaxIndex)
                {
                    value = 0;
                }
                if (value != _NextIndex)
                {
                    _NextIndex = value;
                }
            }
        }

        public DataUsage NextDirection
        {
            get
            {
                return _NextDirection;
            }
            set
            {
                if (value != _NextDirection)
                {
                    // A direction the channel does not hold is replaced by the next one it does
                    // hold. If even that one is not held, the assignment is ignored and the old
                    // direction stays.
                    if (!data.ContainsDirection(value))
                    {
                        value = GetNextDirection(value);
                        if (!data.ContainsDirection(value))
                        {
                            return;
                        }
                    }

                    _NextDirection = value;
                }
            }

        }

        /// <summary>
        /// Walks the enum values from the first one not below the given direction and returns the
        /// first direction the channel contains, making a second full pass if the first finds none;
        /// Y is returned when no direction matches at all.
        /// </summary>
        private DataUsage GetNextDirection(DataUsage Direction)
        {
            bool start = false;
            for (int i = 0; i < 2; i++)
            {
                foreach (DataUsage item in Enum.GetValues(typeof(DataUsage)))
                {
                    if (!start && item >= Direction)
                        start = true;
                    if (start && data.ContainsDirection(item))
                        return item;
                }
                // After the first pass every item qualifies, so the second pass wraps around to
                // the values that come before Direction.
                start = true;
            }
            return DataUsage.Y;
        }
    }
}
