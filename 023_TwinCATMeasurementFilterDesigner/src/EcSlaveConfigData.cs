using System;

namespace TwinCAT.Measurement.FilterDesigner
{
     /// <summary>
     /// Typedef struct {u16 Addr; c8* pType; c8* pName; c8* pPath;} T_EC_SLAVE_CONFIG_DATA;
     /// </summary>
     public struct EcSlaveConfigData
    {
        /// <summary>
        /// The ushort matches the u16 Addr, so the address ranges from 0 to 65535.
        /// </summary>
        public ushort Addres;
        public string Type;
        public string Name;
        public string path;
    }
} // namespace
