using System.Linq;

namespace CalreTra.TcDriveBase.Models
{
   [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
   [System.SerializableAttribute()]
   [System.ComponentModel.DesignerCategoryAttribute("code")]
   [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="https://www.privalix.com/customerOrderCodes")]
   [System.Xml.Serialization.XmlRootAttribute(Namespace="https://www.privalix.com/customerOrderCodes", IsNullable=false)]
   public class CustomerOrderCodes {
      
      private CustomerOrderCodesOrderCodeDefinition[] orderCodeDefinitionField;
      
      [System.Xml.Serialization.XmlElementAttribute("OrderCodeDefinition")]
      public CustomerOrderCodesOrderCodeDefinition[] OrderCodeDefinition {
         get {
            return this.orderCodeDefinitionField;
         }
         set {
            this.orderCodeDefinitionField = value;
         }
      }
      /// <summary>
      /// name of the customer order code file. Note, empty string has a special meaning to FORCE the standard order codes instead of the custom order codes
      /// It has to be set before HasCustomerOrderCodes or Instance is called, otherwise Instance will be set to the order codes from the last set file
      /// </summary>
      private static string customerOrderCodeFileName = "";

      /// <summary>
      /// read and parse the customer order code file, FileNotFoundException is caught and shows a warning MessageBox
      /// </summary>
      public static CustomerOrderCodes ReadXmlFile(string fname)
      {
         CustomerOrderCodes ret = null;
         try
         {
            ret = (CustomerOrderCodes)Privalix.TcDriveCommon.Helper.XmlUtil.DeserializeXmlFile(fname, typeof(CustomerOrderCodes));
            ret.FileName = fname;
            if (ret.orderCodeDefinitionField == null)
            {
               ret.orderCodeDefinitionField = new CustomerOrderCodesOrderCodeDefinition[0];
            }
         }
         catch (System.IO.FileNotFoundException)
         {
            System.Windows.MessageBox.Show(string.Format(Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("ErrorSpecialFileNotFound"), Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("CustomOrderCodeFile"), fname), Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("Warning"));
         }
         catch (System.Exception)
         {
            System.Windows.MessageBox.Show(string.Format(Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("ErrorSpecialFileNotLoaded"), Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("CustomOrderCodeFile"), fname), Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation("Warning"));
         }
         return ret;
      }

      private string FileName; // this filename is set when the object is read from the file, it allows to update the file automatically
      public void WriteXmlFile(string fname)
      {
         Privalix.TcDriveCommon.Helper.XmlUtil.SerializeXmlFile(this, fname, typeof(CustomerOrderCodes));
      }
      /// <summary>
      /// write a new version of the customer order list back to the file it was read from
      /// </summary>
      public void UpdateFile()
      {
         if (!string.IsNullOrEmpty(FileName))
         {
            WriteXmlFile(FileName);
         }
      }

      private static CustomerOrderCodes instance = null;
      /// <summary>
      /// a singleton instance which is set to the content of the customer order file, or a default empty file if no file is given, or when parsing fails
      /// </summary>
      public static CustomerOrderCodes Instance
      {
         get
         {
            if (instance == null)
            {
               UpdateInstance();
            }
            return instance;
         }
      }

      private static void UpdateInstance()
      {
         if (string.IsNullOrEmpty(customerOrderCodeFileName))
         {
            instance = null;
         }
         else
         {
            instance = ReadXmlFile(customerOrderCodeFileName);
         }

         if (instance == null)
         {
            // if message was shown before
            instance = new CustomerOrderCodes
            {
               orderCodeDefinitionField = new CustomerOrderCodesOrderCodeDefinition[0]
            };
         }

         instance.UpdateKnownGroups();
      }

      public static string CustomerOrderCodeFileName
      {
         get
         {
            return customerOrderCodeFileName;
         }
         set
         {
            if (value != customerOrderCodeFileName)
            {
               customerOrderCodeFileName = value;
               UpdateInstance();
            }
         }
      }

      public static bool IsFixed { get; set; } = false;
      public static bool OnlySelectDefinedMotors { get; set; } = false;
      public static bool OnlySelectDefinedGearboxes { get; set; } = false;
      public static bool OnlySelectDefinedDrives { get; set; } = false;
      public static bool HasCustomerOrderCodes
      {
         get
         {
            return !string.IsNullOrEmpty(customerOrderCodeFileName);
         }
      }

      /// <summary>
      /// returns the index of the given privalix order code or -1 if not in the list
      /// </summary>
      private int GetIndex(string PrivalixOrderCode)
      {
         for (int i = 0; i < OrderCodeDefinition.Length; i++)
         {
            if (OrderCodeDefinition[i].PrivalixOrderCode == PrivalixOrderCode)
            {
               return i;
            }
         }
         return -1;
      }

      /// <summary>
      /// return the data for the given privalix order code, or null if not found
      /// </summary>
      /// <param name="orderCode"></param>
      public CustomerOrderCodesOrderCodeDefinition LookupOrderCode(string orderCode)
      {
         return OrderCodeDefinition.Where(x => x.PrivalixOrderCode == orderCode).FirstOrDefault();
      }

      /// <summary>
      /// inserts or updates the given order code description in the collection
      /// </summary>
      /// <param name="orderCode"></param>
      public void SetOrderCode(CustomerOrderCodesOrderCodeDefinition orderCode)
      {
         if (IsFixed)
            return;
         if (orderCode.IsEmpty)
         {
            DeleteOrderCode(orderCode);
            return;
         }
         else
         {
            int idx = GetIndex(orderCode.PrivalixOrderCode);
            if (idx < 0)
            {
               // insert
               var tmp = this.orderCodeDefinitionField;
               this.orderCodeDefinitionField = new CustomerOrderCodesOrderCodeDefinition[orderCodeDefinitionField.Length + 1];
               for (int i = 0; i < tmp.Length; i++)
               {
                  this.orderCodeDefinitionField[i] = tmp[i];
               }
               this.orderCodeDefinitionField[tmp.Length] = orderCode;
            }
            else
            { 
               // overwrite
               this.OrderCodeDefinition[idx] = orderCode;
            }
         }


         UpdateKnownGroups();
      }

      /// <summary>
      /// delete a single order code description from the customer order codes
      /// </summary>
      /// <param name="orderCode"></param>
      private void DeleteOrderCode(CustomerOrderCodesOrderCodeDefinition orderCode)
      {
         int idx = GetIndex(orderCode.PrivalixOrderCode);
         if (idx >= 0)
         {
            var tmp = this.orderCodeDefinitionField;
            this.orderCodeDefinitionField = new CustomerOrderCodesOrderCodeDefinition[orderCodeDefinitionField.Length - 1];
            for (var i = 0; i < idx; i++)
            {
               this.orderCodeDefinitionField[i] = tmp[i];
            }
            for (var i = idx + 1; i < tmp.Length; i++)
            {
               this.orderCodeDefinitionField[i-1] = tmp[i];
            }
         }
      }

      /// <summary>
      /// preset Csv settings
      /// </summary>
      public static Privalix.TcDriveCommon.IO.CsvFileSettings CsvSettings
      {
         get
         {
            return new Privalix.TcDriveCommon.IO.CsvFileSettings
            {
               UseHeaderLine = true,
               Seperator = Privalix.TcDriveCommon.IO.CsvSeperator.Semicolon
            };
         }
      }

      /// <summary>
      /// export customer order codes to csv file
      /// </summary>
      public Privalix.TcDriveCommon.IO.CsvFile ExportCSV()
      {
         var csv = new Privalix.TcDriveCommon.IO.CsvFile(CsvSettings);
         foreach (var field in ExportHeader)
         {
            csv.HeaderLine.Add(Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation(field));
         }
               
         foreach (var exportedOrderCode in OrderCodeDefinition)
         {
            csv.Add(new Privalix.TcDriveCommon.IO.CsvLine(new[] {
                        exportedOrderCode.PrivalixOrderCode,
                        exportedOrderCode.GeneralPrivalixOrderCode,
                        exportedOrderCode.CustomerOrderCode,
                        exportedOrderCode.Group,
                        exportedOrderCode.Comment
                     }));
         }
         return csv;
      }
      /// <summary>
      /// import customer order codes from csv file
      /// </summary>
      public static CustomerOrderCodes ImportCSV(string filename)
      {
         var newCustomerOrderCodes = new CustomerOrderCodes();
         var csv = Privalix.TcDriveCommon.IO.CsvFile.loadFile(filename, CsvSettings);
         if (csv.HeaderLine.Count != ExportHeader.Count)
         {
            return null;
         }
         var csvHeaderDict = new System.Collections.Generic.Dictionary<string, int>();
         var i = 0;
         foreach (var header in csv.HeaderLine)
         {
            foreach (var field in ExportHeader)
            {
               foreach (var culture in Privalix.TcDriveCommon.Culture.CultureHelperBase.SupportedCultures)
               {
                  if (header == Privalix.TcDriveCommon.Culture.CultureHelperBasic.Inst.GetTranslation(field, culture))
                  {
                     csvHeaderDict.Add(field, i);
                     goto EXIT;
                  }
               }
            }
         EXIT:
            i++;
         }
         var newOrderCodes = new System.Collections.Generic.List<CustomerOrderCodesOrderCodeDefinition>();
         foreach (var csvLine in csv)
         {
            var newOrderCode = new CustomerOrderCodesOrderCodeDefinition();
            i = csvHeaderDict["PrivalixOrderCode"];
            newOrderCode.PrivalixOrderCode = csvLine.Count > i ? csvLine[i] : null;
            i = csvHeaderDict["PrivalixOrderCodeGeneral"];
            newOrderCode.GeneralPrivalixOrderCode = csvLine.Count > i ? csvLine[i] : null;
            i = csvHeaderDict["CustomOrderCode"];
            newOrderCode.CustomerOrderCode = csvLine.Count > i ? csvLine[i] : null;
            i = csvHeaderDict["Group"];
            newOrderCode.Group = csvLine.Count > i ? csvLine[i] : null;
            i = csvHeaderDict["Comment"];
            newOrderCode.Comment = csvLine.Count > i ? csvLine[i] : null;
            newOrderCodes.Add(newOrderCode);
         }
         newCustomerOrderCodes.OrderCodeDefinition = newOrderCodes.ToArray();
         return newCustomerOrderCodes;
      }
      private static System.Collections.Generic.IReadOnlyList<string> ExportHeader = new System.Collections.Generic.List<string>(){ "PrivalixOrderCode", "PrivalixOrderCodeGeneral", "CustomOrderCode", "Group", "Comment" };


      // all known groups in the customer order codes
      private System.Collections.Generic.HashSet<string> knownGroups;
      [System.Xml.Serialization.XmlIgnore]
      public System.Collections.Generic.List<string> KnownGroups
      {
         get
         {
            if (knownGroups == null)
            {
               return null;
            }
            return knownGroups.ToList();
         }
      }
      private void UpdateKnownGroups()
      {
         knownGroups = new System.Collections.Generic.HashSet<string>();
         if (OrderCodeDefinition != null)
         {
            foreach (var od in OrderCodeDefinition)
            {
               if (!string.IsNullOrEmpty(od.Group))
               {
                  knownGroups.Add(od.Group);
               }
            }
         }
      }

      /// <summary>
      /// check if the article in customer order code file allows specific generalPrivalixOrderCode and groups
      /// </summary>
      /// <param name="generalOrderCode"></param>
      public bool CheckArticle(string generalOrderCode, System.Collections.Generic.IList<string> groups = null)
      {
         if(OrderCodeDefinition == null)
         {
            return false;
         }
         foreach (var codes in OrderCodeDefinition)
         {
            if (codes.GeneralPrivalixOrderCode == generalOrderCode)
            {
               if( groups == null)
               {
                  return true;
               }
               if (string.IsNullOrEmpty(codes.Group) || (groups.Contains(codes.Group)))
               {
                  return true;
               }
            }
         }
         return false;
      }

   }
}
