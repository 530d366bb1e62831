/*
 * Turns one scope channel into database column mappings for new tables. Multi-dimensional channels
 * give one column per direction, array channels one per index, and other channels a single column.
 * Each column name is cleaned by RemoveIllegalCharacters.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Measurement.Scope.API.Export;
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public partial class DBCreateNewTablesVM : UserControlViewModelBase
    {
        /// <summary>
        /// Lazy iterator: the channel's counters advance only as the caller enumerates, and they
        /// persist on the channel between calls.
        /// </summary>
        IEnumerable<MapColumnScrollData2> MapData(ChannelScrollData2 channel)
        {
            if (channel.Data.IsMultiDimensionalChannel())
            {
                var direction = channel.NextDirection;
                do
                {
                    // The post-increment hands out the current direction and moves
                    // channel.NextDirection on. With a channel named "Temp" the column name is
                    // built from "Temp_" plus that direction.
                    direction = channel.NextDirection++;
                    string name = RemoveIllegalCharacters(String.Format("{0}_{1}", channel.Data.Name, direction));
                    yield return new MapColumnScrollData2(new Scope2.Communications.DataBaseColumnDefintion(channel.Data.Name, name), channel.Data.GetDataType(direction)) { MapedChannel = channel.Data, Direction = direction };
                } while (direction < channel.NextDirection);
            }
            else if (channel.Data.IsArrayChannel())
            {
                var index = channel.NextIndex;
                do
                {
                    // Same scheme with channel.NextIndex. The column's data type and second
                    // definition argument still come from NextDirection, not from the index.
                    index = channel.NextIndex++;
                    string name = RemoveIllegalCharacters(String.Format("{0}_{1}", channel.Data.Name, index));
                    yield return new MapColumnScrollData2(new Scope2.Communications.DataBaseColumnDefintion(channel.Data.Name, channel.NextDirection.ToString(), name), channel.Data.GetDataType(channel.NextDirection)) { MapedChannel = channel.Data, Index = index };
                } while (index < channel.NextIndex);
            }
            else
            {
                // A plain channel yields one column named after its cleaned name, with an empty
                // second definition argument.
                string name = RemoveIllegalCharacters(channel.Data.Name);
                yield return new MapColumnScrollData2(new Scope2.Communications.DataBaseColumnDefintion(name, ""), channel.Data.GetDataType(channel.NextDirection)) { MapedChannel = channel.Data};
            }

        }
    }
}
