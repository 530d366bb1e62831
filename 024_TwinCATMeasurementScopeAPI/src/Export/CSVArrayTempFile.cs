using System.Linq;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Klasse für ein temporäres Exportfile für ein Array im CSV Format
    /// </summary>
    internal class CSVArrayTempFile : CSVTempFile
    {
        #region ArrayProperty

        /// <summary>
        /// Arrayseperator 
        /// </summary>
        protected readonly char ArraySeperator;

        /// <summary>
        /// Länge des Arrays 
        /// </summary>
        protected int ArrayLength;

        #endregion ArrayProperty

        #region CTor

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="ArraySeperator">Seperator für Array Werte</param>
        public CSVArrayTempFile(char ArraySeperator)
        {
            // The array separator is fixed for the lifetime of the file; all replacement and
            // empty-field logic below compares it against the column separator.
            this.ArraySeperator = ArraySeperator;
        }

        #endregion CTor

        #region Methods

        protected override void Initialize()
        {
            base.Initialize();
            // Takes the length from the first acquisition only, so every acquisition in the
            // channel is assumed to share that array length; an empty acquisition list throws
            // here.
            this.ArrayLength = channel.ContainedAcquisitions.First().ArrayLength;
        }

        /// <summary>
        /// Event handler for changes of IsExtended
        /// </summary>
        protected internal override void OnIsExtendedChanged()
        {
            // When the two separators differ, the whole array sits in one column and the base
            // empty line already fits.
            if (this.ArraySeperator != Seperator)
            {
                base.OnIsExtendedChanged();
            }
            else
            {
                // When the separators are equal, each array element becomes its own column, so the
                // empty line must hold one field per element.
                int size;

                // added the size of a exteded field
                if (IsExtended)
                {
                    // One extra field for the extended column, e.g. an array of 4 gives 5 empty
                    // fields.
                    size = ArrayLength + 1;
                }
                else
                {
                    size = ArrayLength;
                }

                emptyLine = EmptyString(size);
            }
        }

        /// <summary>
        /// Generiert einen Leerstring (alle Felder ohne Inhalt)
        /// </summary>
        /// <param name="length">Länge der leeren Felder, mit 0 wird Array als Länge genommen</param>
        /// <returns></returns>
        protected string EmptyString(int length)
        {
            // Zero means "use the array length", so a caller cannot request a string with no
            // fields this way.
            if (length == 0)
            {
                length = ArrayLength;
            }

            return _EmptyString(length);
        }

        /// <summary>
        /// Generiert einen Leerstring (alle Felder ohne Inhalt)
        /// </summary>
        /// <param name="length">Länge der leeren Felder</param>
        /// <returns></returns>
        protected virtual string _EmptyString(int length)
        {
            // Joins blanks with the column separator, so n fields give n-1 separators, e.g. 3
            // gives " ; ; " with ';'.
            return string.Join($"{Seperator}", System.Linq.Enumerable.Repeat(" ", length));
        }

        /// <summary>
        /// Anpassung der Zahlen, falls Array Seperator verwendet wird.
        /// </summary>
        /// <param name="orgValue">Kommazahl, wo das Komma tauschen ist</param>
        /// <returns>Kommazahl mit neuen Komma</returns>
        protected override string ReplaceSeperator(string orgValue)
        {
            // Order matters: array-separator characters inside the value are first moved aside,
            // then column-separator characters are moved aside, so neither can split a field. The
            // inner replacement is chosen to differ from the outer target.
            return ReplaceSeperator(Seperator, ArraySeperator, ReplaceSeperator(ArraySeperator, Seperator, orgValue));
        }

        /// <summary>
        /// Anpassung der Werte eines Seperator
        /// </summary>
        /// <param name="Seperator">vorheriges Seperator</param>
        /// <param name="OtherSeperator">Neues Seperator</param>
        /// <param name="orgValue">Wert wo Seperator tauschen ist</param>
        /// <returns>Wert mit neuen Seperator</returns>
        protected string ReplaceSeperator(char Seperator, char OtherSeperator, string orgValue)
        {
            // Each case picks a substitute that differs from both the separator being removed and
            // the other separator, so the swap never introduces the other separator.
            switch (Seperator)
            {
                case '_':
                    if (OtherSeperator == '-')
                    {
                        return orgValue.Replace(Seperator, ' ');
                    }
                    else
                    {
                        return orgValue.Replace(Seperator, '-');
                    }

                case ',':
                    if (OtherSeperator == '.')
                    {
                        return orgValue.Replace(Seperator, ';');
                    }
                    else
                    {
                        return orgValue.Replace(Seperator, '.');
                    }

                case '.':
                    if (OtherSeperator == ',')
                    {
                        return orgValue.Replace(Seperator, ';');
                    }
                    else
                    {
                        return orgValue.Replace(Seperator, ',');
                    }

                case ';':
                    if (OtherSeperator == ',')
                    {
                        return orgValue.Replace(Seperator, '.');
                    }
                    else
                    {
                        return orgValue.Replace(Seperator, ',');
                    }

                case ':':
                    if (OtherSeperator == ';')
                    {
                        return orgValue.Replace(Seperator, '.');
                    }
                    else
                    {
                        return orgValue.Replace(Seperator, ';');
                    }

                // Any separator not listed falls back to '_', or to '-' when '_' is itself the
                // other separator.
                default:
                    if (OtherSeperator == '_')
                    {
                        return orgValue.Replace(Seperator, '-');
                    }
                    else
                    {
                        return orgValue.Replace(Seperator, '_');
                    }
            }
        }

        /// <summary>
        /// Wrapper Methode um Header Eigenschaften in den Datenstrom zu schreiben.
        /// </summary>
        /// <param name="Category">GroupKürzel, ACQ = Acquisition</param>
        /// <param name="Values">Eigenschaften</param>
        protected override string GetProperty(string Category, params object[] Values)
        {
            string format = base.GetProperty(Category, Values);

            // With equal separators the header line gets one empty field per array element, so
            // header and data rows have the same column count.
            if (ArraySeperator == Seperator)
            {
                return format + EmptyString(ArrayLength);
            }

            return format;
        }

        /// <summary>
        /// Schreibt einen einzelnen Wert in den Datenstrom
        /// </summary>
        /// <param name="value">Wert</param>
        protected override void WriteValue(object value)
        {
            // Values that are not arrays write nothing at all.
            if (value is System.Array array)
            {
                bool First = true;
                foreach (var item in array)
                {
                    // The separator goes only between elements, so an array of n items yields n-1
                    // array separators.
                    if (First)
                    {
                        First = false;
                    }
                    else
                    {
                        Write(ArraySeperator);
                    }

                    base.WriteValue(item);
                }
            }
        }

        /// <summary>
        /// Schreibt einen einzelnen Wert in den Datenstrom
        /// </summary>
        /// <param name="value">Wert</param>
        /// <param name="sf">Skalierungsfaktor</param>
        /// <param name="off">Offset</param>
        /// <param name="bm">Bitmasken</param>
        protected override void WriteValue(object value, double sf, double off, ulong bm)
        {
            if (value is System.Array array)
            {
                bool First = true;
                foreach (var item in array)
                {
                    if (First)
                    {
                        First = false;
                    }
                    else
                    {
                        Write(ArraySeperator);
                    }

                    base.WriteValue(item, sf, off, bm);
                }
            }
        }

        #endregion Methods
    }
}
