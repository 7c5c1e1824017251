/*
 * Main window of a flash card editor: a grid bound to an in-memory table of Front and Back text,
 * with buttons to add cards, import and export CSV, change the PDF settings and save the cards as
 * a PDF. The table is created in Window_Loaded, and all the button handlers work on it. Saving
 * reads the layout from Persistence.Settings and places the cards on Letter pages as a two-column
 * table, one row per card. Before each page's cards are placed, fold lines, cut lines and borders
 * are drawn on the direct content. Errors while saving, exporting or importing are shown in
 * message boxes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Navigation;
using System.Data;
using System.Windows.Controls;
using System.Data.SqlClient;
using iTextSharp.text;
using iTextSharp.text.pdf;
using FlashCardMaker.Classes;

namespace FlashCardMaker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// PDF units are 72 points per inch, so MARGIN is half an inch and PADDING is a tenth of an
        /// inch, 7.2 points.
        /// </summary>
        private const float INCH_TO_POINT = 72;
        private const float MARGIN = 36f; // half inch
        private const float PADDING = 7.2f;

        /// <summary>
        /// Once Window_Loaded has run, this holds the cards as table T with string columns Front
        /// and Back. The grid edits the table through its DefaultView, so the handlers see what the
        /// user typed.
        /// </summary>
        private DataSet mData = new DataSet("D");

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // Hands the link's address to the shell, which opens it with the default handler;
                // a failure is shown rather than thrown.
                Process.Start(e.Uri.ToString());
            }
            catch (Exception er)
            {
                ShowException(er);
            }
        }

        private void ShowException(Exception er) {
            MessageBox.Show(this, er.Message, "Unexpected Exception", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        private void ShowMessage(string msg) {
            MessageBox.Show(this, msg, "Validation", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }
        private MessageBoxResult GetConfirmation(string msg) {
            return MessageBox.Show(this, msg, "Plese confirm", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            mData.Tables.Add("T");
            DataTable t = mData.Tables["T"];
            t.Columns.Add("Front", typeof(string));
            t.Columns.Add("Back", typeof(string));
            DataRow r = t.NewRow();
            t.Rows.Add(r);
            grd.ItemsSource = t.DefaultView;
            // Each of the two columns gets half the window width less 25, so Front and Back share
            // the width equally.
            grd.Columns[0].Width = this.Width / 2 - 25;
            grd.Columns[1].Width = grd.Columns[0].Width;
            // The blank row added above is removed, so the grid starts with no cards.
            t.Rows.RemoveAt(0);
        }

        #region save pdf
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
          try
          {
            // Only a table with no rows at all is refused; blank cards added by New Card still
            // pass and print as empty cells.
            if (mData.Tables["T"].Rows.Count == 0)
            {
              ShowMessage(FlashCardMaker.Properties.Resources.INPUT_EMPTY);
              return;
            }
            
            // open a flie save dialog box to get the file name
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.DefaultExt = "pdf";
            sfd.Title = "Please specify the pdf file to save the output";
            if (sfd.ShowDialog(this) != true) return;
            
            Document document = new Document(PageSize.Letter);
            // The using closes the file also when building the PDF fails, so it is not left locked;
            // on success document.Close has already closed it.
            using (FileStream oStream = new FileStream(sfd.FileName, FileMode.Create))
            {
              PdfWriter writer = PdfWriter.GetInstance(document, oStream);
              document.Open();
              document.SetMargins(MARGIN, MARGIN, MARGIN, MARGIN);
              PdfContentByte cb = writer.DirectContent;
              PdfGState gState = new PdfGState();
              gState.AlphaIsShape = true;
              cb.SetGState(gState);
              // Settings are read from the registry on every save, so changes made in the settings
              // window apply to the next PDF. The row is also passed to DrawNewPage for each page.
              DataRow oSettings = Persistence.Settings.Tables["T"].Rows[0];

              PdfPTable datatable = new PdfPTable(2);
              // On a Letter page of 612 by 792 points, each column is 612/2 − 36 = 270 points
              // wide, and the two together span the 540 points between the side margins.
              float[] widths = new float[] { document.PageSize.Width / 2 - MARGIN, document.PageSize.Width / 2 - MARGIN };
              datatable.SetWidths(widths);
              datatable.LockedWidth = true;
              datatable.TotalWidth = widths[0] * 2;
              datatable.WidthPercentage = 100;

              int iCardsPerPage = (int)oSettings["CardsPerPage"];

              // One inch, the top and bottom margins, comes off the page height before it is
              // split: with 4 cards per page each card is (792 − 72) / 4 = 180 points high.
              // DrawNewPage uses the same formulas, so the cells line up with its guides and
              // borders.
              float fCardHeight = (document.PageSize.Height - INCH_TO_POINT) / iCardsPerPage;
              float fCellWidth = document.PageSize.Width / 2 - MARGIN;

              int iCounter = 0;
              foreach (DataRow r in mData.Tables["T"].Rows) {
                // A new page starts every iCardsPerPage rows: the finished table is added, a fresh
                // table with the same widths replaces it, and the guides for the new page are
                // drawn. With 4 per page and 9 cards, pages begin at cards 0, 4 and 8, and the
                // last page holds one card.
                if (iCounter % iCardsPerPage == 0)
                {
                  if (iCounter > 0)
                  {
                    document.Add(datatable);
                    document.NewPage();
                    datatable = new PdfPTable(2);
                    datatable.SetWidths(widths);
                    datatable.LockedWidth = true;
                    datatable.TotalWidth = widths[0] * 2;
                    datatable.WidthPercentage = 100;
                  }
                  DrawNewPage(document, cb, oSettings);
                }
               // Front goes in the left column and Back in the right, so each table row is one
               // card and its cells match the left and right border boxes.
               datatable.AddCell(GetCell(r["Front"].ToString(), fCellWidth, fCardHeight));
               datatable.AddCell(GetCell(r["Back"].ToString(), fCellWidth, fCardHeight));
               iCounter++;
              }
              document.Add(datatable); // must add the last batch
              document.Close();
            }
            // Opens the finished PDF with its default viewer once the using block has released the
            // file.
            Process.Start(sfd.FileName);
          }
          catch (Exception ex)
          {
            MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
          }
        }

        /// <summary>
        /// Draws the guides of the current page on the direct content, each part controlled by the
        /// settings row: a dashed vertical fold line down the middle, dashed horizontal cut lines
        /// between the card rows, and one or two boxes on each half of every card slot. It is
        /// called right after a page starts and before that page's cards are added.
        /// </summary>
        private void DrawNewPage(Document doc, PdfContentByte cb, DataRow oSettings) 
        {
            if ((bool)oSettings["FoldGuides"])
            {
                cb.SetLineDash(10, 5, 15);
                cb.SetLineCap(PdfContentByte.LINE_CAP_ROUND);
                cb.SetLineWidth(0.5f);
                // The fold line runs at the page centre, x = 306 on Letter, from 0.4 inch (28.8
                // points) up to 792 − 36 + 7.2 = 763.2 points.
                cb.MoveTo(doc.PageSize.Width / 2, INCH_TO_POINT * .4f);
                cb.LineTo(doc.PageSize.Width / 2, doc.PageSize.Height - MARGIN + PADDING);
                cb.Stroke();
            }

            int iCardsPerPage = (int)oSettings["CardsPerPage"];

            float fCardHeight = (doc.PageSize.Height - INCH_TO_POINT) / iCardsPerPage;
            float fCellWidth = doc.PageSize.Width / 2 - MARGIN;
            if ((bool)oSettings["CutGuides"])
            {
                // iCardsPerPage − 1 lines separate the card rows; with 4 cards of 180 points they
                // fall at y = 216, 396 and 576, each running from x = 28.8 to 612 − 36 + 7.2 =
                // 583.2.
                for (int i = 1; i < iCardsPerPage; i++)
                {
                    cb.SetLineDash(1); // dashed line
                    cb.SetLineWidth(0.75f);
                    // PDF y rises from the bottom, so line i sits i card heights above the bottom
                    // margin.
                    float y = MARGIN + i * fCardHeight;
                    cb.MoveTo(INCH_TO_POINT * .4f, y);
                    cb.LineTo(doc.PageSize.Width - MARGIN + PADDING, y);
                    cb.Stroke();
                }
            }

            cb.SetLineWidth(0.5f);
            cb.SetLineDash(1);

            // A border value of 1 draws one box on that half of each card, 2 adds a second box
            // inside it, and 0 draws none.
            int iBorderQ = (int)oSettings["BorderQ"];
            int iBorderA = (int)oSettings["BorderA"];
            for (int i = 0; i < iCardsPerPage; i++)
            {
                if(iBorderQ > 0){
                  // The outer box starts at 0.6 inch = 43.2 points, which is MARGIN + PADDING, and
                  // is inset by PADDING on every side: for a 270 by 180 card it is 255.6 by 165.6
                  // points. Slot i = 0 is the bottom card.
                  cb.Rectangle(INCH_TO_POINT * .6f, MARGIN + i * fCardHeight + PADDING, fCellWidth - PADDING * 2, fCardHeight - PADDING * 2);
                  cb.Stroke();
                }
                if(iBorderQ > 1){
                  // The inner box starts at 0.7 inch = 50.4 points, which is MARGIN + 2·PADDING,
                  // and is inset by two paddings: 241.2 by 151.2 points for a 270 by 180 card.
                  cb.Rectangle(INCH_TO_POINT * .7f, MARGIN + i * fCardHeight + PADDING * 2, fCellWidth - PADDING * 4, fCardHeight - PADDING * 4);
                  cb.Stroke();
                }
                 // A
                if(iBorderA > 0){
                  // The answer boxes repeat the question boxes, shifted right by one column width.
                  cb.Rectangle(INCH_TO_POINT * .6f + fCellWidth, MARGIN + i * fCardHeight + PADDING, fCellWidth - PADDING * 2, fCardHeight - PADDING * 2);
                  cb.Stroke();
                }
                if(iBorderA > 1){
                  cb.Rectangle(INCH_TO_POINT * .7f + fCellWidth, MARGIN + i * fCardHeight + PADDING * 2, fCellWidth - PADDING * 4, fCardHeight - PADDING * 4);
                  cb.Stroke();
                }
            }
        }

        /// <summary>
        /// Builds a borderless cell whose fixed height equals the card height, with the text
        /// centered both ways, so every table row keeps to its card slot. The font size is fitted
        /// to the cell less eight paddings each way: for a 270 by 180 card that area is 212.4 by
        /// 122.4 points.
        /// </summary>
        private PdfPCell GetCell(string txt, float cellWidth, float cellHeight) {
            iTextSharp.text.Font font = iTextSharp.text.FontFactory.GetFont("Helvetica", GetBestFitFontSize(txt, cellWidth - PADDING * 8, cellHeight - PADDING * 8));
            PdfPCell cell = new PdfPCell(new Phrase(txt, font));
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            cell.VerticalAlignment = Element.ALIGN_MIDDLE;
            cell.FixedHeight = cellHeight;
            cell.Border = PdfPCell.NO_BORDER;
            cell.PaddingLeft = PADDING * 2;
            cell.PaddingBottom = PADDING * 2;
            cell.PaddingRight = PADDING * 2;
            return cell;
        }

        /// <summary>
        /// Asks ColumnText.FitText for the largest Helvetica size, up to 200 points, at which the
        /// text fits a rectangle of the given size, then takes two points off that result.
        /// </summary>
        private float GetBestFitFontSize(string txt, float maxWidth, float maxHeight) {
            iTextSharp.text.Font font = iTextSharp.text.FontFactory.GetFont("Helvetica", 12);
            Rectangle rec = new Rectangle(0, maxHeight, maxWidth, 0);
            return ColumnText.FitText(font, txt, rec, 200, 0) - 2;
        }
        #endregion

        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
          // Opens the settings modally; the PDF code reads the saved values again on its next
          // save.
          PDFSettings wSetting = new PDFSettings();
          wSetting.ShowDialog();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
          // open a flie save dialog box to get the file name
          try
          {
            Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
            sfd.DefaultExt = "csv";
            sfd.Title = "Please specify the CSV file to save the output";
            if (sfd.ShowDialog(this) != true) return;
            
            // The using closes the file also when a write fails, so it is not left open.
            using (StreamWriter fs = new StreamWriter(new FileStream(sfd.FileName, FileMode.Create)))
            {
              // The header line comes from the column names, so it reads Front,Back.
              DataTable dt = mData.Tables["T"];
              // Commas go only between the column names, so the header has as many fields as a row.
              foreach(DataColumn col in dt.Columns) {
                if (col.Ordinal > 0) fs.Write(",");
                fs.Write(col.ColumnName);
              }
              fs.WriteLine();
              foreach(DataRow row in dt.Rows) {
                int iCounter = 0;
                foreach(DataColumn col in dt.Columns) {
                  iCounter++;
                  string strCell = row[col].ToString();
                  // Quotes are doubled first, so a value that then gets quoted keeps valid CSV
                  // escaping.
                  if (strCell.Contains("\"")) strCell = strCell.Replace("\"", "\"\"");
                  // A comma, a quote or a line break causes quoting; without the enclosing quotes a
                  // reader would keep the doubled quotes or split the row at the break.
                  if (strCell.Contains(",") || strCell.Contains("\"") || strCell.Contains("\n") || strCell.Contains("\r")) strCell = "\"" + strCell + "\"";
                  // For example, the value say "hi", please is written as "say ""hi"", please".
                  fs.Write(strCell);
                  // iCounter counts the cells written so far, so the comma goes after every cell
                  // but the last.
                  if (iCounter < dt.Columns.Count) fs.Write(",");
                }
                fs.WriteLine();
              }
              fs.Close();
            }
          }
          catch (Exception ex)
          {
            MessageBox.Show(this, "Unexpected Error - " + ex.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Error);
          }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            // get the source file path
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "Comma-Separated-Values file | *.csv";
            ofd.DefaultExt = "*.csv";
            ofd.Multiselect = false;
            if (ofd.ShowDialog(this) != true) return;

            FileInfo oFileInfo = new FileInfo(ofd.FileName);
            DataSet data = new DataSet(); 
            try
            {
              // The text driver treats the folder as the database and each file in it as a table,
              // so Dbq gets the directory and the query names the file.
              string src = "Driver={Microsoft Text Driver (*.txt; *.csv)};Dbq=" + oFileInfo.DirectoryName + ";Extensions=asc,csv,tab,txt;Persist Security Info=False";
              // The using closes the connection also when the query or Fill throws.
              using (System.Data.Odbc.OdbcConnection cnn = new System.Data.Odbc.OdbcConnection(src.Trim()))
              {
              
                //make the ODBC connection
                cnn.Open();
                //Select statement to retrieve records from the csv file
                string query = "select * from [" + oFileInfo.Name.Replace("]", "]]") + "]";
                //fill the DataSet with "csv" table
                System.Data.Odbc.OdbcDataAdapter adapter = new System.Data.Odbc.OdbcDataAdapter(query, cnn);
                // Fill puts the file's rows into a new table named csv in data.
                adapter.Fill(data, "csv");
                cnn.Close(); //Close the connection         
              }
            
              //Here the connection is closed. All the records are retrieved to Dataset data


              if(data.Tables.Count > 0){
                // The cards are replaced only when the query returned a table; otherwise the
                // current cards stay.
                DataTable t = mData.Tables["T"];
                // A file with fewer than two columns is refused before the clear, so the current
                // cards are kept.
                if (data.Tables[0].Columns.Count < 2)
                {
                  ShowMessage("The file needs two columns, Front and Back.");
                  return;
                }
                t.Rows.Clear();
                // Columns are taken by position: the first becomes Front and the second Back,
                // whatever their names, and any further columns are ignored.
                foreach(DataRow oRow in data.Tables[0].Rows) {
                  DataRow r = t.NewRow();
                  r["Front"] = oRow[0];
                  r["Back"] = oRow[1];
                  t.Rows.Add(r);
                }
              }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error - LoadCSV", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnNewCard_Click(object sender, RoutedEventArgs e)
        {
          // Adds a blank card, which the grid shows through the bound view.
          DataTable t = mData.Tables["T"];
          DataRow r = t.NewRow();
          t.Rows.Add(r);
        }
    }
}
