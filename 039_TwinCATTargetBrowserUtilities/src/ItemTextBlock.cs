using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.TargetBrowser.Utilities
{
	/// <summary>
	/// A derived TextBlock class that gets initialized with a ReadOnlyCollection of TwinCAT.TargetBrowser.Definition.IProperty
	/// instances as a tag. When converting the tag into a string is done within this class.
	/// </summary>
    public class ItemTextBlock : TextBlock
    {
        #region depenendy properties

        static ItemTextBlock()
        {
            // Tag changes drive the displayed text, so the metadata override hooks the callback to
            // every Tag change.
            TagProperty.OverrideMetadata(typeof(ItemTextBlock), new FrameworkPropertyMetadata(OnTextChanged));
        }

        #endregion

        static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var itb = d as ItemTextBlock;

            // only convert if the tag is a ReadOnlyCollection<IProperty>
            if (e.NewValue is System.Collections.ObjectModel.ReadOnlyCollection<TwinCAT.TargetBrowser.Definition.IProperty>)
                itb.Text = BuildAttributesString((System.Collections.ObjectModel.ReadOnlyCollection<TwinCAT.TargetBrowser.Definition.IProperty>)e.NewValue);

            // invoke our event after we have set the textblock
            if (itb.TextChanged != null)
            {
                var evArgs = new DependencyPropertyChangedEventArgs(TagProperty, e.OldValue, e.NewValue);
                itb.TextChanged(itb, evArgs);
            }
        }

        public static string BuildAttributesString(System.Collections.ObjectModel.ReadOnlyCollection<TwinCAT.TargetBrowser.Definition.IProperty> attributes)
        {
            // A null or empty collection displays "none".
            string retVal = "none";

            if (attributes != null)
            {
                if (attributes.Count == 1)
                    retVal = BuildAttributeString(attributes[0]);
                else if (attributes.Count > 1)
                {
                    retVal = "";
                    TwinCAT.TargetBrowser.Definition.IProperty item = null;
                    // All but the last item get a trailing ", " separator; e.g. three items give
                    // "{ a }, { b : 2 }, { c }".
                    for (int i = 0; i < attributes.Count - 1; i++)
                    {
                        item = attributes[i];
                        retVal += string.Format("{0}, ", BuildAttributeString(item));
                    }
                    item = attributes[attributes.Count - 1];
                    retVal += string.Format("{0}", BuildAttributeString(item));
                }
            }

            return retVal;
        }

        public static string BuildAttributeString(TwinCAT.TargetBrowser.Definition.IProperty atrb)
        {
            // Attributes without a value show only the name in braces.
            if (!string.IsNullOrEmpty(atrb.Value))
                return string.Format("{{ {0} : {1} }}", atrb.Name, atrb.Value);
            else
                return string.Format("{{ {0} }}", atrb.Name);
        }

		/// <summary>
		/// Event is raised after the TextBlock's text got updated.
		/// </summary>
        public event DependencyPropertyChangedEventHandler TextChanged;
    }
}
