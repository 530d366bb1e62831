using Privalix.TcDriveCommon.Helper;

namespace CalreTra.TcDriveBase.Models {
    /// <summary>
    /// Specify the use of an article inside or outside the uC system
    /// </summary>
    public class UsageEnum : EnumerationFlag<UsageEnum> {
        /// <summary>
        /// The values are bit flags, so AllValue is External and Internal combined.
        /// </summary>
        public const uint ExternalValue = 0x01;
        public const uint InternalValue = 0x02;
        public const uint AllValue = 0x03;

        public UsageEnum():base(){}

        /// <summary>
        /// The article is used external
        /// </summary>
        public static readonly UsageEnum External = new UsageEnum(ExternalValue, "External");

        /// <summary>
        /// The article is used internal
        /// </summary>
        public static readonly UsageEnum Internal = new UsageEnum(InternalValue, "Internal");

        /// <summary>
        /// The article is used internal and external
        /// </summary>
        public static readonly UsageEnum All = new UsageEnum(AllValue, "All");

        public UsageEnum(uint value, string dispName) : base(value, dispName) { }
        /// <summary>
        /// Turns a raw flag value into an instance through FromValue, so stored uint values become
        /// UsageEnum objects.
        /// </summary>
        public static implicit operator UsageEnum(uint val){
            return FromValue(val);
        }

        public override EnumerationBaseFlag CreateEnumerationFlag(uint value, string dispName) {
            return new UsageEnum(value, dispName);
        }

        /// <summary>
        /// Any value other than External maps to Internal, so All can never come out of this
        /// conversion.
        /// </summary>
        public static UsageEnum CreateUsageEnum(ArticleUsageEnumType t) {
            return t == ArticleUsageEnumType.Item0External ? UsageEnum.External : UsageEnum.Internal;
        }
    }
}
