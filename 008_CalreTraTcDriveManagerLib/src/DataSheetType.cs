namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// 数据手册类型
    /// </summary>
    public enum DataSheetType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// 电机本体数据手册
        /// </summary>
        Motor = 1,

        /// <summary>
        /// 编码器数据手册
        /// </summary>
        Feedback = 2,

        /// <summary>
        /// 电机抱闸数据手册
        /// </summary>
        MotorBrake = 3,

        /// <summary>
        /// 刹车电阻数据手册
        /// </summary>
        BrakeResistor = 4,

        /// <summary>
        /// 电机温度传感器数据手册
        /// </summary>
        MotorTemperatureSensor = 5


    }
}
