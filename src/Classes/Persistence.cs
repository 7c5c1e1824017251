/*
 * Keeps the PDF layout settings as one DataSet, serialized to XML with its schema and stored in a
 * single registry value under the current user. Reading parses that XML and falls back to a
 * built-in default when loading fails. Writing serializes the given DataSet back to the same
 * value. Callers read and change row 0 of table T.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

namespace FlashCardMaker.Classes
{
    static class Persistence
    {
        public static DataSet Settings
        {
            get
            {
                DataSet ds = null;
                try
                {
                    ds = new DataSet("D");
                    string xml = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\FlashCardMaker", "Settings", "");
                    StringReader reader = new StringReader(xml);
                    XmlReaderSettings xmlSettings = new XmlReaderSettings();
                    xmlSettings.DtdProcessing = DtdProcessing.Prohibit;
                    xmlSettings.XmlResolver = null;
                    XmlReader xmlReader = XmlReader.Create(reader, xmlSettings);
                    // ReadSchema takes the column types from the stored schema, so CardsPerPage
                    // and the border values come back as Int32 and the guides as Boolean, which is
                    // what the callers' casts expect.
                    ds.ReadXml(xmlReader, XmlReadMode.ReadSchema);
                }
                catch (Exception )
                {
                  // Any failure, such as no stored value or XML that does not parse, yields the
                  // defaults instead of an exception.
                  ds = DefaultSettings;
                }
                return ds;
            }
            set
            {
                StringBuilder sb = new StringBuilder();
                StringWriter writer = new StringWriter(sb);
                // The schema is written along with the data so that the getter can restore the
                // column types.
                value.WriteXml(writer, XmlWriteMode.WriteSchema);
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\FlashCardMaker", "Settings", sb.ToString());
            }
        }

        /// <summary>
        /// Builds table T with exactly one row, because callers always read Rows[0].
        /// </summary>
        private static DataSet DefaultSettings
        {
          get {
                DataSet ds = new DataSet("D");
                DataTable t = ds.Tables.Add("T");
                t.Columns.Add("CardsPerPage", typeof(System.Int32));
                t.Columns.Add("FoldGuides", typeof(System.Boolean));
                t.Columns.Add("CutGuides", typeof(System.Boolean));
                t.Columns.Add("BorderQ", typeof(System.Int32));
                t.Columns.Add("BorderA", typeof(System.Int32));
                DataRow r = t.NewRow();
                r["CardsPerPage"] = 4;
                r["FoldGuides"] = true;
                r["CutGuides"] = true;
                r["BorderQ"] = 1;
                r["BorderA"] = 1;
                t.Rows.Add(r);
                return ds;
          }
        }
    }
}
