using System;
using System.Collections.Generic;

namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Address constants and flag values for reaching the fieldbus master and its devices over ADS;
    /// the fields are mutable statics, so any assignment changes them for every user.
    /// </summary>
    public class EcAdsDef
    {
        /// <summary>
        /// Port
        /// </summary>
        public static uint EC_AMSPORT_MASTER = 0xffff;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_MASTER_SENDCMD = 0x8;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_SLAVE_STATEMACHINE = 0x9;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_SLAVE_CANOPEN_IDENTITY = 0x11;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_CANOPEN_SDO = 0xF302;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_CANOPEN_SDOLIST = 0xF3FC;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_CANOPEN_SDOINFO = 0xf3fd;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_CANOPEN_SDOINFO_ENTRYDESC = 0xf3fe;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_FOE_FOPENREAD = 0xf401;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_FOE_FOPENWRITE = 0xf402;

        /// <summary>
        /// Counter index
        /// </summary>
        public static uint EC_ADS_IGRP_FOE_FCLOSE = 0xf403;

        /// <summary>
        /// Read from foe opened resource
        /// </summary>
        public static uint EC_ADS_IGRP_FOE_FREAD = 0xf404;

        /// <summary>
        /// Write to foe opened resource
        /// </summary>
        public static uint EC_ADS_IGRP_FOE_FWRITE = 0xf405;

        /// <summary>
        /// Read status infromation about foe file transfer (progress)
        /// </summary>
        public static uint EC_ADS_IGRP_FOE_PROGRESSINFO = 0xf406;

        /// <summary>
        /// Read last error of foe file transfer
        /// </summary>
        public static uint EC_ADS_IGRP_FOE_LASTERROR = 0xf407;

        /// <summary>
        /// The current state is stored in the lower 4 bits (Mask EC_DEVICE_STATE_MASK).
        /// Bit 5 (0x10) is set, if the last state change (e.g. Init to Op) returned an error. Then a clear error has to be invoked on the device by writing EC_DEVICE_STATE_CLEARERROR.
        /// Bit 6 (0x20) is set, if the slave state returned by the device does not match the requested state of EC_IOCTL_DEVICE_STATE.
        /// Bit 7 (0x40) is set, if the slave driver could access the slave (e.g. a CoE transfer), but no communication from the master(s) to the slave happened the last 100 ms.
        /// </summary>
        public static ushort EC_DEVICE_STATE_MASK = 0x0f;

        /// <summary>
        /// The current state is stored in the lower 4 bits (Mask EC_DEVICE_STATE_MASK).
        /// Bit 5 (0x10) is set, if the last state change (e.g. Init to Op) returned an error. Then a clear error has to be invoked on the device by writing EC_DEVICE_STATE_CLEARERROR.
        /// Bit 6 (0x20) is set, if the slave state returned by the device does not match the requested state of EC_IOCTL_DEVICE_STATE.
        /// Bit 7 (0x40) is set, if the slave driver could access the slave (e.g. a CoE transfer), but no communication from the master(s) to the slave happened the last 100 ms.
        /// </summary>
        public static ushort EC_DEVICE_STATE_CLEARERROR = 0x10;

        /// <summary>
        /// Device state values live in the lower four bits and are compared after masking with
        /// EC_DEVICE_STATE_MASK; BOOTSTRAP (0x03) overlaps the INIT and PREOP bits, so test states
        /// by equality rather than by bit tests.
        /// </summary>
        public static ushort EC_DEVICE_STATE_INIT = 0x01;
        public static ushort EC_DEVICE_STATE_PREOP = 0x02;
        public static ushort EC_DEVICE_STATE_BOOTSTRAP = 0x03;
        public static ushort EC_DEVICE_STATE_SAFEOP = 0x04;
        /// <summary>
        /// OP is 0x08, the highest value that still fits under the 0x0f mask.
        /// </summary>
        public static ushort EC_DEVICE_STATE_OP = 0x08;

        /// <summary>
        /// Flags on device state (return value)
        /// </summary>
        public static ushort EC_DEVICE_STATE_OK = 0x00;
        /// <summary>
        /// Flags on device state (return value)
        /// </summary>
        public static ushort EC_DEVICE_STATE_ERROR = 0x01;
        /// <summary>
        /// Flags on device state (return value)
        /// </summary>
        public static ushort EC_DEVICE_STATE_INVALIDID_VPRS = 0x02;
        /// <summary>
        /// Flags on device state (return value)
        /// </summary>
        public static ushort EC_DEVICE_STATE_INITCMD_ERROR = 0x04;

        /// <summary>
        /// General confguration field in EC_IO_SLAVE_CONFIG
        /// This value can be used to determine the current interface active on the particular slave.
        /// </summary>
        public static ushort EC_DEVICE_LINK_OK = 0x0000;
        /// <summary>
        /// General confguration field in EC_IO_SLAVE_CONFIG
        /// This value can be used to determine the current interface active on the particular slave.
        /// </summary>
        public static ushort EC_DEVICE_LINK_NOT_PRESENT = 0x0001;
        /// <summary>
        /// General confguration field in EC_IO_SLAVE_CONFIG
        /// This value can be used to determine the current interface active on the particular slave.
        /// </summary>
        public static ushort EC_DEVICE_LINK_NO_COMMUNICATION = 0x0002;
        /// <summary>
        /// General confguration field in EC_IO_SLAVE_CONFIG
        /// This value can be used to determine the current interface active on the particular slave.
        /// </summary>
        public static ushort EC_DEVICE_LINK_MISSING = 0x0004;
        /// <summary>
        /// General confguration field in EC_IO_SLAVE_CONFIG
        /// This value can be used to determine the current interface active on the particular slave.
        /// </summary>
        public static ushort EC_DEVICE_LINK_ADDITIONAL = 0x0008;

        /// <summary>
        /// Link error flags of EC_IO_SLAVE_BUS_*
        /// </summary>
        public static ushort EC_DEVICE_LINK_PORTA = 0x0001;
        /// <summary>
        /// Link error flags of EC_IO_SLAVE_BUS_*
        /// </summary>
        public static ushort EC_DEVICE_LINK_PORTB = 0x0002;
        /// <summary>
        /// Link error flags of EC_IO_SLAVE_BUS_*
        /// </summary>
        public static ushort EC_DEVICE_LINK_PORTC = 0x0004;
        /// <summary>
        /// Link error flags of EC_IO_SLAVE_BUS_*
        /// </summary>
        public static ushort EC_DEVICE_LINK_PORTD = 0x0008;
    }

    /// <summary>
    /// Device identity made of vendor, product, revision and serial number; equality and hashing
    /// compare all four fields.
    /// </summary>
    public struct CANopenIdentity
    {
        public Boolean IsEmpty()
        {
            // All four fields zero is treated as no identity, which is also the state of a
            // default-constructed value.
            return VendorId == 0 && ProductCode == 0 && RevisionNumber == 0 && SerialNumber == 0;
        }

        /// <summary>
        /// Value equality, so two separately read identities compare equal when all four fields
        /// match.
        /// </summary>
        public static bool operator ==(CANopenIdentity x, CANopenIdentity y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(CANopenIdentity x, CANopenIdentity y)
        {
            return !(x.Equals(y));
        }

        //implement Iequality when overriding Equals
        //http://msdn.microsoft.com/de-de/library/ms173147(v=vs.80).aspx
        public override bool Equals(object obj)
        {
            // A boxed null never equals a struct value.
            if (null == obj)
                return false;
            // Objects of any other type are unequal even when they carry the same numbers.
            if (!(obj is CANopenIdentity))
                return false;
            CANopenIdentity other = (CANopenIdentity)obj;
            return (other.VendorId == VendorId &&
                 other.ProductCode == ProductCode &&
                 other.RevisionNumber == RevisionNumber &&
                 other.SerialNumber == SerialNumber);
        }

        public override int GetHashCode()
        {
            // The hash comes from the formatted text, so values that are equal in all four fields
            // produce the same string and the same hash; this allocates a string on every call.
            return this.ToString().GetHashCode();
        }

        public override string ToString()
        {
            // Fields are printed in decimal, for example V(2)P(3)R(4)S(5).
            return String.Format("V({0})P({1})R({2})S({3})", VendorId, ProductCode, RevisionNumber, SerialNumber);
        }

        public UInt32 VendorId;
        public UInt32 ProductCode;
        public UInt32 RevisionNumber;
        public UInt32 SerialNumber;
    }

    /// <summary>
    /// Raw fieldbus frame header: two single-byte fields followed by four 16-bit fields.
    /// </summary>
    class ECHEADER
    {
        internal byte cmd;
        internal byte idx;

        internal ushort adp;
        internal ushort ado;
        internal ushort length;
        internal ushort irq;

        /// <summary>
        /// 2 single bytes plus 4 fields of 2 bytes each gives 10, which must match the length of
        /// the array GetBytes returns.
        /// </summary>
        internal static int ECHEADER_BYTELEN = 2 + 2 * 4;
        internal byte[] GetBytes()
        {
            // Field order here defines the wire layout; reordering these appends changes the
            // header bytes.
            List<byte> values =
                new List<byte> { cmd, idx };
            // BitConverter writes in the machine's byte order, which is little-endian on typical
            // x86 hosts, so each 16-bit field comes out low byte first.
            values.AddRange(BitConverter.GetBytes(adp));
            values.AddRange(BitConverter.GetBytes(ado));
            values.AddRange(BitConverter.GetBytes(length));
            values.AddRange(BitConverter.GetBytes(irq));

            return values.ToArray();
        }
    }
}
