namespace TwinCAT.Scope2.Tools.Dialogs.RecordsEditor
{
	/// <summary>
	///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
	/// </summary>
	// Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
	// -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
	// Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die RecordsEditorResources.resx-Datei
	// und führen Sie dann ResGen erneut aus (mit der /str-Option) oder können Sie zum Projekt  wechseln und das Projekt neu erstellen.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class RecordsEditorResources {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal RecordsEditorResources() {
		}
		
		/// <summary>
		///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TwinCAT.Scope2.Tools.Dialogs.RecordsEditor.RecordsEditorResources", typeof(RecordsEditorResources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen
		///   Threads für alle ressourcenabhängigen Suchvorgänge, die diese stark typisierte Ressourcenklasse verwenden.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		/// <summary>
		///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
		/// </summary>
		public static System.Drawing.Bitmap HistData {
			get {
				object obj = ResourceManager.GetObject("HistData", resourceCulture);
				return ((System.Drawing.Bitmap)(obj));
			}
		}
	}
}
