// Stand-in for DevExpress printing and reports (DevExpress is not served by any registry here).
// The report renderer and the printer are not rebuilt: on Print the report raises StartPrint with a
// PrintDocument set to the printer, then writes its title and data rows as text, PrinterSettings.Copies
// times, to spool/PRINTERNAME.txt under the current folder (there is no printer device here).
using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;

namespace DevExpress.XtraPrinting
{
    public class PrintDocumentEventArgs : EventArgs
    {
        public PrintDocumentEventArgs(PrintDocument PrintDocument)
        {
            this.PrintDocument = PrintDocument;
        }

        public PrintDocument PrintDocument { get; }
    }

    public delegate void PrintDocumentEventHandler(object sender, PrintDocumentEventArgs e);

    public class PrintingSystem
    {
        public event PrintDocumentEventHandler StartPrint;

        internal void OnStartPrint(PrintDocument Belge)
        {
            StartPrint?.Invoke(this, new PrintDocumentEventArgs(Belge));
        }
    }
}

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public string DisplayName { get; set; }
        public object DataSource { get; set; }
        public XtraPrinting.PrintingSystem PrintingSystem { get; } = new XtraPrinting.PrintingSystem();

        public void Print(string printerName)
        {
            var belge = new PrintDocument();
            try
            {
                belge.PrinterSettings.PrinterName = printerName;
            }
            catch (NullReferenceException)
            {
                // Mono keeps the name, then fails to load the settings of a printer that is not installed.
            }
            PrintingSystem.OnStartPrint(belge);
            var tablolar = DataSource is DataSet ds ? ds.Tables.Cast<DataTable>() : new[] { DataSource as DataTable }.Where(t => t != null);
            var metin = new StringBuilder();
            for (int kopya = 0; kopya < belge.PrinterSettings.Copies; kopya++)
            {
                metin.AppendLine(DisplayName);
                foreach (DataRow satir in tablolar.SelectMany(t => t.Rows.Cast<DataRow>())) metin.AppendLine(string.Join("\t", satir.ItemArray));
            }
            string klasor = Path.Combine(Environment.CurrentDirectory, "spool");
            Directory.CreateDirectory(klasor);
            File.AppendAllText(Path.Combine(klasor, printerName + ".txt"), metin.ToString());
        }
    }
}
