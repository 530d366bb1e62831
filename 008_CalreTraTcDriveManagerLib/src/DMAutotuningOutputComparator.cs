namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Compares the suggested velocity gains of two tuning runs as percent changes of run 2 against
    /// run 1.
    /// </summary>
    public class DMAutotuningOutputComparator
    {
        /// <summary>
        /// Create comparison instance
        /// </summary>
        /// <param name="toCompare1">Data of the autotuning process case 1</param>
        /// <param name="toCompare2">Data of the autotuning process case 2</param>
        public DMAutotuningOutputComparator(DMAutotuningOutputWrapper toCompare1, DMAutotuningOutputWrapper toCompare2)
        {
            this.ImprovementOfSuggestedKv  = 0;
            this.ImprovementOfSuggestedKpn = 0;
            this.ImprovementOfSuggestedTnn = 0;
            this.OutputWrapper1 = toCompare1;
            this.OutputWrapper2 = toCompare2;
            // DoCompare must run first, because CheckSignificance reads IsValid and the
            // percentages.
            this.IsValid = this.DoCompare();
            this.IsSignificant = this.CheckSignificance();
        }


        /// <summary>
        /// Do compare values of this instance
        /// </summary>
        /// <returns>True if compare operation succeeded</returns>
        private bool DoCompare()
        {
            bool result = false;

            // A null wrapper counts as not succeeded, but IsSucceeded is read before IsOutputValid
            // and throws when the wrapped output is null.
            if ((this.OutputWrapper1?.IsSucceeded ?? false) == true)
            {
                if ((this.OutputWrapper1?.IsOutputValid ?? false) == true)
                {
                    if ((this.OutputWrapper1?.IsSucceeded ?? false) == true)
                    {
                        if ((this.OutputWrapper2?.IsSucceeded ?? false) == true)
                        {
                            if ((this.OutputWrapper2?.IsOutputValid ?? false) == true)
                            {
                                if ((this.OutputWrapper2?.IsSucceeded ?? false) == true)
                                {
                                    // All suggestions must be positive; this keeps run 1 values
                                    // from being used as a zero divisor.
                                    if (this.OutputWrapper1.SuggestedKv > double.Epsilon && this.OutputWrapper1.SuggestedKpn > double.Epsilon && this.OutputWrapper1.SuggestedTnn > double.Epsilon)
                                    {
                                        if (this.OutputWrapper2.SuggestedKv > double.Epsilon && this.OutputWrapper2.SuggestedKpn > double.Epsilon && this.OutputWrapper2.SuggestedTnn > double.Epsilon)
                                        {
                                            // Cast truncates toward zero, for example 2.5 against
                                            // 2.0 gives 125 - 100 = 25, and 1.99 against 2.0 gives
                                            // 99 - 100 = -1.
                                            this.ImprovementOfSuggestedKv = (int)(100.0 * this.OutputWrapper2.SuggestedKv / this.OutputWrapper1.SuggestedKv) - 100;
                                            this.ImprovementOfSuggestedKpn = (int)(100.0 * this.OutputWrapper2.SuggestedKpn / this.OutputWrapper1.SuggestedKpn) - 100;
                                            this.ImprovementOfSuggestedTnn = (int)(100.0 * this.OutputWrapper2.SuggestedTnn / this.OutputWrapper1.SuggestedTnn) - 100;

                                            result = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Check if comparison is significant
        /// </summary>
        /// <returns>True if deviation is more then critical value</returns>
        private bool CheckSignificance()
        {
            bool result = false;

            if (this.IsValid == true)
            {
                // Significant when Kpn rose by more than 25 percent or Tnn fell by more than 25
                // percent; Kv does not count.
                result = (this.ImprovementOfSuggestedKpn > 25 || this.ImprovementOfSuggestedTnn < -25);
            }

            return result;
        }

        /// <summary>
        /// Autotuning output wrapper 1
        /// </summary>
        public DMAutotuningOutputWrapper OutputWrapper1 { get; private set; }

        /// <summary>
        /// Autotuning output wrapper 2
        /// </summary>
        public DMAutotuningOutputWrapper OutputWrapper2 { get; private set; }

        /// <summary>
        /// Comment for information
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Check if result is valid
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Check if result is significant
        /// </summary>
        public bool IsSignificant { get; private set; }

        /// <summary>
        /// Difference in percent of value Kv
        /// </summary>
        public int ImprovementOfSuggestedKv { get; private set; }

        /// <summary>
        /// Difference in percent of value Kpn
        /// </summary>
        public int ImprovementOfSuggestedKpn { get; private set; }

        /// <summary>
        /// Difference in percent of value Tnn
        /// </summary>
        public int ImprovementOfSuggestedTnn { get; private set; }
    }

}
